/*
 * Abstract base for item list screens; the last subclass to run Awake becomes the static instance
 * that tiles and displayers use. It keeps the spawned tiles in items, the tile shown in details as
 * currentItem, and the mode that tiles read on each click. ChangeItem steps through items with
 * wrap-around. Cancel returns to Detail mode and clears the selection marks on each tile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public abstract class ItemSelector : MonoBehaviour
{
    public static ItemSelector instance;
    public Transform[] itemGrid;
    public GameObject displayableItemPrefab;
    public ItemDisplayer itemDisplayer;
    [NonSerialized]
    public DisplayableItem currentItem;
    public GameObject cancelBtn;
    public Text ressourceRecycle;
    public Scrollbar scroll;
    private static Action<DisplayableItem> ard;
    public List<DisplayableItem> items = new List<DisplayableItem>();    
    public Mode mode = Mode.Detail;
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Spawns one tile per list entry under the first grid and adds it to items; itemGrid needs at
    /// least one entry.
    /// </summary>
    public void Display<T>(List<T> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            DisplayableItem obj = Instantiate(displayableItemPrefab).GetComponent<DisplayableItem>();
            obj.transform.localScale = Vector3.one;
            obj.transform.parent = itemGrid[0].transform;
            items.Add(obj);
        }
    }
    
    
    public void DisplayDetails(DisplayableItem displayableItem)
    {
        currentItem = displayableItem;
        itemDisplayer.Display(currentItem);
        itemDisplayer.gameObject.SetActive(true);
    }


    public void HideDetails()
    {
        itemDisplayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Finds the current tile and steps with wrap-around: with 4 items, next from index 3 goes to
    /// 0, and previous from 0 goes to 3. When items is empty, nothing is shown and the panel hides.
    /// </summary>
    public void ChangeItem(bool next)
    {
        int index = items.IndexOf(currentItem);
        if (next)
        {
            if (index < items.Count - 1)
                index++;
            else
                index = 0;
        }
        else
        {
            if (index == 0)
                index = items.Count - 1;
            else
                index--;
        }
        if (items.Count > 0)
        {
            DisplayDetails(items[index]);
        }
        else
        {
            HideDetails();
        }
    }

    public abstract void DestroyMode();

    /// <summary>
    /// Every tile needs its destroy, bgSelect and inSelect images assigned. The recycle resource
    /// text resets to 0.
    /// </summary>
    public virtual void Cancel()
    {
        mode = Mode.Detail;
        cancelBtn.SetActive(false);
        items.ForEach((s) => {
            s.destroy.enabled = false;
            s.bgSelect.enabled = false;
            s.inSelect.enabled = false;
        });
        ressourceRecycle.text = 0.ToString();
    }

    /// <summary>
    /// Read by the click handlers of DisplayableItem and EquipmentItem to decide what a click does.
    /// </summary>
    public enum Mode
    {
        Destroy,
        Detail,
        Equip,
        Sell
    }
}
