// Missing game type, written from its callers: tells how many of a currency are missing and sends the player to the gambling machine to win some.
using UnityEngine;
using UnityEngine.UI;

public class PopUpGoToGambling : PopUpInfo
{
	public Text ressourcesTxt;
	public Image currencyImg;

	public void SetMissingRessources(int ressource, Currencies.Currency currency)
	{
		string currencyName = TranslationManager.GetTranslationStatic(currency.ToSpaceString(), "Currency");
		title.text = title.text.Replace("%ressource%", ressource.ToSpaceString()).Replace("%currency%", currencyName);
		message.text = message.text.Replace("%ressource%", ressource.ToSpaceString()).Replace("%currency%", currencyName);
		ressourcesTxt.text = ressource.ToString();
		currencyImg.sprite = GameManager.instance.currencies.GetIcon(currency);
	}

	/// The "go" button.
	public void GoToGambling()
	{
		Hide();
		if (MenusNavigator.IsPresent())
			MenusNavigator.ChangeStateStatic(MenuHolder.Menus.GamblingMachine);
	}
}
