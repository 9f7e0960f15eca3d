/*
 * Confirms a shop purchase paid in real money, battle points or gems, shows its price, then runs a
 * refresh, check and commit sequence on the player profile. Display records the item, store
 * product and list entry, shows the price indicator for the money type and stores an in-game cost
 * as the inherited selling price. OnConfirmClick forces a profile refresh. OnPlayerProfilUpdated
 * then raises the exchange event and commits the spent currency, or, when battle points fall
 * short, opens a gems popup offering to cover the gap. OnPlayerProfilSent shows a confirmation
 * popup wired to the list entry's ValidPurchase and destroys this popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class PopUpShopConfirmPurchase : PopUpSell
{
	/// <summary>
	/// Set by Display; cleared in OnPlayerProfilSent after a successful in-game-currency purchase.
	/// </summary>
	public static PopUpShopConfirmPurchase instance = null;

	private ShopItem			_shopItem = null;
	private Product				_storeProduct = null;
    private ShopProductListItem _listItem = null;

    public Text                 currency = null;
    public Image                gems = null;
    public Image                battlePoint = null;
    public Text                 price;

    private bool                _isRealMoney = false;

    public Image                productSkin = null;

    public Button               confirmButton = null;

    public void Display(ShopItem item, Product product, ShopProductListItem listItem)
    {
        instance = this;
        _shopItem = item;
        _storeProduct = product;
        _listItem = listItem;
        title.text = "Purchase " + _listItem.title.text;

        // Real-money prices come from the store product metadata; other money types use item.cost.
        _isRealMoney = item.moneyType == ShopItem.ShopMoneyType.RealMoney;

        // All three indicators are hidden first so only the one matching the money type is shown.
        currency.gameObject.SetActive(false);
        gems.gameObject.SetActive(false);
        battlePoint.gameObject.SetActive(false);

        if (_isRealMoney)
        {
            decimal storeProductLocalizedPrice = _storeProduct.metadata.localizedPrice;

            // A store price of 0 or less shows Free, without a currency code, and the price text
            // is re-centred.
            if (storeProductLocalizedPrice <= 0)
            {
                price.text = "Free";
                price.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            }
            else
            {
                currency.gameObject.SetActive(true);
                currency.text = _storeProduct.metadata.isoCurrencyCode;
                price.text = string.Empty + _storeProduct.metadata.localizedPrice;
            }
        }
        else
        {
            int itemCost = item.cost;

            if (itemCost <= 0)
            {
                price.text = "Free";
                price.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            }
            else
            {
                if (item.moneyType == ShopItem.ShopMoneyType.BattlePoint)
                {
                    battlePoint.gameObject.SetActive(true);
                }
                else
                {
                    gems.gameObject.SetActive(true);
                    // Gems are checked here so confirm is disabled up front; battle points are
                    // checked only after the refresh, where a shortfall can be paid in gems.
                    if (GameManager.instance.playerProfil.user.gems < itemCost)
                    {
                        price.color = new Color(204, 0, 0);
                        confirmButton.interactable = false;
                        confirmButton.GetComponent<Image>().color = Color.grey;
                    }
                }
                // Only this branch sets _sellingPrice; free and real-money items keep the value
                // they had.
                _sellingPrice = itemCost;
                price.text = string.Empty + itemCost.ToSpaceString();
            }
        }

        // Display good texture for shop items
        productSkin.sprite = item.ShopIcon;

        // Reinitialize position
        transform.SetAsFirstSibling();
    }
	
    public void OnConfirmClick()
    {
        if (GameManager.instance == null)
        {
			Debug.LogError("PopUpShopConfirmPurchase::OnConfirmClick : " + "GameManager is null. Operation aborted.");
            return;
        }

		// The affordability checks run only in the callback, against the refreshed profile.
		GameManager.instance.playerProfil.UpdateSO(args: null, callback: OnPlayerProfilUpdated, startTime: null, forceUpdate: true);
    }

    private void OnPlayerProfilUpdated(object playerProfil, System.Exception ex, object userState)
    {
		if (GameManager.instance == null)
		{
			Debug.LogError("PopUpShopConfirmPurchase::OnPlayerProfilUpdated : " + "GameManager is null. Operation aborted.");
			return;
		}

		if (ex == null)
        {
            if (_isRealMoney)
            {
                // Real-money purchases raise the exchange with a fixed 1 and commit nothing, so
                // OnPlayerProfilSent is not reached for them.
                Exchange(true, 1);
            }
            else
            {
                int playerBattlePoint = GameManager.instance.playerProfil.user.battlePoint;

                // _isRealMoney is false in this branch, so each flag reduces to money type plus
                // enough balance. Example: price 120 with 100 battle points leaves
                // canBuyWithBattlePoint false, and the gems offer opens.
                bool canBuyWithBattlePoint = !_isRealMoney && _shopItem.moneyType == ShopItem.ShopMoneyType.BattlePoint;
                canBuyWithBattlePoint = canBuyWithBattlePoint && !(playerBattlePoint < _sellingPrice);

                bool canBuyWithGems = !_isRealMoney && _shopItem.moneyType == ShopItem.ShopMoneyType.Gems;
                canBuyWithGems = canBuyWithGems && !(GameManager.instance.playerProfil.user.gems < _sellingPrice);

                if (canBuyWithBattlePoint)
                {
                    Exchange(true, _sellingPrice);
                    GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.BattlePoint }, true }, OnPlayerProfilSent);
                }
                else if (!_isRealMoney && _shopItem.moneyType == ShopItem.ShopMoneyType.BattlePoint && !canBuyWithBattlePoint)
                {
                    PopUpUseRessources popUp = PopUpManager.Instance.Show(PopUpManager.PopUpType.UseRessources, TranslationManager.GetTranslationStatic("SpendGemsMessage", "Shop"), TranslationManager.GetTranslationStatic("SpendGemsTitle", "Shop")) as PopUpUseRessources;

                    // The battle-point shortfall, 20 in the example, is converted into Gems as a
                    // Gold amount.
                    int gemsCost = GameManager.instance.currencies.Convert((_sellingPrice - playerBattlePoint), Currencies.Currency.Gold, Currencies.Currency.Gems);
                    popUp.SetMissingRessources(gemsCost, Currencies.Currency.Gems, true);
                    // Closing the gems popup re-enables confirm, which is disabled once the checks
                    // run.
                    popUp.SetCloseCallBack(OnPopUpGemsClose);
                    // After a successful gems payment, the exchange is raised with the player's
                    // current battle points (100 in the example), not the full price, and battle
                    // points are committed as on the direct path.
                    popUp.OnExchange += (success, gemsPaid, currencyType) => { if (success) { Exchange(true, playerBattlePoint); GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.BattlePoint }, true }, OnPlayerProfilSent); } };
                }
                else if (canBuyWithGems)
                {
                    Exchange(true, _sellingPrice);
                    GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.Gems }, true }, OnPlayerProfilSent);
                }
            }

            // Disabled after every successful refresh, even when no currency branch applies, such
            // as a gems item the player cannot afford.
            confirmButton.interactable = false;
        }
        else
        {
            Debug.Log("PopUpShopConfirmPurchase::OnPlayerProfilUpdated : " + "Failed to update player profil from data base. Reason = " + ex.Message);
        }
    }

    void OnPopUpGemsClose()
    {
        confirmButton.interactable = true;
    }

	void OnPlayerProfilSent(object playerProfil, System.Exception ex, object userState)
	{
		if (GameManager.instance == null)
		{
			Debug.LogError("PopUpShopConfirmPurchase::OnPlayerProfilSent : " + "GameManager is null. Operation aborted.");
			return;
		}

		if (ex == null)
		{
            if (!_isRealMoney)
            {
                PopUpInfo popUp = PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("PopUpConfirm", "Shop")) as PopUpInfo;
                // The list entry's ValidPurchase runs only when the confirmation popup is closed.
                popUp.SetCloseCallBack(_listItem.ValidPurchase);

                Destroy(gameObject);
                instance = null;
            }
		}
		else
		{
            Exchange(true, -_sellingPrice);
            Debug.Log("PopUpShopConfirmPurchase::OnPlayerProfilSent : " + "Failed to sent player profil to data base. Reason = " + ex.Message);
		}
	}

    public void OnCancelClick()
    {
        Destroy(gameObject);
    }
}
