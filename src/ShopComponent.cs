/*
 * Carousel entry for a shop item. BuildItem fills the card's texts and images from a ShopItem and
 * picks the buy-button sprite from the owned count, the equipped passive and the player's battle
 * points; that sprite later decides what a buy click does. Favourite state is kept in step with
 * MiniShopManager's shop elements through CheckFav, which is passed to their Subscribe call.
 * Selection by the sibling CarouselItemController shows a confirmation after a delay, and clicks
 * or unselection hide it. ResetItem blanks the card so the next BuildItem refills it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopComponent : CarouselComponent {

    CarouselItemController carouselItem;
    public ShopItem shopItem;
    /// <summary>
    /// Local copy of the favourite state: SwitchFavorite flips it before telling the shop, and
    /// CheckFav reloads it from the shop.
    /// </summary>
    bool isFavorite;

    public Text elementTitle;
    public Text elementDesc;
    public Image elementImage;
    public Text elementMainCarac;
    public Text elementCost;
    public Text elementNumber;
    public Image elementFav;
    public Image elementBuy;

    public Sprite fullFav;
    public Sprite emptyFav;

    /// <summary>
    /// Buy-button sprites; OnBuyItemClick compares elementBuy.sprite against these references, so
    /// they also serve as the button's state.
    /// </summary>
    public Sprite nAddBuy;
    public Sprite addBuy;
    public Sprite equipBuy;
    public Sprite unequipBuy;

    // Use this for initialization
    void Start ()
    {
        carouselItem = GetComponent<CarouselItemController>();

        if (carouselItem != null)
        {
            carouselItem.clickEvent += OnShopItemClick;
            carouselItem.selectedEvent += OnShopItemSelected;
            carouselItem.unselectedEvent += OnShopItemUnselected;
        }
    }

    public override void BuildItem<T>(T item)
    {
        // Skips rebuilding when the same item is given again; after ResetItem, shopItem is null,
        // so the card is always refilled.
        if (shopItem != null && shopItem.IsEquals(item as ShopItem))
            return;

        shopItem = item as ShopItem;

        elementTitle.text = shopItem.Name;

        if (elementDesc != null)
            elementDesc.text = shopItem.description;

        elementImage.sprite = shopItem.ShopIcon;
        elementImage.color = Color.white;

        elementCost.text = shopItem.cost.ToString();

        CheckBuySprite();

        // Only for a favourite item is CheckFav passed to Subscribe here; for other items that
        // happens when AddToFavorite runs.
        isFavorite = MiniShopManager.instance.shopElements.CheckIsFavorite(shopItem);
        if (isFavorite)
        {
            elementFav.sprite = fullFav;
            MiniShopManager.instance.shopElements.Subscribe(true, CheckFav);
        }
        else
        {
            elementFav.sprite = emptyFav;
        }
    }

    public void CheckBuySprite()
    {
        int count = MiniShopManager.instance.shopElements.GetShopItemCount(shopItem);
        // Owned items offer equip, or unequip when the item's id equals the profile's passiveId.
        // Unowned items offer purchase only if cost is strictly below battlePoint, so a cost of
        // 100 with 100 points shows nAddBuy.
        if (count > 0)
        {
            if (shopItem.itemId == MiniShopManager.instance.playerProfil.user.passiveId)
            {
                elementBuy.sprite = unequipBuy;
            }
            else
            {
                elementBuy.sprite = equipBuy;
            }

        }
        else
        {
            if (shopItem.cost < MiniShopManager.instance.playerProfil.user.battlePoint)
            {
                elementBuy.sprite = addBuy;
            }
            else
            {
                elementBuy.sprite = nAddBuy;
            }
        }
        elementBuy.color = Color.white;

        elementNumber.text = count.ToString();
    }

    public void ResetItem()
    {
        shopItem = null;

        elementTitle.text = string.Empty;

        if (elementDesc != null)
            elementDesc.text = string.Empty;

        // The image and buy button become fully transparent rather than inactive, and the
        // favourite sprite is left as it was.
        elementImage.color = new Color(0, 0, 0, 0);

        elementMainCarac.text = string.Empty;
        elementCost.text = string.Empty;
        elementNumber.text = string.Empty;

        elementBuy.color = new Color(0, 0, 0, 0);
    }

    public void UnFav()
    {
        elementFav.sprite = emptyFav;
    }

    public void CheckFav()
    {
        isFavorite = MiniShopManager.instance.shopElements.CheckIsFavorite(shopItem);
        if (isFavorite)
        {
            elementFav.sprite = fullFav;
        }
        else
        {
            elementFav.sprite = emptyFav;
            // Once the shop no longer lists the item as a favourite, CheckFav passes itself to
            // Subscribe with false.
            MiniShopManager.instance.shopElements.Subscribe(false, CheckFav);
        }
    }

    public void SwitchFavorite()
    {
        isFavorite = !isFavorite;
        if (isFavorite)
        {
            AddToFavorite();
        }
        else
        {
            RemoveToFavorite();
        }
    }

    void AddToFavorite()
    {
        MiniShopManager.instance.shopElements.AddToFavorite(shopItem);
        MiniShopManager.instance.shopElements.Subscribe(true, CheckFav);
        MiniShopManager.instance.SetFavItem();
        elementFav.sprite = fullFav;

    }

    void RemoveToFavorite()
    {
        MiniShopManager.instance.shopElements.RemoveToFavorite(shopItem);
        MiniShopManager.instance.shopElements.Subscribe(false, CheckFav);
        MiniShopManager.instance.SetFavItem();
        elementFav.sprite = emptyFav;


    }

    public void OnInfoItemClick()
    {
        // Flips the card by triggering the Animator on the first child; OnMainItemClick turns it
        // back with TurnMain.
        transform.GetChild(0).GetComponent<Animator>().SetTrigger("TurnInfo");
    }

    public void OnMainItemClick()
    {
        transform.GetChild(0).GetComponent<Animator>().SetTrigger("TurnMain");
    }

    public void OnBuyItemClick()
    {
        // nAddBuy matches neither branch, so clicking an unaffordable item does nothing; the
        // action depends on CheckBuySprite having run since the item's state last changed.
        if (elementBuy.sprite == addBuy)
        {
            MiniShopManager.instance.Buy(shopItem);
        }
        else if (elementBuy.sprite == equipBuy || elementBuy.sprite == unequipBuy)
        {
            MiniShopManager.instance.Equip(this);
        }
    }

    private void OnShopItemClick(CarouselItemController item)
    {
        if (item.Selected)
        {
        }
        else
        {
            // Clicking an item that is not selected hides the confirmation.
            confirmPopUpHandGo.SetActive(false);
        }
    }
    private void OnShopItemSelected(CarouselItemController item)
    {
        if (!Input.GetMouseButton(0))
        {
            // Invoke calls PopConfirmation by name after confirmPopUpHandTime seconds, so renaming
            // that method breaks the delay; nothing is scheduled while the mouse button is held.
            Invoke("PopConfirmation", confirmPopUpHandTime);
        }
    }
    private void OnShopItemUnselected(CarouselItemController item)
    {
        confirmPopUpHandGo.SetActive(false);
    }

    void PopConfirmation()
    {
        confirmPopUpHandGo.SetActive(true);
    }

    public override CarouselComponent GetCarouselComponent()
    {
        return this;
    }
}
