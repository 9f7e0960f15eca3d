/*
 * Builds the spirit-picking grid for the pre-arena phase from the user's spirit list in
 * GameManager, marks the current spirit on the shared manager, and mirrors the chosen jinrai and
 * spirit affinity in header images. CreateArenaScreen first tears down any previous grid
 * immediately. It then instantiates one prefab per spirit, wires each item back to this selector
 * and the manager, and builds the bonus panel. Deinit tears down the grid and the bonus panel with
 * deferred destroys. UpdateJinraisButton and UpdateSpiritAffinity only repaint images from state
 * held elsewhere.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PhasePre0SpiritSelection : MonoBehaviour
{
    public Sprite[] spiritAffinitnySprites;

    public GameObject      spiritItemPrefab;
    public RectTransform   gridSpirit;
    public PhasePre0Manager manager;
    
    public UserNetwork     user;
    
    /// <summary>
    /// Pairs an instantiated grid item with the UserSpirit it was set up from.
    /// </summary>
    private struct         SpiritInfo
    {
        public GameObject   item;
        public UserSpirit   infos;
    };
    
    public Sprite          emptyJinraiSlotSprite;
    
    public PhasePre0BonusSelection bonusSelector;
    
    private List<SpiritInfo> _spirits = new List<SpiritInfo>();
    /// <summary>
    /// Holds the same items as _spirits, seen through their PhasePre0SpiritLiteInfo component;
    /// ClearSpiritList destroys items through this array.
    /// </summary>
    private PhasePre0SpiritLiteInfo[] _spiritsList;
    
    public Image[]          imageJinrais = new Image[3];
    public PhasePre0TooltipTrigger[] tooltipsJinrais = new PhasePre0TooltipTrigger[3];
    public Image[]          imageJinraisAffinity = new Image[3];
    public Image            spiritAffinity;

    public void             CreateArenaScreen()
    {
        // Immediate destruction removes the old items from gridSpirit within this call, before new
        // children are parented to it in the same frame.
        ClearSpiritList(true);

        //load the list			
        int nbrSpirits = GameManager.instance.userSpirits.list.Count;

        // With no spirits the method stops here, so neither the grid nor the bonus panel is built.
        if (nbrSpirits <= 0)
        {
            Debug.LogError("PhasePre0SpiritSelection::CreateArenaScreen : The user doesn't have spirits");
            return;
        }

        // Sized to the spirit count, so index i of this array lines up with index i of the user's
        // spirit list.
        _spiritsList = new PhasePre0SpiritLiteInfo[nbrSpirits];

        for (int i = 0; i < nbrSpirits; i++)
        {
            SpiritInfo tmp;
            tmp.item = GameObject.Instantiate(spiritItemPrefab) as GameObject;
            tmp.infos = GameManager.instance.userSpirits.list[i];
            
            PhasePre0SpiritLiteInfo spiritInfo = tmp.item.GetComponent<PhasePre0SpiritLiteInfo>();
            spiritInfo.Setup(tmp.infos);
            spiritInfo.manager = manager;
            spiritInfo.spiritSelector = this;

            _spirits.Add(tmp);
            
            RectTransform rt = tmp.item.GetComponent<RectTransform>();
            rt.SetParent(gridSpirit);
            rt.localScale = Vector3.one;
            
            // Selection rule: if the manager has no current spirit (-1), the item whose spiritId
            // equals the user's spiritId is selected. Otherwise the item matching
            // manager.currentSpiritId is selected. If the user has no spirit (-1), the first item
            // (i == 0) is selected.
            if ((manager.currentSpiritId == -1 &&  tmp.infos.spiritId == user.spiritId) || manager.currentSpiritId == tmp.infos.spiritId)
                spiritInfo.ChangeCurrentSpirit();
            else if (user.spiritId == -1 && i == 0)// Else, choose the first spirit by default
                spiritInfo.ChangeCurrentSpirit();
            
            _spiritsList[i] = spiritInfo;
        }

        // If currentSpiritId is still -1 after the loop, the first item is made current as a
        // fallback, provided its UserSpirit is not null.
        if (manager.currentSpiritId == -1)
        {
            //Make sure to have a valid spirit
            if (_spirits[0].infos != null)
            {
                PhasePre0SpiritLiteInfo spiritInfo = _spirits[0].item.GetComponent<PhasePre0SpiritLiteInfo>();
                spiritInfo.ChangeCurrentSpirit();
            }
        }

        // The bonus panel is built only after the spirit grid, on every successful call.
        bonusSelector.CreatePanel();
        gridSpirit.GetComponent<GridSizeAdaptor>().isSizeSet = false;
    }

    public void Deinit()
    {
        ClearSpiritList();
        bonusSelector.Deinit();
    }

    private void ClearSpiritList(bool immediate = false)
    {
        // On the first call _spiritsList is still null, so only _spirits is cleared; _spirits
        // holds the same GameObjects and is never destroyed from directly.
        if (_spiritsList != null && _spiritsList.Length > 0)
        {
            for (int i = 0; i < _spiritsList.Length; i++)
            {
                if (_spiritsList[i] != null)
                {
                    // CreateArenaScreen asks for immediate destruction; Deinit uses the default
                    // Destroy, which removes the objects at the end of the frame.
                    if (immediate)
                        DestroyImmediate(_spiritsList[i].gameObject);
                    else
                        Destroy(_spiritsList[i].gameObject);
                    
                    _spiritsList[i] = null;
                }
            }
            _spiritsList = null;
        }
        _spirits.Clear();
    }

    /**
	 * Change button's graphics according to acual selected jinrai
	 */

    public void UpdateJinraisButton(PhasePre0JinraisSelection jinraiSelectorScript)
    {
        // There are three jinrai slots. A filled slot shows the jinrai's skin sprite, links its
        // tooltip and takes its category color. An empty slot's image is disabled, given the
        // empty-slot sprite and tinted grey.
        for (int i = 0; i < 3; i++)
        {
            if (jinraiSelectorScript.jinRaiChosen[i].item != null)
            {
                PhasePre0JinraiLiteInfo jinraiLiteInfo = jinraiSelectorScript.jinRaiChosen[i].item.GetComponent<PhasePre0JinraiLiteInfo>();

                imageJinrais[i].enabled = true;
                
                imageJinrais[i].sprite = jinraiLiteInfo.jinraiSkin.sprite;
                tooltipsJinrais[i].SetLinkedJinrai(jinraiSelectorScript.jinRaiChosen[i]);
                
                // The jinrai type's category value indexes manager.jinraiColors.list, so that list
                // needs an entry for every category.
                imageJinraisAffinity[i].color = manager.jinraiColors.list[(int)jinraiLiteInfo.jinraiInfo.type.category];
            }
            else
            {
                imageJinrais[i].enabled = false;
                
                imageJinrais[i].sprite = emptyJinraiSlotSprite;
                
                imageJinraisAffinity[i].color = Color.grey;
            }
        }
    }
    
    public void UpdateSpiritAffinity()
    {
        // The lookup goes from manager.currentSpiritId to UserSpirit, then Spirit, then
        // JinRaiType, and stops quietly at the first missing link, leaving the previous sprite in
        // place. An id of zero or below counts as no selection.
        if (manager == null || manager.currentSpiritId <= 0)
            return;

        UserSpirit us = GameManager.instance.userSpirits.GetFromId(manager.currentSpiritId);

        if (us == null)
            return;

        Spirit s = GameManager.instance.spirits.GetFromId(us.spiritId);

        if (s == null)
            return;

        JinRaiType type = GameManager.instance.JinraiTypes.GetFromId(s.jinraiAffinity);

        if (type == null)
            return;

        // The category value indexes spiritAffinitnySprites, for example category 2 uses the third
        // sprite.
        spiritAffinity.sprite = spiritAffinitnySprites[(int)type.category];
    }
}
