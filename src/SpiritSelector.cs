/*
 * Builds and drives a grid of spirit items, one per spirit definition, linked to the player's
 * owned spirits. Start restores the user spirits, spirit definitions and profile through
 * SaveManager. The profile callback hides the loading overlay and creates the items. Details,
 * browsing between owned spirits, equipping and the gold deduction after a purchase all go through
 * the static instance, which Awake sets and OnDestroy clears. Equip saves the profile and shows
 * the loading overlay until SaveCallBack runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SpiritSelector : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null outside this object's lifetime;
    /// SpiritPurchase reaches the selector through it.
    /// </summary>
    static public SpiritSelector instance;

    public Transform spiritGridAtk;
    public Transform spiritGridDef;
    public Transform spiritGridMag;
    public GameObject spiritItemPrefab;
    public SpiritDisplayer spiritDisplayer;
    public List<SpiritItem> spirits = new List<SpiritItem>();
    public SpiritItem currentSpiritItem;
    public GameObject cancelBtn;
    public GameObject loadSave;
    public Text gemsBar;
    public Text dustRecycle;
    public Text goldBar;
    public Scrollbar scroll;
    public Color[] rarityColors;
    public SpiritPurchase spiritPurchase;
    public RectTransform spiritItemsParent;

    public Sprite backgroundMagic;
    public Sprite backgroundDefense;
    public Sprite backgroundAttack;

    public enum Mode { Destroy, Detail, Equip}
    public Mode mode = Mode.Detail;


    void Awake()
    {
        instance = this;
    }

    IEnumerator Start()
    {
        // Only the profile restore carries a callback, so the grid is built from RestorCallback
        // rather than here.
        SaveManager.instance.Restore(GameManager.instance.userSpirits, true, null, null);
        SaveManager.instance.Restore(GameManager.instance.spirits, true, null, null);
        SaveManager.instance.Restore(GameManager.instance.playerProfil, false, RestorCallback, null);
        gemsBar.text = GameManager.instance.playerProfil.user.gems.ToString();
        goldBar.text = GameManager.instance.playerProfil.user.battlePoint.ToString();


        // The displayer is hidden, and its CanvasGroup removed, only after the end of the first
        // frame, so it is still active during that frame.
        yield return new WaitForEndOfFrame();

        spiritDisplayer.gameObject.SetActive(false);
        Destroy(spiritDisplayer.gameObject.GetComponent<CanvasGroup>());
    }

    void RestorCallback(SaveManager.SaveStatus statuc, string message, object something)
    {
        // Runs whatever status the restore reports, since the status is not checked.
        loadSave.SetActive(false);


        StartDisplay();
    }

    void StartDisplay()
    {
        // Items follow the order of the spirit definitions list, which is the order ChangeSpirit
        // walks.
        for (int i = 0; i < GameManager.instance.spirits.list.Count; i++)
        {
            SpiritItem item = Instantiate(spiritItemPrefab).GetComponent<SpiritItem>();


            item.spiritSkin = GameManager.instance.spirits.list[i]; 
            // Linked by the definition id stored in spiritId; stays null when the player does not
            // own this spirit, which is what ChangeSpirit and GetSpiritItem use to skip unowned
            // items.
            item.userSpirit = FindUserSpiritBySpiritID(item.spiritSkin.id);

            JinRaiType jinraiType = GameManager.instance.JinraiTypes.GetFromId(item.spiritSkin.jinraiAffinity);
            // A spirit whose affinity has no JinRaiType is left out of the grid and of the spirits
            // list.
            if (jinraiType == null)
            {
                continue;
            }

            item.transform.SetParent(spiritItemsParent);
            // Reparenting keeps the world transform by default, so the local scale is reset to one
            // to keep items at prefab size under the grid.
            item.transform.localScale = Vector3.one;

            spirits.Add(item);
        }
    }

    public void DisplayDetails(SpiritItem spiritItem)
    {
        currentSpiritItem = spiritItem;
        spiritDisplayer.Display(spiritItem);
        spiritDisplayer.gameObject.SetActive(true);
    }

    public void HideDetails()
    {
        spiritDisplayer.gameObject.SetActive(false);
    }

    public SpiritItem GetSpiritItem(UserSpirit spirit)
    {
        // Matches on the owned spirit's own id, not its definition id; returns null when no item
        // holds that spirit.
        SpiritItem spiritItem = spirits.Find(s => s.userSpirit != null && s.userSpirit.id == spirit.id);
        return spiritItem;
    }

    /// <summary>
    /// Displays another spirit
    /// </summary>
    public void ChangeSpirit(bool next)
    {
        // Only items with an owned spirit are shown. For example, with [A owned, B not, C owned]
        // and A shown, next tests B, then scans on and lands on C. If no owned item lies in that
        // direction, the index is unchanged and the same item is shown again.
        int index = spirits.IndexOf(currentSpiritItem);
        if (next)
        {
            if (index < spirits.Count - 1)
            {
                if (spirits[index + 1].userSpirit != null)
                {
                    index++;
                }
                else
                {
                    for (int i = index + 1; i < spirits.Count; i++)
                    {
                        if (spirits[i].userSpirit != null)
                        {
                            index = i;
                            // Setting i past the end stops the scan at the first owned item.
                            i = spirits.Count;
                        }
                    }
                }
            }
        }
        else
        {
            if (index > 0)
            {
                if (spirits[index - 1].userSpirit != null)
                {
                    index--;
                }
                else
                {
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (spirits[i].userSpirit != null)
                        {
                            index = i;
                            // Same early exit for the backward scan.
                            i = -1;
                        }
                    }
                }

            }
        }

        if (spirits.Count > 0)
            DisplayDetails(spirits[index]);
        else
            HideDetails();
    }

    public void DestroyMode()
    {
    }

    public void Equip(SpiritItem spiritItem)
    {
        currentSpiritItem = spiritItem;
        Equip();
    }

    public void Equip()
    {
        // The static selected id and the profile both hold the equipped spirit before the save
        // starts.
        SpiritItem.selectedSpiritId = currentSpiritItem.userSpirit.id;
        GameManager.instance.playerProfil.user.spiritId = SpiritItem.selectedSpiritId;

        if (SpiritDisplayer.instance != null)
            SpiritDisplayer.instance.Equip();

        // The loading overlay stays visible until SaveCallBack hides it.
        loadSave.SetActive(true);
        SaveManager.instance.Save(GameManager.instance.playerProfil, true, SaveCallBack, null);
    }

    public void SaveCallBack(SaveManager.SaveStatus status, string message, object something)
    {
        // Only these two statuses are logged; the overlay is hidden for every status.
        switch (status)
        {
            case SaveManager.SaveStatus.Success:
                Debug.Log("SAVE :" + message);
                break;
            case SaveManager.SaveStatus.Failed:
                Debug.Log("SAVE ERROR :" + message);
                break;
        }

        loadSave.SetActive(false);
    }

    public void Cancel()
    {
        mode = Mode.Detail;
        cancelBtn.SetActive(false);
        dustRecycle.text = "0";

        // Re-enables the item holding the equipped spirit, found by the profile's spiritId.
        spirits.Find(s => s.userSpirit != null && s.userSpirit.id == GameManager.instance.playerProfil.user.spiritId).SetEnable(true);
    }

    public void SelectMainMode()
    {
        mode = Mode.Equip;
    }

    /// <summary>
    /// On success the gold bar animates the removal and the profile's battlePoint drops by the same
    /// amount; on failure only a log line is written.
    /// </summary>
    public void ForgeCallBack(bool success, int sellingPrice)
    {
        if (success)
        {
            goldBar.GetComponent<AnimTextValueChange>().Remove(sellingPrice);
            GameManager.instance.playerProfil.user.battlePoint -= sellingPrice;
        }
        else
        {
            Debug.Log("Need more Gold call Shop");
        }

    }

    UserSpirit FindUserSpirit(int spiritId)
    {
        // Compares the owned spirit's own id, while FindUserSpiritBySpiritID below compares the
        // definition id instead. Both return the first match or null.
        List<UserSpirit> spirits = GameManager.instance.userSpirits.list;
        for (int i = 0, size = spirits.Count; i < size; ++i)
        {
            if (spirits[i].id == spiritId)
            {
                return spirits[i];
            }
        }
        return null;
    }

    UserSpirit FindUserSpiritBySpiritID(int spiritId)
    {
        List<UserSpirit> spirits = GameManager.instance.userSpirits.list;
        for (int i = 0, size = spirits.Count; i < size; ++i)
        {
            if (spirits[i].spiritId == spiritId)
            {
                return spirits[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Clearing the static reference leaves callers with null rather than a destroyed selector.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
    }
}
