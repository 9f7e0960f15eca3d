/*
 * Shows a purchase panel for one spirit and lists the unlock conditions for the player's next
 * spirit. Show stores the spirit and the list item to update, then builds the colored conditions
 * text. Confirm checks the current unlock step and builds a UserSpirit. It then refreshes the
 * item, adds the spirit to the user list and saves. Finally SpiritSelector charges the step's cost
 * and the panel hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiritPurchase : MonoBehaviour
{
    public Spirit spirit;
    public SpiritItem item;

    public SpiritUnlockSteps unlocksteps;
    public Text ConditionsText;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Show must run before Confirm, because Confirm reads both spirit and item set here.
    /// </summary>
    public void Show(Spirit spiritToBuy, SpiritItem itemToEdit)
    {
        spirit = spiritToBuy;
        item = itemToEdit;

        gameObject.SetActive(true);

        UpdateConditionsText();
    }

    public void Hide()
    {
        spirit = null;
        gameObject.SetActive(false);
    }

    public void Confirm()
    {
        // The number of owned spirits is the unlock step: with three owned, step 3 is checked and
        // later priced. When the check fails nothing happens and the panel stays open.
        int unlockStep = GameManager.instance.userSpirits.list.Count;
        if (GameManager.instance.spiritUnlockSteps.CheckCurrentStep(unlockStep))
        {
            UserSpirit userSpirit = new UserSpirit();
            SpiritStat spiritClassStat = GameManager.instance.classStats.GetRandomStat();
            userSpirit.Init(60, spirit.jinraiAffinity, spiritClassStat.id, spirit.id, -1, -1);
            userSpirit.id = GameManager.instance.userSpirits.GetUnicId(GameManager.instance.userSpirits.list);
            userSpirit.Name = spirit.Name;

            item.userSpirit = userSpirit;
            item.classStat = spiritClassStat;
            item.RefreshItem();

            GameManager.instance.userSpirits.Add(userSpirit);

            SaveManager.instance.Save(GameManager.instance.userSpirits, true, null, null);
            SaveManager.instance.Save(GameManager.instance.spirits, true, null, null);
            SaveManager.instance.Save(GameManager.instance.playerProfil, true, null, null);

            // The cost is read for the same step used in the check, so the charge matches the
            // conditions that were shown.
            SpiritSelector.instance.ForgeCallBack(true, GameManager.instance.spiritUnlockSteps.GetCurrentSpiritCost(unlockStep));

            Hide();
        }
    }

    public void Cancel()
    {
        Hide();
    }

    private void UpdateConditionsText()
    {
        // The text is cleared first so repeated Show calls do not append. Each condition then
        // becomes one line in a rich-text color tag, with one color for achieved and another for
        // not yet achieved.
        ConditionsText.text = string.Empty;
        int index = GameManager.instance.userSpirits.list.Count;
        SpiritUnlockSteps.ConditionsDisplayInfo[] infos = GameManager.instance.spiritUnlockSteps.GetConditionsDisplay(index);
        for (int i = 0, size = infos.Length; i < size; ++i)
        {
            if (infos[i].isAchieved)
            {
                ConditionsText.text += "<color=#afc94c>";
            }
            else
            {
                ConditionsText.text += "<color=#e50000>";
            }

            ConditionsText.text += infos[i].conditionString;
            ConditionsText.text += "</color>\n";
        }
    }
}
