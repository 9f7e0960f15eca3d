/*
 * Builds and switches the scrollable list of the player's weapons and shields. Awake calls Init
 * only when no instance exists yet. Init creates rows for both categories and keeps one
 * SpiritEquipmentItem list per EquipmentType in _equipmentsItems, hiding the rows of any category
 * other than the current one; DisplayCategory then swaps which list is visible. Display(string)
 * instead destroys the grid and rebuilds it for one category, and calling it again with the same
 * name closes the viewer and shows the stat panel. Rows and SpiritDisplayer reach the viewer
 * through the static instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SpiritEquimpentViewer : MonoBehaviour
{

    public static SpiritEquimpentViewer instance;

    public GameObject statPanel;
    public GameObject EquipmentItemPref;
    public GameObject UnequipedItemPref;
    public GridSizeAdaptor scrollableZone;
    public AnimOnChange weapon;
    public AnimOnChange shield;
    /// <summary>
    /// Name of the category that Display last built. An empty string means none, so the next
    /// Display call rebuilds instead of closing.
    /// </summary>
    public string equipment;

    public GameObject moreBtn;
    public Scrollbar scroll;

    /// <summary>
    /// Indexed by (int)EquipmentType with three slots, so every category value used here must be
    /// below 3.
    /// </summary>
    List<SpiritEquipmentItem>[] _equipmentsItems = new List<SpiritEquipmentItem>[3] { new List<SpiritEquipmentItem>(), new List<SpiritEquipmentItem>(), new List<SpiritEquipmentItem>()};
    /// <summary>
    /// Holds the EquipmentType whose value is 0 until Display or DisplayCategory sets it; Init
    /// hides every row whose category differs from it.
    /// </summary>
    EquipmentType _currentCategory;

    void Awake()
    {
        // Only the first viewer to wake builds rows; any later one just takes over the static
        // instance.
        if (instance == null)
            Init();
        instance = this;
    }

    public void Display(string equipment)
    {
        // Passing the same name twice toggles: the else branch closes the viewer.
        if (this.equipment != equipment)
        {
            this.equipment = equipment;
            // Destroy takes effect at the end of the frame, so childCount stays stable while this
            // loop walks the children by index.
            for (int i = 0; i < scrollableZone.transform.childCount; i++)
            {
                Destroy(scrollableZone.transform.GetChild(i).gameObject);
            }
            // The row lists are cleared along with the destroyed objects, so DisplayCategory,
            // UnExpandOther and Unequip never reach a destroyed row.
            foreach (var list in _equipmentsItems) list.Clear();

            UserEquipments userEquipements = null;
            List<UserEquipment> equipementsSorted = new List<UserEquipment>();
            // A name other than "Weapon" or "Shield" leaves the sorted list empty, so the loop
            // below adds no rows and only the more button appears.
            switch (equipment)
            {
                case "Weapon":
                    _currentCategory = EquipmentType.Weapon;
                    userEquipements = GameManager.instance.userWeapons.Clone() as UserEquipments;
                    // Strongest attack first; for example, atk values 5, 30 and 12 list as 30, 12,
                    // 5.
                    equipementsSorted = userEquipements.list.OrderByDescending(e => e.statModifier.atkModifier).ToList();
                    break;
                case "Shield":
                    _currentCategory = EquipmentType.Shield;
                    userEquipements = GameManager.instance.userShields.Clone() as UserEquipments;
                    equipementsSorted = userEquipements.list.OrderByDescending(e => e.statModifier.defModifier).ToList();
                    break;
            }

            for (int i = 0; i < equipementsSorted.Count; i++)
            {
                // Owned items whose catalog Equipment isn't found by equipmentId get no row.
                Equipment equipmentData = userEquipements.equipments.GetFromId(userEquipements.equipments.list, equipementsSorted[i].equipmentId);
                switch (equipment)
                {
                    case "Weapon":
                        if (equipmentData != null)
                        {
                            GameObject item = Instantiate(EquipmentItemPref);
                            item.transform.SetParent(scrollableZone.transform);
                            item.transform.localScale = Vector3.one;

                            SpiritEquipmentItem si = item.GetComponent<SpiritEquipmentItem>();
                            // The last argument is the spirit wearing this item, if any; the row
                            // uses it to show the wearer and grey itself.
                            si.Display(equipementsSorted[i], equipmentData, GameManager.instance.userSpirits.GetFromEquipmentId(EquipmentType.Weapon, equipementsSorted[i].id));
                            _equipmentsItems[(int)EquipmentType.Weapon].Add(si);
                        }
                        break;
                    case "Shield":
                        if (equipmentData != null)
                        {
                            GameObject item = Instantiate(EquipmentItemPref);
                            item.transform.SetParent(scrollableZone.transform);
                            item.transform.localScale = Vector3.one;

                            SpiritEquipmentItem si = item.GetComponent<SpiritEquipmentItem>();
                            si.Display(equipementsSorted[i], equipmentData, GameManager.instance.userSpirits.GetFromEquipmentId(EquipmentType.Shield, equipementsSorted[i].id));
                            _equipmentsItems[(int)EquipmentType.Shield].Add(si);
                        }
                        break;
                }
            }

            // The more button is added after the item rows so it ends up last in the grid.
            GameObject more = Instantiate(moreBtn);
            more.transform.SetParent(scrollableZone.transform, false);
            more.transform.localScale = Vector3.one;

            // Clearing isSizeSet marks the grid size as stale now that the row count has changed.
            scrollableZone.isSizeSet = false;
            gameObject.SetActive(true);
            // Each rebuild scrolls the list back to its start.
            scroll.value = 1f;
        }
        else
        {
            // Closing: clearing equipment means the next Display call rebuilds instead of
            // toggling.
            this.equipment = string.Empty;
            SpiritDisplayer.instance.statsBtn.interactable = false;
            gameObject.SetActive(false);
            statPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Builds both categories in one pass, weapons then shields, each sorted on its main stat, and
    /// appends the more button after them.
    /// </summary>
    public void Init()
    {
        UserEquipments userEquipements = null;

        userEquipements = GameManager.instance.userWeapons.Clone() as UserEquipments;
        // The sorted order replaces the clone's list, which AddCategory then walks in order.
        userEquipements.list = userEquipements.list.OrderByDescending(e => e.statModifier.atkModifier).ToList();
        AddCategory(EquipmentType.Weapon, userEquipements);

        userEquipements = GameManager.instance.userShields.Clone() as UserEquipments;
        userEquipements.list = userEquipements.list.OrderByDescending(e => e.statModifier.defModifier).ToList();
        AddCategory(EquipmentType.Shield, userEquipements);



        var gameObject = Instantiate(moreBtn);
        gameObject.transform.SetParent(scrollableZone.transform, false);
        gameObject.transform.localScale = Vector3.one;
        scroll.value = 1f;
    }

    /// <summary>
    /// Creates one row for each owned item that has a catalog entry and records it under index
    /// (int)category.
    /// </summary>
    void AddCategory(EquipmentType category, UserEquipments equipementsSorted)
    {
        int index = (int)category;

        for (int i = 0; i < equipementsSorted.list.Count; i++)
        {
            Equipment equipment = equipementsSorted.equipments.GetFromId(equipementsSorted.equipments.list, equipementsSorted.list[i].equipmentId);
            if (equipment != null)
            {
                GameObject item = Instantiate(EquipmentItemPref);
                item.transform.SetParent(scrollableZone.transform);
                item.transform.localScale = Vector3.one;

                SpiritEquipmentItem si = item.GetComponent<SpiritEquipmentItem>();
                si.Display(equipementsSorted.list[i], equipment, GameManager.instance.userSpirits.GetFromEquipmentId(category, equipementsSorted.list[i].id));
                _equipmentsItems[index].Add(si);

                // Rows of the inactive category exist but stay hidden until DisplayCategory shows
                // them.
                if (category != _currentCategory)
                    si.gameObject.SetActive(false);
            }
        }
    }

    public void DisplayCategory(string categoryName)
    {
        switch (categoryName)
        {
            case "Weapon":
                DisplayCategory(EquipmentType.Weapon);
                break;
            case "Shield":
                DisplayCategory(EquipmentType.Shield);
                break;
        }
    }

    public void DisplayCategory(EquipmentType category)
    {
        // Re-selecting the active category does nothing, so its rows are not refreshed.
        if (category == _currentCategory)
            return;

        // The old category's rows are hidden before _currentCategory changes; the new rows are
        // shown after.
        int categoryIndex = (int)_currentCategory;
        for (int i = 0; i < _equipmentsItems[categoryIndex].Count; i++)
        {
            _equipmentsItems[categoryIndex][i].gameObject.SetActive(false);
        }

        _currentCategory = category;
        categoryIndex = (int)_currentCategory;
        for (int i = 0; i < _equipmentsItems[categoryIndex].Count; i++)
        {
            _equipmentsItems[categoryIndex][i].gameObject.SetActive(true);
            // Display() re-reads stats and equipped state, which may have changed while the row
            // was hidden.
            _equipmentsItems[categoryIndex][i].Display();
        }

        scrollableZone.isSizeSet = false;
        gameObject.SetActive(true);
    }

    public void UnExpandOther(SpiritEquipmentItem item)
    {
        // Expand(bool, item) skips the row passed in, so every other row of the active category
        // collapses.
        _equipmentsItems[(int)_currentCategory].ForEach((i) => { i.Expand(false, item); });
    }

    public void Hide()
    {
        statPanel.SetActive(true);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Any deactivation, including Hide, clears equipment, so reopening with the same name rebuilds
    /// the list.
    /// </summary>
    private void OnDisable()
    {
        equipment = string.Empty;
    }

    public void Unequip(UserSpirit spirit)
    {
        // The wearer is matched by reference within the active category only; with no match,
        // nothing happens.
        SpiritEquipmentItem seItem = _equipmentsItems[(int)_currentCategory].Find(spe => spe.spirit == spirit);
        if(seItem != null)
        {
            seItem.UnEquip();
        }
    }
}
