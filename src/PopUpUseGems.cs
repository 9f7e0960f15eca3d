/*
 * Offers to cover a missing amount of a currency with gems. The message names the amount and the
 * currency, and the gem cost comes from the currency converter. Exchange reports success or
 * failure through OnExhange and then destroys the popup. On failure, if the menu navigator is
 * present, it switches to the shop and opens the gems tab.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopUpUseGems : PopUpInfo
{
	public Text gemsCost;
	
	public delegate void ExchangeHandler(bool success, int gemsCount);
	public event ExchangeHandler OnExhange;
	
	private int _gemsNeeded;
	public Button confirmButton;

	public void SetMissingRessources(int ressource, Currencies.Currency currency)
	{
		message.text = TranslationManager.GetTranslationStatic("Message", "PopUpGems");
		message.text = message.text.Replace("%ressource%", "<b>" + ressource.ToSpaceString() + "</b>");
		string val = TranslationManager.GetTranslationStatic(currency.ToSpaceString(), "Currency");
		message.text = message.text.Replace("%currency%", "<b>" + val + "</b>");

		_gemsNeeded = GameManager.instance.currencies.Convert(ressource, currency, Currencies.Currency.Gems);
		gemsCost.text = _gemsNeeded.ToString();

		// Confirm is disabled for lack of gems only in the scene named Phase4; elsewhere the
		// button stays active and Exchange handles the shortfall.
		if (GameManager.instance.playerProfil.user.gems - _gemsNeeded < 0)
		{
			if(SceneManager.GetActiveScene().name == "Phase4")
			{
				confirmButton.interactable = false;
			}
		}
	}

	public void Exchange()
	{
		// Rechecks the balance at click time. Gems are not deducted here; only the needed count is
		// passed to OnExhange.
		if (GameManager.instance.playerProfil.user.gems - _gemsNeeded >= 0)
		{
			if (OnExhange != null) OnExhange(true, _gemsNeeded);
			Destroy(gameObject);
		}
		else
		{
			if (MenusNavigator.IsPresent())
			{
				if (MenusNavigator.GetCurrentStateStatic() != MenuHolder.Menus.Shop)
					MenusNavigator.ChangeStateStatic(MenuHolder.Menus.Shop);

				ShopManager.RequestGemsTab();
			}

			OnExhange(false, _gemsNeeded);
			Destroy(gameObject);
		}
	}
}
