// Missing game type, written from its callers: the spirit selector, the main menu's Tower (spirit list, details, then the equipment or jinrai panel).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the Tower menu. Entering it rebuilds one row per spirit, and details open for the clicked
/// row. The static Request and SetInteractable methods let other screens reach the live instance,
/// and they do nothing when there is none. ChangeState keeps a one-step history and chooses what
/// opens: the list closes both panels, equipment switches to the Armory menu, and jinrai opens the
/// jinrai selector. Equipment and jinrai open only when the edited row's spirit is owned.
/// currentItemEdit, the row being edited, is re-pointed to its new row whenever the list is
/// rebuilt.
/// </summary>
public class SpiritSelectorManager : MenuHolder
{
    public enum SpiritSelectorState
    {
        eSpiritList,
        eEquipmentPanel,
        eJinraiPanel
    }

    /// What the player was editing, to reopen it when coming back from another menu.
    public class SaveEditing
    {
        public int spiritID = -1;
    }

    /// <summary>
    /// Static, so it outlives any one manager; RequestOpenDetailFromSave matches rows against its
    /// spiritID.
    /// </summary>
    public static SaveEditing saveEditing = new SaveEditing();

    /// <summary>
    /// Set by the latest Awake; OnDestroy clears it only if it still points here, so a newer
    /// instance is not cleared.
    /// </summary>
    private static SpiritSelectorManager instance = null;

    public SpiritSelectorItemList spiritItemPrefab;
    public RectTransform spiritListParent;
    public SpiritSelectorDetails details;
    public JinraiSelectorManager jinraiSelector;
    public Button listBackButton;
    public Button detailBackButton;

    [Header("Internal Use Only")]
    [HideInInspector] public SpiritSelectorItemList currentItemEdit;

    private readonly List<SpiritSelectorItemList> _items = new List<SpiritSelectorItemList>();
    private SpiritSelectorState _state = SpiritSelectorState.eSpiritList;
    /// <summary>
    /// Only one step back: list, then jinrai, then list leaves jinrai here.
    /// </summary>
    private SpiritSelectorState _previousState = SpiritSelectorState.eSpiritList;

    void Awake()
    {
        instance = this;
    }

    protected override void OnEnter()
    {
        RefreshSpiritList();
    }

    protected override void OnUpdate() { }

    protected override void OnExit() { }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public static void RequestChangeState(SpiritSelectorState state)
    {
        if (instance != null)
            instance.ChangeState(state);
    }

    public static void RequestChangeStateToPrevious()
    {
        if (instance == null)
            return;
        instance.ChangeState(instance._previousState);
        // Going back to the list closes details (see ChangeState), so the edited spirit's details
        // are reopened here.
        if (instance._state == SpiritSelectorState.eSpiritList && instance.currentItemEdit != null)
            instance.OpenDetails(instance.currentItemEdit);
    }

    public static void RequestOpenDetailFromSave()
    {
        if (instance == null)
            return;
        instance.RefreshSpiritList();
        // Rows were just recreated, so the match is by spirit id; when no row matches, nothing
        // opens.
        SpiritSelectorItemList item = instance._items.Find(i => i.spiritSkin != null && i.spiritSkin.id == saveEditing.spiritID);
        if (item != null)
            instance.OpenDetails(item);
    }

    public static void SetInteractableListBackButton(bool interactable)
    {
        if (instance != null)
            instance.listBackButton.interactable = interactable;
    }

    public static void SetInteractableDetailBackButton(bool interactable)
    {
        if (instance != null)
            instance.detailBackButton.interactable = interactable;
    }

    public static void SetInteractableDetailWeaponButton(bool interactable)
    {
        if (instance != null)
            instance.details.buttonWeapon.interactable = interactable;
    }

    public static void SetInteractableDetailShieldButton(bool interactable)
    {
        if (instance != null)
            instance.details.buttonShield.interactable = interactable;
    }

    public void ChangeState(SpiritSelectorState state)
    {
        // Recorded even when the state does not change, so a repeated call makes previous equal
        // current.
        _previousState = _state;
        _state = state;
        switch (state)
        {
            case SpiritSelectorState.eSpiritList:
                details.Close();
                jinraiSelector.Close();
                break;
            case SpiritSelectorState.eEquipmentPanel:
                // With no edited row, or an unowned spirit, the state still changes but no panel
                // opens.
                if (currentItemEdit != null && currentItemEdit.userSpirit != null)
                {
                    // The Armory menu is switched to first, then asked to open on this spirit with
                    // the last equipment clicked in details.
                    MenusNavigator.ChangeStateStatic(MenuHolder.Menus.Armory);
                    EquipmentSelectorManager.RequestOpenPanelWithSpirit(currentItemEdit.userSpirit, details.lastEquipmentClick);
                }
                break;
            case SpiritSelectorState.eJinraiPanel:
                if (currentItemEdit != null && currentItemEdit.userSpirit != null)
                    jinraiSelector.Open(currentItemEdit.userSpirit, details.lastSymbolClick);
                break;
        }
    }

    public void OpenDetails(SpiritSelectorItemList item)
    {
        // Details get their manager before Open.
        details.spiritManager = this;
        details.Open(item);
    }

    /// Rebuilds the list: every spirit, owned or not.
    public void RefreshSpiritList()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i] != null)
                Destroy(_items[i].gameObject);
        }
        _items.Clear();

        GameManager gm = GameManager.instance;
        // Without a GameManager or spirit list, the list stays empty after the clear above.
        if (gm == null || gm.spirits == null)
            return;
        for (int i = 0; i < gm.spirits.list.Count; i++)
        {
            Spirit spirit = gm.spirits.list[i];
            SpiritSelectorItemList item = Instantiate(spiritItemPrefab);
            item.transform.SetParent(spiritListParent, false);
            item.gameObject.SetActive(true);
            // The first owned spirit with this id, or null, which gives a locked row.
            item.Setup(this, spirit, gm.userSpirits.list.Find(s => s.spiritId == spirit.id));
            _items.Add(item);
            // Compared by Spirit reference, so currentItemEdit moves from the destroyed row to its
            // replacement.
            if (currentItemEdit != null && currentItemEdit.spiritSkin == spirit)
                currentItemEdit = item;
        }
        // Open details are redrawn with the new row.
        if (details.gameObject.activeSelf && currentItemEdit != null)
            OpenDetails(currentItemEdit);
    }

    public SpiritSelectorItemList GetNextSpirit(SpiritSelectorItemList item)
    {
        return GetSideSpirit(item, 1);
    }

    public SpiritSelectorItemList GetPreviousSpirit(SpiritSelectorItemList item)
    {
        return GetSideSpirit(item, -1);
    }

    SpiritSelectorItemList GetSideSpirit(SpiritSelectorItemList item, int step)
    {
        if (_items.Count == 0)
            return null;
        int index = _items.IndexOf(item);
        // An item that is not in the list leads to the first row.
        if (index < 0)
            return _items[0];
        // Adding Count keeps the index non-negative for step -1. With 5 rows, index 0 step -1
        // gives (0-1+5)%5 = 4, and index 4 step 1 gives 0, so the list wraps both ways.
        return _items[(index + step + _items.Count) % _items.Count];
    }
}
