/*
 * Builds a screen for choosing a spirit's jinrais and assigning them to three slots.
 * CreateJinraisSelectionScreen keeps the jinrais that belong to the spirit, plus the generic ones
 * its max doki level can afford. It makes one list item per jinrai, files each item under its
 * type's category and marks the items already held in the spirit's slots. A slot and an owned
 * jinrai are then paired through a two-step link (LinkSymbol and LinkJinrai), and ApplyLink writes
 * the pair into jinRaiChosen. A snapshot in jinRaiChosenSaved can be copied back with
 * RestoreJinRai.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PhasePre0JinraisSelection : MonoBehaviour
{
    #region JinraiStructs
    /// <summary>
    /// Value type, so assigning one into jinRaiChosen or the saved array copies its fields; item
    /// and script still point to the same scene objects.
    /// </summary>
    public struct JinraiInfo
    {
        public GameObject item;
        public PhasePre0JinraiLiteInfo script;
        public UserJinRai infos;
        public JinRaiType type;
        public JinRai allInfos;
        public string description;
    }

    public JinraiInfo[] jinRaiChosen = new JinraiInfo[3];
    public JinraiInfo[] jinRaiChosenSaved = new JinraiInfo[3];

    /// <summary>
    /// Pending slot/jinrai pairing. step is raised once for each half that is set, and the link is
    /// applied when step reaches 2.
    /// </summary>
    private struct JinraiLink
    {
        public Symbol.SymbolType symbol;
        public int jinraiId;
        public int step;
    }
    #endregion

    JinRaiCategory _currentType;

    public PhasePre0JinraiButton[] imageSymbolJr = new PhasePre0JinraiButton[3];

    public JinraiSlotLocker[] jinraiLocker = new JinraiSlotLocker[3];
    public Button[] buttonsSorting = new Button[3];
    /// <summary>
    /// One list per category, indexed by the integer value of JinRaiCategory, so categories are
    /// expected to be 0, 1 and 2.
    /// </summary>
    List<JinraiInfo>[] _jinrais = new List<JinraiInfo>[]
    {
        new List<JinraiInfo>(),
        new List<JinraiInfo>(),
        new List<JinraiInfo>()
    };

    /// <summary>
    /// Per slot, the list item currently shown as equipped, so it can be unequipped when the slot
    /// is reassigned.
    /// </summary>
    PhasePre0JinraiLiteInfo[] linkedJinrais = new PhasePre0JinraiLiteInfo[3];

    public PhasePre0Manager manager;

    GameObject _jinraiAnimated;

    public GameObject jinraiItemPrefab;
    public RectTransform scrollZoneJinrais;
    public ScrollRect scroll;
    public Image highlight;

    JinraiLink _currentLink;
    public Sprite categoryOK;
    public Sprite categoryNOK;

    public GridSizeAdaptor sizeAdaptator;
    public ScrollZoneSelector scrollSelector;

    /// <summary>
    /// UpdateJinraiChoices runs before _currentType is updated, because it hides the items of the
    /// category still stored there. The scroll jumps back to the top only when the category
    /// actually changes.
    /// </summary>
    public void OnTypeChange(int newType)
    {
        if (newType != (int)_currentType)
        {
            scroll.verticalNormalizedPosition = 1.0f;
        }

        UpdateJinraiChoices(newType);
        buttonsSorting[0].GetComponent<Image>().sprite = categoryNOK;
        buttonsSorting[1].GetComponent<Image>().sprite = categoryNOK;
        buttonsSorting[2].GetComponent<Image>().sprite = categoryNOK;

        _currentType = (JinRaiCategory)newType;
        buttonsSorting[(int)_currentType].GetComponent<Image>().sprite = categoryOK;
    }

    public void Deinit()
    {
        ClearJinrais();
    }

    /// <summary>
    /// With DestroyImmediate the child leaves the hierarchy at once, so index 0 moves on to the
    /// next child on each pass.
    /// </summary>
    void ClearJinrais(bool immediate = false)
    {
        int childCount = scrollZoneJinrais.childCount;

        for (int i = 0; i < childCount; i++)
        {
            if (immediate)
            {
                DestroyImmediate(scrollZoneJinrais.GetChild(0).gameObject);
            }
            else
            {
                Destroy(scrollZoneJinrais.GetChild(0).gameObject);
            }
        }

        for (int i = 0; i < _jinrais.Length; i++)
        {
            _jinrais[i].Clear();
        }
    }

    public void CreateJinraisSelectionScreen(int spiritId)
    {
        PhasePre0JinraiLiteInfo jinraiLite;

        // Immediate destruction keeps the previous items from sitting among the new ones under
        // scrollZoneJinrais.
        ClearJinrais(true);

        buttonsSorting[0].GetComponent<Image>().sprite = buttonsSorting[0].spriteState.highlightedSprite;
        buttonsSorting[1].GetComponent<Image>().sprite = buttonsSorting[1].spriteState.disabledSprite;
        buttonsSorting[2].GetComponent<Image>().sprite = buttonsSorting[2].spriteState.disabledSprite;
        UserSpirit currentSpirit = GameManager.instance.userSpirits.GetFromId(spiritId);

        jinRaiChosen[0].infos = null;
        jinRaiChosen[1].infos = null;
        jinRaiChosen[2].infos = null;

        imageSymbolJr[0].DisablePict();
        imageSymbolJr[1].DisablePict();
        imageSymbolJr[2].DisablePict();

        jinraiLocker[0].Init();
        jinraiLocker[1].Init();
        jinraiLocker[2].Init();

        // Keeps jinrais that belong to this spirit, plus generic ones (spiritId -1) whose dokiCost
        // scaled by 0.01 does not exceed the spirit's maxDokiLevel. For example, a dokiCost of 150
        // gives 1.5, which passes when maxDokiLevel is 1.5 or more. Generic jinrais are dropped if
        // the spirit has no stats entry.
        JinRai[] spiritJinraiList = GameManager.instance.JinraisItems.list.FindAll(delegate (JinRai j)
            {
                if(j.spiritId == spiritId)
                {
                    return true;
                }
                else if(j.spiritId == -1)
                {
                    SpiritStat spiritStats = GameManager.instance.spiritStats.GetFromSpiritId(spiritId);
                    if(spiritStats == null)
                    {
                        return false;
                    }
                    if((j.dokiCost * 0.01f) <= spiritStats.maxDokiLevel)
                    {
                        return true;
                    }
                }
                return false;
            }).ToArray();

        UserJinRai jinrai = null;

        for (int IndexJinrai = 0; IndexJinrai < spiritJinraiList.Length; IndexJinrai++)
        {
            // Owned record from the codex; it stays null when the player does not have this
            // jinrai, and the description then uses level 1.
            jinrai = GameManager.instance.JinraisCodex.list.Find(delegate (UserJinRai uj) { return uj.jinRaiId == spiritJinraiList[IndexJinrai].id; });

            JinraiInfo jinraiInfo = new JinraiInfo();
            jinraiInfo.item = GameObject.Instantiate(jinraiItemPrefab);
            jinraiInfo.infos = jinrai;

            jinraiLite = jinraiInfo.item.GetComponent<PhasePre0JinraiLiteInfo>();
            jinraiLite.jinraiSelection = this;

            jinraiInfo.allInfos = spiritJinraiList[IndexJinrai];
            jinraiInfo.type = GameManager.instance.JinraiTypes.GetFromId(jinraiInfo.allInfos.typeId);
            jinraiInfo.description = jinraiInfo.allInfos.Name + " (<color=yellow>" + jinraiInfo.allInfos.GetFinalPercentDokiCost().ToString("0.00") + " Doki bar</color>) : \n" + jinraiInfo.allInfos.GetFullDescription(jinrai != null ? jinrai.level: 1);
            jinraiInfo.item.name = jinraiInfo.allInfos.Name;

            jinraiInfo.script = jinraiLite;
            jinraiLite.Setup(jinraiInfo);

            _jinrais[(int)jinraiInfo.type.category].Add(jinraiInfo);

            // Only items of the current category stay visible. The others are hidden until
            // OnTypeChange shows their category.
            if (jinraiInfo.type.category != _currentType)
            {
                jinraiInfo.item.SetActive(false);
            }

            RectTransform rect = jinraiInfo.item.GetComponent<RectTransform>();

            rect.SetParent(scrollZoneJinrais);
            rect.localScale = Vector3.one;

            // i is used only as an array index, taking the values 0, 1 and 2.
            char i = '\0';
            //find in chosen
            UserJinRai userjinrai = GameManager.instance.JinraisCodex.GetFromId(currentSpirit.jinraiIdSlot1);
            if (currentSpirit.jinraiIdSlot1 > 0 && userjinrai != null && spiritJinraiList[IndexJinrai] != null &&
                userjinrai.jinRaiId == spiritJinraiList[IndexJinrai].id)
            {
                i = '\0';
                jinRaiChosen[i] = jinraiInfo;
                imageSymbolJr[i].Setup(jinraiInfo);
                linkedJinrais[0] = jinraiLite;
                jinraiLite.SetEquiped(true);

            }

            userjinrai = GameManager.instance.JinraisCodex.GetFromId(currentSpirit.jinraiIdSlot2);
            if (currentSpirit.jinraiIdSlot2 > 0 && userjinrai != null && spiritJinraiList[IndexJinrai] != null &&
                userjinrai.jinRaiId == spiritJinraiList[IndexJinrai].id)
            {
                i = '\x0001';
                jinRaiChosen[i] = jinraiInfo;
                imageSymbolJr[i].Setup(jinraiInfo);
                linkedJinrais[1] = jinraiLite;
                jinraiLite.SetEquiped(true);
            }

            userjinrai = GameManager.instance.JinraisCodex.GetFromId(currentSpirit.jinraiIdSlot3);
            if (currentSpirit.jinraiIdSlot3 > 0 && userjinrai != null && spiritJinraiList[IndexJinrai] != null &&
                userjinrai.jinRaiId == spiritJinraiList[IndexJinrai].id)
            {
                i = '\x0002';
                jinRaiChosen[i] = jinraiInfo;
                imageSymbolJr[i].Setup(jinraiInfo);
                linkedJinrais[2] = jinraiLite;
                jinraiLite.SetEquiped(true);
            }

            // A locked slot is emptied both on the spirit and in jinRaiChosen. Because this runs
            // on every iteration, later items can no longer match that slot.
            i = '\0';
            if (jinraiLocker[i].IsLock)
            {
                currentSpirit.jinraiIdSlot1 = -1;
                jinRaiChosen[i].item = null;
            }

            if (currentSpirit.jinraiIdSlot1 <= 0)
            {
                imageSymbolJr[i].DisablePict();
            }

            i = '\x0001';
            if (jinraiLocker[i].IsLock)
            {
                currentSpirit.jinraiIdSlot2 = -1;
                jinRaiChosen[i].item = null;
            }

            if (currentSpirit.jinraiIdSlot2 <= 0)
            {
                imageSymbolJr[i].DisablePict();
            }

            i = '\x0002';
            if (jinraiLocker[i].IsLock)
            {
                currentSpirit.jinraiIdSlot3 = -1;
                jinRaiChosen[i].item = null;
            }

            if (currentSpirit.jinraiIdSlot3 <= 0)
            {
                imageSymbolJr[2].DisablePict();
            }
        }


        // The snapshot is taken after the equipped slots are filled in, so RestoreJinRai returns
        // to the spirit's state when the screen was opened.
        CopyJinRaiSelected();

        UpdateJinraiChoices((int)_currentType);
        UpdateJnRaiImg();
        OnTypeChange(0);
    }

    public void UpdateJnRaiImg()
    {
        for (int i = 0; i < imageSymbolJr.Length; i++)
        {
            imageSymbolJr[i].Setup(jinRaiChosen[i]);
        }
    }

    /// <summary>
    /// Hides the items of the category still stored in _currentType, resets their skin scale and
    /// moves owned ones to the front of the sibling order. Then it shows the items of the requested
    /// category. isSizeSet is cleared so the grid size is worked out again.
    /// </summary>
    public void UpdateJinraiChoices(int _NewCategory)
    {
        scrollZoneJinrais.GetComponent<GridSizeAdaptor>().isSizeSet = false;

        for (int i = 0; i < _jinrais[(int)_currentType].Count; i++)
        {
            _jinrais[(int)_currentType][i].item.GetComponent<PhasePre0JinraiLiteInfo>().jinraiSkin.GetComponent<RectTransform>().localScale = Vector3.one;
            _jinrais[(int)_currentType][i].item.SetActive(false);
            if (_jinrais[(int)_currentType][i].infos != null)
            {
                _jinrais[(int)_currentType][i].item.transform.SetAsFirstSibling();
            }
        }

        for (int i = 0; i < _jinrais[_NewCategory].Count; i++)
        {
            _jinrais[_NewCategory][i].item.SetActive(true);
        }
    }

    /// <summary>
    /// Slot index 0..2 is stored as symbol value 1..3, and ApplyLink subtracts 1. For example, slot
    /// 2 becomes symbol 3, which maps back to index 2. step is counted only when no symbol was set
    /// before, so picking another slot just replaces the pending one.
    /// </summary>
    public void LinkSymbol(int _SymbolId)
    {
        if (_currentLink.symbol == Symbol.SymbolType.NONE)
        {
            _currentLink.step++;
        }

        SetAnimatedJinrai(null);

        _currentLink.symbol = (Symbol.SymbolType)(_SymbolId + 1);
        highlight.transform.position = imageSymbolJr[_SymbolId].transform.position;
        highlight.gameObject.SetActive(true);
        if (_currentLink.step == 2)
        {
            ApplyLink();
        }
    }

    /// <summary>
    /// step is counted only when no jinrai is pending. The caller's item must be owned, because
    /// infos is read without a null check.
    /// </summary>
    public void LinkJinrai(ref JinraiInfo _jinrai)
    {
        if (_currentLink.jinraiId == -1)
        {
            _currentLink.step++;
        }
        _currentLink.jinraiId = _jinrai.infos.jinRaiId;

        if (_currentLink.step == 2)
        {
            ApplyLink();
        }
    }

    /// <summary>
    /// Returns -1 once a link has been applied or reset.
    /// </summary>
    public int GetLinkedJinraiID()
    {
        return _currentLink.jinraiId;
    }

    /// <summary>
    /// Searches every category for the owned item with the pending jinRaiId. It copies that item
    /// into the slot, unequips the slot's previous item and equips the new one. Break leaves only
    /// the inner loop, so the remaining categories are still scanned.
    /// </summary>
    void ApplyLink()
    {
        int IndexSymbol = (int)_currentLink.symbol - 1;
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < _jinrais[j].Count; i++)
            {
                if (_jinrais[j][i].infos != null)
                {
                    if (_jinrais[j][i].infos.jinRaiId == _currentLink.jinraiId)
                    {
                        jinRaiChosen[IndexSymbol] = _jinrais[j][i];
                        imageSymbolJr[IndexSymbol].Setup(jinRaiChosen[IndexSymbol]);
                        if (linkedJinrais[IndexSymbol] != null)
                        {
                            linkedJinrais[IndexSymbol].SetEquiped(false);
                        }
                        linkedJinrais[IndexSymbol] = _jinrais[j][i].item.GetComponent<PhasePre0JinraiLiteInfo>();
                        linkedJinrais[IndexSymbol].SetEquiped(true);
                        break;
                    }
                }
            }
        }
        ResetLink();
    }

    /// <summary>
    /// The symbol is left as it was, so after a reset with a slot already chosen, a single
    /// LinkJinrai brings step to 2 and applies to that same slot.
    /// </summary>
    public void ResetLink()
    {
        _currentLink.step = 1;
        _currentLink.jinraiId = -1;
        SetAnimatedJinrai(null);
    }

    /// <summary>
    /// Animator flags change only on objects active in the hierarchy. The previous item is told to
    /// unselect before the new one is selected, and passing null only clears the selection.
    /// </summary>
    public void SetAnimatedJinrai(GameObject jinraiItem)
    {
        if (_jinraiAnimated != null && _jinraiAnimated.activeInHierarchy)
        {
            _jinraiAnimated.GetComponent<Animator>().SetBool("Unselect", true);
            _jinraiAnimated.GetComponent<Animator>().SetBool("Select", false);
        }

        _jinraiAnimated = jinraiItem;

        if (_jinraiAnimated != null && _jinraiAnimated.activeInHierarchy)
        {
            _jinraiAnimated.GetComponent<Animator>().SetBool("Select", true);
            _jinraiAnimated.GetComponent<Animator>().SetBool("Unselect", false);
        }
    }

    /// <summary>
    /// CopyTo copies each struct element, so later writes to jinRaiChosen leave the snapshot
    /// unchanged.
    /// </summary>
    public void CopyJinRaiSelected()
    {
        jinRaiChosen.CopyTo(jinRaiChosenSaved, 0);
    }

    public void RestoreJinRai()
    {
        jinRaiChosenSaved.CopyTo(jinRaiChosen, 0);
    }

    /// <summary>
    /// Covers the items of all three categories, visible or not.
    /// </summary>
    public void CollapseAll()
    {
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < _jinrais[i].Count; j++)
            {
                _jinrais[i][j].script.HideImprovement();
            }
        }
    }
}
