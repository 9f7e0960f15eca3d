/*
 * Base tile for an item in a selector grid. A click acts according to the mode of the shared
 * ItemSelector.instance, SetEnable tints the whole tile gray or white, and Recycle takes the tile
 * out of the selector's items list. An ItemSelector must have run Awake, so that the static
 * instance is set before any click or Recycle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class DisplayableItem : MonoBehaviour, IPointerClickHandler
{
    public Image itemAvatar;
    public Image destroy;
    public Image bgSelect;
    public Image inSelect;
    public Text itemName;
    public Image[] stars;
    public Rarity rarity;


    /// <summary>
    /// Disables the trailing stars so that the visible count grows with rarity: Useless keeps only
    /// stars[0], Rare keeps stars[0] to stars[2], and Legendary keeps all five. Every rarity except
    /// Legendary needs five entries in stars. This method only disables stars and never enables
    /// them.
    /// </summary>
    private void SetStars(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Useless:
                stars[1].enabled = false;
                stars[2].enabled = false;
                stars[3].enabled = false;
                stars[4].enabled = false;
                break;
            case Rarity.Common:
                stars[2].enabled = false;
                stars[3].enabled = false;
                stars[4].enabled = false;
                break;
            case Rarity.Rare:
                stars[3].enabled = false;
                stars[4].enabled = false;
                break;
            case Rarity.Fantastic:
                stars[4].enabled = false;
                break;
            case Rarity.Legendary:
                break;
        }
    }
    void Update()
    {

    }

    /// <summary>
    /// Detail mode opens this tile in the details panel. Equip mode only switches the selector back
    /// to Detail. Destroy mode and any other mode do nothing here. EquipmentItem overrides this
    /// method.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        switch (ItemSelector.instance.mode)
        {
            case ItemSelector.Mode.Destroy:
                break;
            case ItemSelector.Mode.Detail:
                ItemSelector.instance.DisplayDetails(this);
                break;
            case ItemSelector.Mode.Equip:
                ItemSelector.instance.mode = ItemSelector.Mode.Detail;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// GetComponentsInChildren also returns the image on this object and on every active child, so
    /// avatar, stars and background are all tinted together.
    /// </summary>
    public void SetEnable(bool enable)
    {
        Image[] images = GetComponentsInChildren<Image>();
        if (!enable)
        {
            foreach (Image img in images)
            {
                img.color = Color.gray;
            }
        }
        else
        {
            foreach (Image img in images)
            {
                img.color = Color.white;
            }
        }
    }

    /// <summary>
    /// The tile is removed from items before it is destroyed, so ChangeItem never lands on a
    /// destroyed tile.
    /// </summary>
    public virtual void Recycle()
    {
        ItemSelector.instance.items.Remove(this);
        Destroy(gameObject);
    }
}
