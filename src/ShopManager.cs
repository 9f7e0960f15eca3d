/*
 * Runs a shop menu and its rows. On enter, ShopManager registers each real-money shop item with
 * the purchase manager and waits for it to initialise; either init callback marks the shop ready
 * and builds rows for the current tab, one ShopProductListItem per matching item. Clicking a row
 * either plays a rewarded ad or opens a confirm popup whose exchange event calls back to charge
 * currency or start a store purchase. Store successes are matched back to shop items by product
 * name and granted. Passive bonuses are provisioned one at a time through a flag shared by a
 * coroutine and its server callback, which restores the cost when the request fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;

public class ShopManager : MenuHolder, IGoogleEvent
{
	/// <summary>
	/// Set on each enter and read by the static tab requests, which do nothing while it is still
	/// null.
	/// </summary>
	private static ShopManager _instance = null;
	public ShopItem.ShopItemType defaultTab = ShopItem.ShopItemType.Gems;

	[Space(10)]
	public AnimTextValueChange gemsAnim;
	public AnimTextValueChange battlePointAnim;
	public AnimTextValueChange energy;

	public Color tabNormalColor = Color.white;
	public Color tabPressedColor = Color.white;

	/// <summary>
	/// Indexed by the integer value of the current ShopItemType, so element order must follow that
	/// enum.
	/// </summary>
	public UnityEngine.UI.Image[] tabButtons = new Image[3];
	public UnityEngine.UI.Image[] tabRibbons = new Image[3];

	private InAppPurchaseManager IAP;
	/// <summary>
	/// Stays false until an init callback runs; InitList returns early before then, so no rows are
	/// built before product data exists.
	/// </summary>
	private bool _IsIAPReady = false;

	public GameObject shopItemPrefab;
	public GameObject shopSkinItemPrefab;

	public RectTransform productVertical;
	public GridSizeAdaptor productAdaptor;
	public UnityEngine.UI.ScrollRect productScrollZone;
    private ShopItem.ShopItemType _currentShopTab;

	private List<ShopProductListItem> _productList = new List<ShopProductListItem>();

    private ShopItem _lastPurchasedItem;
	/// <summary>
	/// Cleared while one bonus provision request is pending and set again by its callback, so
	/// _lastPurchasedItem always belongs to the request in flight.
	/// </summary>
	private bool _bonusReady = true;

    /// <summary>
    /// Passed to P4AdTimer.Init on each enter.
    /// </summary>
    public float maxDelayMultiplicatorAd = 3600f;
	public bool showIAP = true;

	/// <summary>
	/// Raised with SkinBuyed and a count of 1 after a user skin commit succeeds.
	/// </summary>
	public event Action<GoogleEvents.GoogleEventType, int> checkGoogleEvent;

    /// <summary>
    /// Resets the row list and readiness, picks the start tab, and begins store initialisation;
    /// rows appear later, from the init callback.
    /// </summary>
    protected override void 
        OnEnter()
	{
		RessourcesMgr.SelectResource(RessourcesDisplay.RessourceType.BattlePoint);

		_instance = this;

        IAP = InAppPurchaseManager.GetInstance();
        _productList.Clear();
        // Coming back from SpiritSelector or EquipmentSelector always opens the Gems tab instead
        // of defaultTab.
        if (SceneLoader.GetPreviousSceneName() == "SpiritSelector" ||
            SceneLoader.GetPreviousSceneName() == "EquipmentSelector")
        {
			_currentShopTab = ShopItem.ShopItemType.Gems;
        }
        else
        {
            _currentShopTab = defaultTab;
        }
        // Reset so that entering the menu again waits for a fresh init before rows are built.
        _IsIAPReady = false;

        P4AdTimer.Init(maxDelayMultiplicatorAd, P4AdTimer.maxMultiplicator);

        InitIAP();
	}

    protected override void OnUpdate()
	{

	}

	protected override void
		OnExit()
	{
        // Destroys the row objects so the next enter starts with an empty list.
        ClearShopList();
	}

	/// <summary>
	/// Shows the loader and wires both init callbacks before ValidProductAndInit runs, so the
	/// result reaches this manager. Only RealMoney items are pushed, under the names GetProductName
	/// builds; the same names are later used to look up products and to match completed purchases.
	/// </summary>
	private void InitIAP()
	{
		LoaderSetVisibility(true);

        IAP.OnInitializedSuccess = OnIAPInitialized;
        IAP.OnInitializedFail = OnIAPInitializedFail;
		for (int i = 0 ; i < GameManager.instance.shopItems.list.Count ; i++)
		{
			if (GameManager.instance.shopItems.list[i].moneyType == ShopItem.ShopMoneyType.RealMoney)
			{
                string productName = GetProductName(GameManager.instance.shopItems.list[i]);
                IAP.PushProduct(productName, GameManager.instance.shopItems.list[i].consumptionType);
			}
		}
        IAP.ValidProductAndInit();
	}

	/// <summary>
	/// On success, marks the shop ready, builds the current tab, hooks the purchase callbacks and
	/// hides the loader.
	/// </summary>
	private char OnIAPInitialized()
    {
        _IsIAPReady = true;
        OnChangeShopTab(_currentShopTab);
        IAP.OnPurchaseSuccess = OnPurchaseSucess;
		IAP.OnPurchaseFail = OnPurchaseFail;
        LoaderSetVisibility(false);

		return '\0';
	}
    
    private char OnIAPInitializedFail()
    {
		// With showIAP off, InitList skips RealMoney items, so the shop still offers in-game
		// currency and ad items after a failed store init.
		showIAP = false;
        _IsIAPReady = true;
        OnChangeShopTab(_currentShopTab);
        IAP.OnPurchaseSuccess = OnPurchaseSucess;
        IAP.OnPurchaseFail = OnPurchaseFail;
        LoaderSetVisibility(false);

        return '\0';
    }

    /// <summary>
    /// Rebuilds the rows for _currentShopTab. Clearing OnInitializedSuccess stops later init
    /// reports from rebuilding again. Skin items use the skin prefab and all others the normal one.
    /// RealMoney rows get their store product, and Ad rows are moved to the top.
    /// </summary>
    private void InitList()
	{
        if(_IsIAPReady == false)
        {
            return;
        }
        IAP.OnInitializedSuccess = null;
		// Old rows are destroyed first so switching tabs never stacks duplicate rows.
		ClearShopList();
		for (int i = 0 ; i < GameManager.instance.shopItems.list.Count ; i++)
		{
			if (GameManager.instance.shopItems.list[i].itemType != _currentShopTab)
			{
				continue;
			}

			ShopItem shopItem = GameManager.instance.shopItems.list[i];
			if ( shopItem.moneyType == ShopItem.ShopMoneyType.RealMoney && !showIAP)
			{
				continue;
			}

			ShopProductListItem producListItem;
			if (GameManager.instance.shopItems.list[i].itemType == ShopItem.ShopItemType.Skin)
			{
				producListItem = Instantiate(shopSkinItemPrefab).GetComponent<ShopProductListItem>();
			}else
			{
				producListItem = Instantiate(shopItemPrefab).GetComponent<ShopProductListItem>();
			}

            producListItem.shopItem = shopItem;
            producListItem.shopManager = this;
            producListItem.transform.SetParent(productVertical);
            // SetParent keeps the world transform by default, which can change local scale under
            // the scaled layout, so scale is forced back to one.
            producListItem.transform.localScale = Vector3.one;

            if (producListItem.shopItem.moneyType == ShopItem.ShopMoneyType.RealMoney)
			{
				string productName = GetProductName(shopItem);
				// Uses the same name registered in InitIAP; if no product comes back, RefreshItem
				// logs an error and leaves the row unfilled.
				producListItem.shopProduct  = IAP.GetProductByIndependentID(productName);
			}else if (producListItem.shopItem.moneyType == ShopItem.ShopMoneyType.Ad)
			{
				// the ad tab must be displayed first
				producListItem.transform.SetAsFirstSibling();
			}
			_productList.Add(producListItem);
			producListItem.RefreshItem();
		}
		// Clearing isSizeSet makes the adaptor measure again, and its resize callback scrolls the
		// list back to the start.
		productAdaptor.isSizeSet = false;
		productAdaptor.OnResize = OnProductListResize;
	}

	private void ClearShopList()
	{
		for (int i = 0 ; i < _productList.Count; i++)
		{
			Destroy(_productList[i].gameObject);
		}
		_productList.Clear();
	}

	/// <summary>
	/// A None tab is ignored and the current tab stays.
	/// </summary>
	private void OnChangeShopTab(ShopItem.ShopItemType _Tab)
    {
        if(_Tab != ShopItem.ShopItemType.None)
        {
            _currentShopTab = _Tab;
            InitList();
            UpdateTabButton();
        }
    }

	/// <summary>
	/// Maps button names to tabs; any unknown name falls back to PassiveBonus, the same as "Bonus".
	/// </summary>
	public void OnTabClick(string _TabName)
	{
        switch (_TabName)
        {
            case "Bonus":
                OnChangeShopTab(ShopItem.ShopItemType.PassiveBonus);
                break;

            case "Skins":
                OnChangeShopTab(ShopItem.ShopItemType.Skin);
                break;

            case "Gems":
                OnChangeShopTab(ShopItem.ShopItemType.Gems);
                break;

            default:
                OnChangeShopTab(ShopItem.ShopItemType.PassiveBonus);
                break;
        }
	}

	/// <summary>
	/// Tints the button whose index equals the current tab's enum value with the pressed colour and
	/// every other button with the normal colour. Every ribbon is hidden, so tabRibbons must be at
	/// least as long as tabButtons.
	/// </summary>
	private void
		UpdateTabButton()
    {
        int i;
		for (i = 0; i < tabButtons.Length; i++)
		{
            if(i == (int)_currentShopTab)
            {
                tabButtons[i].color = tabPressedColor;
            }else
            {
                tabButtons[i].color = tabNormalColor;
            }
            tabRibbons[i].enabled = false;
        }
	}

	/// <summary>
	/// Starts a store purchase by product id; the outcome arrives in OnPurchaseSucess or
	/// OnPurchaseFail, hooked by the init callbacks.
	/// </summary>
	public void
		AskForRealMoneyPurchase(UnityEngine.Purchasing.Product product)
	{
		if(product == null)
		{
			Debug.LogError("ShopManager::AskForRealMoneyPurchase : Product is null. Impossible to continue purchasing.");
			return;
		}
		IAP.PurchaseProduct(product.definition.id);
	}

    /// <summary>
    /// Finds the shop item whose built product name equals the purchased id, for example an item
    /// named Gems with count 500 matches "Gems_500". Setting i to Count ends the loop at the first
    /// match. If nothing matches, nothing is granted and no popup appears.
    /// </summary>
    private char OnPurchaseSucess(PurchaseEventArgs e)
    {
		ShopItem shopItem = null;

		for (int i = 0; i < GameManager.instance.shopItems.list.Count; ++i)
		{
			string itemProductname = GetProductName(GameManager.instance.shopItems.list[i]);
			if (e.purchasedProduct.definition.id == itemProductname)
			{
				shopItem = GameManager.instance.shopItems.list[i];
				i = GameManager.instance.shopItems.list.Count;
			}
		}
		if (shopItem != null)
		{
			try
			{
				GivePurchasedItem(shopItem);
				PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("PopUpConfirm", "Shop"), string.Empty, string.Empty);
			}catch (Exception)
			{
				throw;
			}
		}
		return '\0';
    }

    /// <summary>
    /// Grants the item and shows the confirmation both on no error and on NotExistException; any
    /// other error does nothing. userState must be the ShopItem.
    /// </summary>
    private void OnVerifyPurchase(System.Object obj, Exception error, System.Object userState)
    {
        if (error == null)
        {
            GivePurchasedItem((ShopItem)userState);
			PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("PopUpConfirm", "Shop"), string.Empty, string.Empty);
		}else if (error is NotExistException)
        {
            GivePurchasedItem((ShopItem)userState);
			PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("PopUpConfirm", "Shop"), string.Empty, string.Empty);
		}
    }

    /// <summary>
    /// A failed purchase changes no state and shows nothing.
    /// </summary>
    private char OnPurchaseFail(Product product, PurchaseFailureReason reason)
    {
		return '\0';
	}

	/// <summary>
	/// Grants an item by type. A bonus with itemId -1 is a pack and starts one coroutine per known
	/// passive bonus, each waiting its turn on _bonusReady. A skin opens a chest popup set up with
	/// the item id. Gems are added locally, animated and committed, and the profile callback then
	/// closes the confirm popup.
	/// </summary>
	public void
		GivePurchasedItem(ShopItem purchasedItem)
    {
		if (purchasedItem != null)
        {
			switch (purchasedItem.itemType)
			{
				case ShopItem.ShopItemType.PassiveBonus:
					{
						if (purchasedItem.itemId == -1)
						{
							for (int i = 0; i < GameManager.instance.passiveBonuses.list.Count; i++)
							{
								StartCoroutine(GivePurchasedBonus(purchasedItem, GameManager.instance.passiveBonuses.list[i].id));
							}
						} else
						{
							StartCoroutine(GivePurchasedBonus(purchasedItem));
						}
					}
					break;
				case ShopItem.ShopItemType.Skin:
					{
						PopUpChest chest = PopUpManager.Instance.Show(PopUpManager.PopUpType.Chest, string.Empty, string.Empty, string.Empty) as PopUpChest;
						chest.SetupChest(purchasedItem.itemId);
					}
					break;
				case ShopItem.ShopItemType.Gems:
					{
						GameManager.instance.playerProfil.user.gems += purchasedItem.count;
						gemsAnim.Add(purchasedItem.count);
						if (GameManager.instance != null)
						{
							GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.Gems }, true }, OnPlayerProfilSent, null, true);
						}
					}
					break;
				case ShopItem.ShopItemType.None:
				default:
					Debug.LogError("ShopManager::GivePurchasedItem : User purchased an invalid item.");
					break;
			}
		}
		// The purchase sound plays even for a null or invalid item.
		SoundManager.PlayUI(SoundManager.UISounds.PurchaseSound, false, false);
    }

    /// <summary>
    /// On success, builds a new user skin with a fresh id from GetUnicId and the name and skin id
    /// of the ShopItem in userState, then commits it; on error it only logs.
    /// </summary>
    private void
        OnSpiritSkinsUpdated(System.Object obj, Exception error, System.Object userState)
    {
        if (error == null)
        {
            UserSpiritSkin newItem = new UserSpiritSkin();
            newItem.id = GameManager.instance.userSpiritSkins.GetUnicId();
            newItem.name = ((ShopItem)userState).name;
            newItem.spiritSkinId = ((ShopItem)userState).itemId;

            GameManager.instance.userSpiritSkins.CommitOne(newItem, OnUserSpiritSkinCommited, true);
        }
        else
        {
            UnityEngine.Debug.LogError("UserSpiritSkin update error : " + error.Message);
        }
    }

    /// <summary>
    /// On a successful commit, rebuilds the rows and notifies any checkGoogleEvent subscriber of
    /// one skin bought.
    /// </summary>
    private void
        OnUserSpiritSkinCommited(System.Object obj, Exception error, System.Object userState)
    {
        if (error == null)
        {
            Debug.Log("UserSpiritSkin updated !");
			InitList(); // pour reactualiser les item possédés.
			if (checkGoogleEvent != null)
				checkGoogleEvent(GoogleEvents.GoogleEventType.SkinBuyed, 1);
        }
        else
        {
            UnityEngine.Debug.LogError("UserSpiritSkin commit error : " + error.Message);
        }
    }

    /// <summary>
    /// Polls every 0.2 s until no other provision is pending, then claims the flag. A customId
    /// other than -1 overrides the item id; for example, a pack with itemId -1 and customId 5 looks
    /// up bonus 5. The new bonus takes the shop item's count.
    /// </summary>
    private IEnumerator
        GivePurchasedBonus(ShopItem bonus, int customId = -1)
    {
        while (_bonusReady == false)
        {
            yield return new WaitForSeconds(0.2f);
        }

        _bonusReady = false;

		PassiveBonus LinkedBonus = GameManager.instance.passiveBonuses.list.Find(
			match => match.id == (customId != -1 ? customId : bonus.itemId));

        UserPassiveBonus NewBonus = new UserPassiveBonus();
        NewBonus.passiveBonusId = LinkedBonus.id;
        NewBonus.name = LinkedBonus.name;
        NewBonus.count = bonus.count;

        // Kept for OnNewPassiveBonusSent, which uses it to roll back if the server rejects this
        // request.
        _lastPurchasedItem = bonus;
        GameManager.instance.userPassiveBonuses.ProvisionBonus(NewBonus, OnNewPassiveBonusSent, true);
    }

	/// <summary>
	/// Scrolls the product list back to its left edge after the grid has resized.
	/// </summary>
	private char
		OnProductListResize()
	{
        productScrollZone.horizontalNormalizedPosition = 0.0f;
		return '\0';
	}

    /// <summary>
    /// Builds the store product id: the item name, plus "_count" only when count is above 1. For
    /// example "Gems" with count 500 gives "Gems_500", and with count 1 or 0 gives "Gems".
    /// </summary>
    private string 
        GetProductName(ShopItem item)
    {
        string result = item.name;
        if (item.count > 1)
        {
            result += "_" + item.count;
        }
        return result;
    }

    /// <summary>
    /// Deducts only Gems or BattlePoint from the local profile and animates the counter; other
    /// money types change nothing, and nothing is committed here.
    /// </summary>
    public void
		RemovePlayerMoney(ShopItem.ShopMoneyType moneyType, int amount)
	{
		if (moneyType == ShopItem.ShopMoneyType.Gems)
		{
			gemsAnim.Remove(amount);
			GameManager.instance.playerProfil.user.gems -= amount;

		}else if (moneyType == ShopItem.ShopMoneyType.BattlePoint)
		{
			battlePointAnim.Remove(amount);
			GameManager.instance.playerProfil.user.battlePoint -= amount;
		}
	}

	/// <summary>
	/// Writes the player profile and the shop inventory through SaveManager.
	/// </summary>
	public void Save()
	{
		SaveManager.instance.Save(GameManager.instance.playerProfil);
        SaveManager.instance.Save(GameManager.instance.shopItemsInventory);
	}

	/// <summary>
	/// After a successful profile commit, closes the purchase confirm popup if it is still open.
	/// </summary>
	private void
		OnPlayerProfilSent(System.Object playerProfil, Exception ex, System.Object userState)
	{
		if (ex == null && PopUpShopConfirmPurchase.instance != null)
		{
				Destroy(PopUpShopConfirmPurchase.instance.gameObject);
		}
	}

    /// <summary>
    /// Releases the flag first so waiting bonus coroutines continue even after an error. On success
    /// nothing else happens. On error, the cost is given back in the currency paid and committed,
    /// and the matching user bonus count is reduced; for example, cost 50 BattlePoint with count 3
    /// adds 50 points and subtracts 3 from that bonus.
    /// </summary>
    private void
        OnNewPassiveBonusSent(System.Object playerProfil, Exception ex, System.Object userState)
    {
        _bonusReady = true;
        if (ex == null)
        {
            return;
        }

		if (_lastPurchasedItem == null)
        {
            Debug.LogError("ShopManager::OnNewPassiveBonusSent : Invalid last purchase item.");
            return;
        }

        if (_lastPurchasedItem.moneyType == ShopItem.ShopMoneyType.BattlePoint)
        {
            GameManager.instance.playerProfil.user.battlePoint += _lastPurchasedItem.cost;
            GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.BattlePoint }, true }, null, null, true);
        }
        else if (_lastPurchasedItem.moneyType == ShopItem.ShopMoneyType.Gems)
        {
            GameManager.instance.playerProfil.user.gems += _lastPurchasedItem.cost;
            GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.Gems }, true }, null, null, true);
        }

		UserPassiveBonus current = GameManager.instance.userPassiveBonuses.list.Find(match => match.passiveBonusId == _lastPurchasedItem.itemId);
		if (current != null)
		{
			current.count -= _lastPurchasedItem.count;
		}
		_lastPurchasedItem = null;
	}
    
    /// <summary>
    /// Toggles the shared loader object, and does nothing when RestIO or its loader is missing.
    /// </summary>
    private void
        LoaderSetVisibility(bool isVisible)
    {
		if (RestIO.instance == null)
		{
			return;
		}

		if (RestIO.instance.loader == null)
		{
			return;
		}
        RestIO.instance.loader.SetActive(isVisible);
    }

	/// <summary>
	/// Lets outside code switch an open shop to the Gems tab; it does nothing before the shop has
	/// been entered.
	/// </summary>
	static public void
		RequestGemsTab(System.Object argument = null)
	{
		if (_instance == null)
		{
			return;
		}
		_instance.OnTabClick("Gems");
	}
	/// <summary>
	/// Same as RequestGemsTab, but for the Skins tab.
	/// </summary>
	static public void
		RequestSkinsTab(System.Object argument = null)
	{
		if (_instance == null)
		{
			return;
		}
		_instance.OnTabClick("Skins");
	}

	/// <summary>
	/// Reports only SkinBuyed as completed.
	/// </summary>
	public bool CheckEventCompleted(GoogleEvents.GoogleEventType eventType)
	{
		if (eventType == GoogleEvents.GoogleEventType.SkinBuyed)
		{
			return true;
		}
		return false;
	}
}

/// <summary>
/// Shows one shop entry and turns clicks into an ad view or a purchase confirmation. ShopManager
/// sets shopManager, shopItem and shopProduct before calling RefreshItem.
/// </summary>
public class ShopProductListItem : MonoBehaviour
{
	public ShopManager shopManager;
	public ShopItem shopItem;
	public UnityEngine.Purchasing.Product shopProduct;

	public UnityEngine.UI.Text title;
	public UnityEngine.UI.Image productSkin;
	public UnityEngine.UI.Text description;

	public UnityEngine.UI.Text price;
	public UnityEngine.UI.Text currency;
	public UnityEngine.UI.Image battlePointIcon;
	public UnityEngine.UI.Image gemsIcon;
	public UnityEngine.UI.Image addIcon;
	public UnityEngine.UI.Image ribbon;

	/// <summary>
	/// True while the title shows the ad multiplier countdown, so the plain title is restored once
	/// when the multiplier falls back.
	/// </summary>
	private bool _resetName;

	void Update()
	{
		UpdateAdTitle();
	}

	/// <summary>
	/// Fills the row from shopItem. Passive bonuses use the bonus's translated name and
	/// description, or the pack strings, and Gems use the translated currency name. A positive
	/// count is appended, giving for example "Gems  x100".
	/// </summary>
	public void
	RefreshItem()
    {
		if (shopItem == null  || (shopItem.moneyType == ShopItem.ShopMoneyType.RealMoney && shopProduct == null))
		{
			Debug.LogError("ShopProductListItem::RefreshItem : Invalid shop item or shop product, item will not be refresh.");
			return;
		}

		if (shopItem.moneyType == ShopItem.ShopMoneyType.None)
		{
			Debug.LogError("ShopProductListItem::RefreshItem : Invalid money type.");
			return;
		}

		title.text = shopItem.name;
		gameObject.name = title.text;
		productSkin.sprite = shopItem.ShopIcon;
		description.text = shopItem.description;
		description.color = Color.white;

		if (shopItem.itemType == ShopItem.ShopItemType.PassiveBonus)
		{
			PassiveBonus passive = GameManager.instance.passiveBonuses.list.Find(match => match.id == shopItem.itemId);
			if (passive != null)
			{
				description.text = passive.GetTranslatedDescription();
				title.text = passive.GetTranslatedName();
			}
			else if (shopItem.name == "Passive Bonus pack")
			{
				title.text = TranslationManager.GetTranslationStatic("Bonus Pack", "BonusPack");
				description.text = TranslationManager.GetTranslationStatic("Description", "BonusPack");
			}
		}
		else if (shopItem.itemType == ShopItem.ShopItemType.Gems)
		{
			title.text = TranslationManager.GetTranslationStatic("Gems", "Currency");
		}

		if (shopItem.count > 0)
		{
			title.text += "  x" + shopItem.count;
		}

		// All price icons are hidden first, so each refresh shows at most one icon that matches
		// the current money type.
		gemsIcon.gameObject.SetActive(false);
		currency.gameObject.SetActive(false);
		battlePointIcon.gameObject.SetActive(false);
		addIcon.gameObject.SetActive(false);
		if (shopItem.moneyType == ShopItem.ShopMoneyType.RealMoney)
        {
			// A store price of zero or below shows Free; otherwise the number is shown with its
			// ISO currency code.
			decimal realPrice = shopProduct.metadata.localizedPrice;
			if (realPrice <= 0)
			{
				price.text = TranslationManager.GetTranslationStatic("Free", "Currency");
			}
			else
			{
				price.text = string.Empty + realPrice;
				currency.text = shopProduct.metadata.isoCurrencyCode;
				currency.gameObject.SetActive(true);
			}
        }
		else if (shopItem.moneyType == ShopItem.ShopMoneyType.Ad)
		{
			price.text = TranslationManager.GetTranslationStatic("Free", "Currency");

			addIcon.gameObject.SetActive(true);
		}
		else 
		{
			// A cost of zero or below shows Free. Otherwise BattlePoint shows its icon, and every
			// other money type reaching this branch shows the gems icon.
			int itemCost = shopItem.cost;
			if (itemCost <= 0)
			{
				price.text = TranslationManager.GetTranslationStatic("Free", "Currency");
			}
            else
            {          
                price.text = string.Empty + itemCost;
                if (shopItem.moneyType == ShopItem.ShopMoneyType.BattlePoint)
                {
                    battlePointIcon.gameObject.SetActive(true);
                }
                else
                {
                    gemsIcon.gameObject.SetActive(true);
                }
            }
 		}

		ribbon.gameObject.SetActive(false);

		// Replaces the description with a red level requirement and disables the Button; this
		// method never enables the Button again.
		if (shopItem.requireLevel > GameManager.instance.playerProfil.user.level.Level)
		{
			description.text = TranslationManager.GetTranslationStatic("Level", "Common") + " " +shopItem.requireLevel + " required.";
			description.color = Color.red;
			GetComponent<Button>().interactable = false;
		}
	}

	/// <summary>
	/// Ad rows start the rewarded ad; all other rows open a confirm popup and subscribe
	/// OnPurchaseConfirm to its exchange event.
	/// </summary>
	public void OnClick()
    {
        if (shopItem.moneyType == ShopItem.ShopMoneyType.Ad)
        {
            StartCoroutine(ShowRewardedAd());
        }else
        {
            PopUpShopConfirmPurchase popup = PopUpManager.Instance.Show(PopUpManager.PopUpType.ShopConfirmPurchase, string.Empty, string.Empty, string.Empty) as PopUpShopConfirmPurchase;

            popup.Display(shopItem, shopProduct, this);
            popup.OnExchange += OnPurchaseConfirm;
        }
	}

    /// <summary>
    /// Waits frame by frame until the ad service is ready, then shows the rewardedVideo placement
    /// only if that placement is ready, with HandleShowResult as the callback.
    /// </summary>
    public IEnumerator
        ShowRewardedAd()
    {
		Advertisement.Initialize("YOUR_ADS_GAME_ID");
        while (!Advertisement.IsReady())
        {
            yield return null;
        }

        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions
            {
                resultCallback = HandleShowResult
            };
            Advertisement.Show("rewardedVideo", options);
        }
    }
    
    /// <summary>
    /// Only a finished ad rewards: gems rise by the current multiplier, for example 2 gems at
    /// multiplier 2. Then the multiplier is raised through IncreaseMultiplicator(1) and the gems
    /// are committed. Skipped or failed ads only log.
    /// </summary>
    void
        HandleShowResult(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");

                GameManager.instance.playerProfil.user.gems += P4AdTimer.Multiplicator;
                P4AdTimer.IncreaseMultiplicator(1);
                GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.Gems } }, null, null, true);
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// On success, animates one more gem; on error, shows the error message in a network error
    /// popup.
    /// </summary>
    private void
        CommitCallback(System.Object obj, Exception error, System.Object userState)
    {
        if (error == null)
        {
			shopManager.gemsAnim.Add(1);
        }
        else
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, error.Message, TranslationManager.GetTranslationStatic("Network Error", "PopUpMisc"), string.Empty);
        }
    }

	/// <summary>
	/// Real money starts a store purchase; any other type deducts sellingPrice from that currency.
	/// Granting the item itself goes through ValidPurchase.
	/// </summary>
	public void
		OnPurchaseConfirm(bool success, int sellingPrice)
	{
		if (shopItem.moneyType == ShopItem.ShopMoneyType.RealMoney)
		{
			shopManager.AskForRealMoneyPurchase(shopProduct);
		}
		else
		{
			shopManager.RemovePlayerMoney(shopItem.moneyType, sellingPrice);
		}
	}

	public void
		ValidPurchase()
	{
		shopManager.GivePurchasedItem(shopItem);
	}

	/// <summary>
	/// While the multiplier is above 1, shows the plural name, count times the multiplier, and the
	/// remaining time in smaller coloured rich text, leaving out zero parts. For example, name
	/// "Gem", count 1, multiplier 3 and 3725 s left gives "Gems x3 1h2m5s". The cast drops
	/// fractional seconds.
	/// </summary>
	private void UpdateAdTitle()
	{
		if (shopItem.moneyType == ShopItem.ShopMoneyType.Ad
			&& P4AdTimer.Multiplicator > 1)
		{
			title.text = shopItem.name + "s";
			title.text += " x" + (shopItem.count * P4AdTimer.Multiplicator) + " ";

			TimeSpan t = new TimeSpan(0, 0, 0, (int)(P4AdTimer.GetRemainingTime()));

			title.text += "<size=35><color=#EE8823FF>";
			if (t.Days > 0)
				title.text += t.Days + "d";
			if (t.Hours > 0)
				title.text += t.Hours + "h";
			if (t.Minutes > 0)
				title.text += t.Minutes + "m";
			if (t.Seconds > 0)
				title.text += t.Seconds + "s";
			title.text += "</color></size>";

			_resetName = true;
		}
		else if (shopItem.moneyType == ShopItem.ShopMoneyType.Ad
			&& _resetName)
		{
			title.text = shopItem.name;
			title.text += " x" + shopItem.count;
			_resetName = false;
		}
	}

}
