// Missing game type, written from its callers: the jinrai panel of the spirit selector (learn, improve and link a jinrai to a symbol slot).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Works as a single open panel: Awake stores the latest instance in a static field, so the static
/// helpers reach it without a reference. Open builds one list item per usable jinrai. Tabs only
/// hide or show those items, and Close or a successful link destroys them.
/// </summary>
public class JinraiSelectorManager : MonoBehaviour
{
    /// <summary>
    /// infos is the player's learned record, or null while the jinrai is not learned yet; allInfos
    /// is the jinrai's game data.
    /// </summary>
    public class JinraiInfo
    {
        public UserJinRai infos;
        public JinRai allInfos;
        public JinRaiType type;
        public UnlockConditions jinraiUnlockConditions;
        public string description;
    }

    /// The end of an item's "ChangeLevel" animation: its animation event.
    public class LevelChanged : StateMachineBehaviour
    {
        /// <summary>
        /// Tells the parent list item that its level-change animation ended; Open attaches this
        /// behaviour to each item.
        /// </summary>
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.GetComponentInParent<JinraiSelectorJinraiListItem>().OnAnimLevelChange();
        }
    }

    /// What learning a jinrai costs (jinrai parchments).
    public class UnlockConditions
    {
        public int cost;
    }

    /// <summary>
    /// OnDestroy clears it only while it still points to this panel, so a newer panel that replaced
    /// it stays reachable.
    /// </summary>
    private static JinraiSelectorManager instance = null;

    public JinraiSelectorJinraiListItem jinraiItemPrefab;
    public RectTransform jinraiListParent;
    public GridSizeAdaptor jinraiSizeAdaptator;
    public Button closeButton;
    public Button[] tabButtons = new Button[0];

    [Header("Internal Use Only")]
    [HideInInspector] public JinraiSelectorJinraiListItem currentJinraiEditing;

    private readonly List<JinraiSelectorJinraiListItem> _items = new List<JinraiSelectorJinraiListItem>();
    private UserSpirit _spirit;
    private Symbol.SymbolType _symbol;
    private JinRaiCategory _category = JinRaiCategory.Attack;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Returns false when no panel exists, so the caller knows nothing was closed.
    /// </summary>
    public static bool RequestClose()
    {
        if (instance == null)
            return false;
        instance.Close();
        return true;
    }

    public static void SetInteractablecloseButton(bool interactable)
    {
        if (instance != null)
            instance.closeButton.interactable = interactable;
    }

    public static void SetInteractableTabButtons(bool interactable)
    {
        if (instance == null)
            return;
        for (int i = 0; i < instance.tabButtons.Length; i++)
            instance.tabButtons[i].interactable = interactable;
    }

    /// Shows the jinrais the spirit can use, for the slot of that symbol.
    public void Open(UserSpirit spirit, Symbol.SymbolType symbol)
    {
        _spirit = spirit;
        _symbol = symbol;
        gameObject.SetActive(true);
        ClearList();

        GameManager gm = GameManager.instance;
        // Keeps available jinrais whose spiritId matches the spirit or is zero or below, meaning
        // shared by every spirit; for example, spirit 3 sees spiritId 3, 0 and -1 but not 5.
        foreach (JinRai jinrai in gm.JinraisItems.list.FindAll(j => j.available && (j.spiritId == spirit.spiritId || j.spiritId <= 0)))
        {
            JinraiInfo info = new JinraiInfo();
            info.allInfos = jinrai;
            // A null result means not learned; it drives the level fallback, the learned flag
            // given to RefreshItem and the slot check in RefreshJinraiList.
            info.infos = gm.JinraisCodex.list.Find(u => u.jinRaiId == jinrai.id);
            info.type = gm.JinraiTypes.GetFromId(jinrai.typeId);
            info.jinraiUnlockConditions = new UnlockConditions() { cost = jinrai.unlockCost };
            int level = info.infos != null ? info.infos.level : 1;
            // The Doki cost shows two decimals, so 0.5 becomes "0.50".
            info.description = jinrai.Name + " (<color=yellow>" + jinrai.GetFinalPercentDokiCost().ToString("0.00") + " Doki bar</color>) : \n" + jinrai.GetFullDescription(level);

            JinraiSelectorJinraiListItem item = Instantiate(jinraiItemPrefab);
            // Passing false keeps the prefab's local layout instead of its world position.
            item.transform.SetParent(jinraiListParent, false);
            item.gameObject.SetActive(true);
            item.jinraiManager = this;
            item.animator.AddBehaviour(ScriptableObject.CreateInstance<LevelChanged>(), "ChangeLevel");
            item.RefreshItem(info, info.infos != null);
            _items.Add(item);
        }
        // Every item was just activated; this call hides those outside the current tab and marks
        // the assigned ones.
        RefreshJinraiList();
    }

    public void Close()
    {
        ClearList();
        gameObject.SetActive(false);
    }

    /// Tab buttons: 0 attack, 1 defence, 2 magic.
    public void OnTabClick(int category)
    {
        // The cast has no range check: 0, 1 and 2 map to Attack, Defense and Magic, and 3 would be
        // None, which hides every item.
        _category = (JinRaiCategory)category;
        // Drops the item being edited, which may now be hidden by the tab change.
        currentJinraiEditing = null;
        RefreshJinraiList();
    }

    /// Shows the current tab's jinrais and marks the ones already in one of the spirit's slots.
    public void RefreshJinraiList()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            JinraiInfo info = _items[i].jinraiInfo;
            _items[i].gameObject.SetActive(info.allInfos.Category == _category);
            // Compares the learned record's id, not the jinrai id, with the three slots, so an
            // unlearned jinrai is never marked.
            bool assigned = info.infos != null && _spirit != null
                && (_spirit.jinraiIdSlot1 == info.infos.id || _spirit.jinraiIdSlot2 == info.infos.id || _spirit.jinraiIdSlot3 == info.infos.id);
            _items[i].SetJinraiAssigned(assigned);
        }
        if (jinraiSizeAdaptator != null)
            jinraiSizeAdaptator.Resize();
    }

    /// Puts a learned jinrai in the spirit's slot of the chosen symbol (rock 1, paper 2, scissors 3) and goes back.
    public void LinkJinrai(ref JinraiInfo info)
    {
        if (info == null || info.infos == null || _spirit == null)
            return;
        int userJinraiId = info.infos.id;
        // First removes the id from every slot, so a jinrai sits in at most one; for example,
        // jinrai 12 in slot 1 linked for Paper leaves slot 1 at -1 and slot 2 at 12.
        if (_spirit.jinraiIdSlot1 == userJinraiId) _spirit.jinraiIdSlot1 = -1;
        if (_spirit.jinraiIdSlot2 == userJinraiId) _spirit.jinraiIdSlot2 = -1;
        if (_spirit.jinraiIdSlot3 == userJinraiId) _spirit.jinraiIdSlot3 = -1;
        switch (_symbol)
        {
            case Symbol.SymbolType.Rock: _spirit.jinraiIdSlot1 = userJinraiId; break;
            case Symbol.SymbolType.Paper: _spirit.jinraiIdSlot2 = userJinraiId; break;
            case Symbol.SymbolType.Scissors: _spirit.jinraiIdSlot3 = userJinraiId; break;
            // Any other symbol returns here, before the commit and the close.
            default: return;
        }
        // The spirit is committed before the panel closes and the spirit selector returns to its
        // previous state.
        GameManager.instance.userSpirits.CommitOne(_spirit, null, true);
        Close();
        SpiritSelectorManager.RequestChangeStateToPrevious();
    }

    void ClearList()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            // Skips items already destroyed elsewhere, which Unity compares equal to null.
            if (_items[i] != null)
                Destroy(_items[i].gameObject);
        }
        _items.Clear();
        // Otherwise the field would keep pointing at a destroyed item.
        currentJinraiEditing = null;
    }
}
