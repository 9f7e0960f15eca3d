/*
 * Drives the passive-bonus mini shop. Awake publishes the instance. Start fills the gem and gold
 * labels, builds the favorite slots, fills the shared Carousel with passive-bonus items, and shows
 * the equipped passive. Buy spends battlePoint and saves the profile and inventory. Equip toggles
 * playerProfil.user.passiveId. _lastEquipedComponent is the shared state that records which
 * carousel component is currently equipped, and both Start and Equip read and set it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniShopManager : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so if several instances exist, the last one to wake wins.
    /// </summary>
    public static MiniShopManager instance;

    Animator _shopAnim;
    public ShopItems shopElements;
    public PassivesBonus passiveElements;
    public PlayerProfil playerProfil;

    public ShopComponent equiped;
    public ShopComponent[] favorites;

    public ShopComponent _lastEquipedComponent;

    public Text gemsText;
    public Text goldText;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        gemsText.text = playerProfil.user.gems.ToString();
        goldText.text = playerProfil.user.battlePoint.ToString();

        _shopAnim = GetComponentInChildren<Animator>();

        SetFavItem();

        var itemCarousel = shopElements.list.FindAll(sE => sE.itemType == ShopItem.ShopItemType.PassiveBonus);
        Carousel.instance.Build<ShopItem>(itemCarousel);

        var bonus = shopElements.GetItemFromId(ShopItem.ShopItemType.PassiveBonus, playerProfil.user.passiveId);

        if (bonus != null)
        {
            equiped.BuildItem(bonus);

            // The index found in itemCarousel is reused on Carousel.instance.components, which
            // relies on Build creating components in the same order as the list.
            var lastEquipedComponentIndex = itemCarousel.FindIndex(iC => iC.itemId == playerProfil.user.passiveId);
            if (lastEquipedComponentIndex != -1)
            {
                _lastEquipedComponent = (ShopComponent)Carousel.instance.components[lastEquipedComponentIndex].GetCarouselComponent();
            }
        }
        else
        {
            equiped.ResetItem();
            _lastEquipedComponent = null;
        }

    }

    /// <summary>
    /// fav must be a valid index into favorites. If no carousel component matches the favorite's
    /// id, FindIndex yields -1, and that value is passed straight to SelectItem.
    /// </summary>
    public void SelectFav(int fav)
    {
        if (favorites[fav] != null && favorites[fav].shopItem != null)
            Carousel.instance.SelectItem(Carousel.instance.components.FindIndex(c => c.GetComponent<ShopComponent>().shopItem.id == favorites[fav].shopItem.id));
    }

    public void SelectEquiped()
    {
        if (equiped != null && equiped.shopItem != null)
            Carousel.instance.SelectItem(Carousel.instance.components.FindIndex(c => c.GetComponent<ShopComponent>().shopItem.id == equiped.shopItem.id));
    }

    public void ShowMiniShop()
    {
        _shopAnim.SetTrigger("Show");
    }

    public void HideMiniShop()
    {
        _shopAnim.SetTrigger("Hide");
    }

    void Update()
    {

    }

    /// <summary>
    /// Every slot is reset before any slot is rebuilt. itemFavs is read by slot position, so it
    /// needs at least favorites.Length entries, and -1 leaves a slot empty.
    /// </summary>
    public void SetFavItem()
    {
        for (int i = 0; i < favorites.Length; i++)
        {
            favorites[i].ResetItem();
        }

        for (int i = 0; i < favorites.Length; i++)
        {
            if (shopElements.itemFavs[i] != -1)
                favorites[i].BuildItem(shopElements.GetFromId(shopElements.itemFavs[i]));
        }
    }

    /// <summary>
    /// The purchase goes through only when cost is strictly below battlePoint: 100 gold with a cost
    /// of 100 is refused. Every carousel component gets CheckBuySprite afterwards, whether or not
    /// anything was bought.
    /// </summary>
    public void Buy(ShopItem item)
    {
        if (item.cost < playerProfil.user.battlePoint)
        {
            playerProfil.user.battlePoint -= item.cost;
            goldText.text = playerProfil.user.battlePoint.ToString();
            shopElements.AddToInventory(item);
            SaveManager.Instance.Save(playerProfil, true);
            SaveManager.Instance.Save(shopElements.inventory, false);
        }

        Carousel.instance.components.ForEach(c => c.SendMessage("CheckBuySprite"));
    }

    /// <summary>
    /// Choosing the already equipped component, or an item owned zero times, sets passiveId to -1
    /// and unequips it. Otherwise the old component refreshes its sprite before the new one takes
    /// its place.
    /// </summary>
    public void Equip(ShopComponent item)
    {
        if (_lastEquipedComponent != item && shopElements.GetShopItemCount(item.shopItem) > 0)
        {
            playerProfil.user.passiveId = item.shopItem.itemId;
            if (_lastEquipedComponent != null)
            {
                _lastEquipedComponent.CheckBuySprite();
            }

            item.CheckBuySprite();
            _lastEquipedComponent = item;
        }
        else
        {
            playerProfil.user.passiveId = -1;
            item.CheckBuySprite();
            _lastEquipedComponent = null;
        }

        if (_lastEquipedComponent != null)
        {
            equiped.BuildItem(_lastEquipedComponent.shopItem);
        }
        else
        {
            equiped.ResetItem();
        }
    }

    void OnDestroy()
    {
    }
}
