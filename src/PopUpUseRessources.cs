/*
 * Confirms spending a given amount of one currency. SetMissingRessources fills the texts and icon
 * and disables confirm when the player is short. Exchange first refreshes the player profile; the
 * update callback subtracts the amount locally and commits it, and the commit callback either
 * reports success or restores the amount. Each outcome reports through OnExchange, and closing the
 * popup reports failure unless the commit succeeded.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpUseRessources : PopUpInfo
{
	public Text ressourcesTxt;
	public Button confirmButton;
	public Image currencyImg;

	public delegate void ExchangeHandler(bool success, int ressourceCount, Currencies.Currency currencyType);
	public event ExchangeHandler OnExchange;

	private int _ressourcesNeeded;
	private Currencies.Currency _currency;

	/// <summary>
	/// Set only after a successful commit; CanceledExchange reads it so that closing after a
	/// success does not also report a failure.
	/// </summary>
	private bool _successExchange = false;

	/// <summary>
	/// Controls whether a confirmation popup appears after a successful commit.
	/// </summary>
	private bool _feedbackPopup = true;

	public virtual void SetMissingRessources(int ressource, Currencies.Currency currency, bool feedbackPopup = true)
	{
		_feedbackPopup = feedbackPopup;
		// Placeholders are replaced in the current texts, so the tokens must still be present; a
		// second call finds nothing left to replace.
		title.text = title.text.Replace("%ressource%", ressource.ToSpaceString());
		message.text = message.text.Replace("%ressource%", ressource.ToSpaceString());
		ressourcesTxt.text = ressource.ToString();
		_ressourcesNeeded = ressource;

		string val = TranslationManager.GetTranslationStatic(currency.ToSpaceString(), "Currency");
		title.text = title.text.Replace("%currency%", val);
		message.text = message.text.Replace("%currency%", val);

		currencyImg.sprite = GameManager.instance.currencies.GetIcon(currency);

		_currency = currency;
		// _currency and _ressourcesNeeded must both be set before this check, which reads them.
		if (!CheckCurrencyAvailability())
		{
			confirmButton.interactable = false;
			ressourcesTxt.color = Color.red;
		}

		// Closing the popup routes to CanceledExchange.
		SetCloseCallBack(CanceledExchange);
	}

	/// <summary>
	/// Compares the matching balance on the user with _ressourcesNeeded; a currency with no case
	/// returns false. Example: gems 40 against a need of 50 gives false.
	/// </summary>
	private bool CheckCurrencyAvailability()
	{
		bool result = false;
		switch (_currency)
		{
			case Currencies.Currency.Gold:
				result = GameManager.instance.playerProfil.user.battlePoint >= _ressourcesNeeded;
				break;
			case Currencies.Currency.Gems:
				result = GameManager.instance.playerProfil.user.gems >= _ressourcesNeeded;
				break;
			case Currencies.Currency.Energy:
				result = GameManager.instance.playerProfil.user.energy >= _ressourcesNeeded;
				break;
			case Currencies.Currency.JinraiParchment:
				result = GameManager.instance.playerProfil.user.jinraiParchment >= _ressourcesNeeded;
				break;
			case Currencies.Currency.SpiritRune:
				result = GameManager.instance.playerProfil.user.spiritRune >= _ressourcesNeeded;
				break;
			case Currencies.Currency.ForgeScrap:
				result = GameManager.instance.playerProfil.user.forgeScrap >= _ressourcesNeeded;
				break;
		}


		return result;
	}

	public void Exchange()
	{
		// The balance is checked against local values before the profile is fetched; the amount is
		// subtracted only in OnPlayerProfilUpdated.
		if (CheckCurrencyAvailability())
			GameManager.instance.playerProfil.UpdateSO(null, OnPlayerProfilUpdated);
		else
		{
			if (_currency == Currencies.Currency.Gems)
			{
				// Only a gems shortfall opens the shop's gems tab.
				ShopManager.RequestGemsTab();
			}
			OnExchange(false, _ressourcesNeeded, _currency);
			GetComponent<Animator>().SetTrigger("Hide");
		}
	}

	/// <summary>
	/// After a successful refresh, subtracts the amount from the matching balance and commits only
	/// the field named by the tag. Example: gold 120 with a need of 100 leaves battlePoint at 20
	/// with tag BattlePoint. A failed refresh reports failure and hides the popup.
	/// </summary>
	private void OnPlayerProfilUpdated(object obj, System.Exception error, object userState)
	{
		if (error == null)
		{
			UpdateTag tag = UpdateTag.None;

			switch (_currency)
			{
				case Currencies.Currency.Gold:
					tag = UpdateTag.BattlePoint;
					GameManager.instance.playerProfil.user.battlePoint -= _ressourcesNeeded;
					break;
				case Currencies.Currency.Gems:

					tag = UpdateTag.Gems;
					GameManager.instance.playerProfil.user.gems -= _ressourcesNeeded;

					break;
				case Currencies.Currency.Energy:
					tag = UpdateTag.Energy;
					GameManager.instance.playerProfil.user.energy -= _ressourcesNeeded;
					break;
				case Currencies.Currency.JinraiParchment:
					tag = UpdateTag.JinraiParchment;
					GameManager.instance.playerProfil.user.jinraiParchment -= _ressourcesNeeded;
					break;
				case Currencies.Currency.SpiritRune:
					tag = UpdateTag.SpiritRune;
					GameManager.instance.playerProfil.user.spiritRune -= _ressourcesNeeded;
					break;
				case Currencies.Currency.ForgeScrap:
					tag = UpdateTag.ForgeScrap;
					GameManager.instance.playerProfil.user.forgeScrap -= _ressourcesNeeded;
					break;
			}

			// Commit receives an array holding the tag array; for a currency with no case, the tag
			// stays None.
			GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { tag } }, OnPlayerProfilCommited);
		}
		else
		{
			OnExchange(false, _ressourcesNeeded, _currency);
			Debug.LogError("PopUpUseRessources:OnPlayerProfilUpdated: Can't update player profil.\n" + error.Message);
			GetComponent<Animator>().SetTrigger("Hide");
		}
	}

	/// <summary>
	/// On success, the exchange is marked done before anyone is notified. On failure, the local
	/// deduction is undone so the in-memory balance returns to its value before the commit.
	/// </summary>
	private void OnPlayerProfilCommited(object obj, System.Exception error, object userState)
	{
		if (error == null)
		{
			_successExchange = true;
			if (OnExchange != null) OnExchange(true, _ressourcesNeeded, _currency);
			GetComponent<Animator>().SetTrigger("Hide");

			if (_feedbackPopup)
				PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("PopUpConfirm", "Shop"));
		}
		else
		{
		
			switch (_currency)
			{
				// Mirrors the subtraction in OnPlayerProfilUpdated, case by case.
				case Currencies.Currency.Gold:					
					GameManager.instance.playerProfil.user.battlePoint += _ressourcesNeeded;
					break;
				case Currencies.Currency.Gems:

                    GameManager.instance.playerProfil.user.gems += _ressourcesNeeded;

					break;
				case Currencies.Currency.Energy:
					GameManager.instance.playerProfil.user.energy += _ressourcesNeeded;
					break;
				case Currencies.Currency.JinraiParchment:
					GameManager.instance.playerProfil.user.jinraiParchment += _ressourcesNeeded;
					break;
				case Currencies.Currency.SpiritRune:
					GameManager.instance.playerProfil.user.spiritRune += _ressourcesNeeded;
					break;
				case Currencies.Currency.ForgeScrap:
					GameManager.instance.playerProfil.user.forgeScrap += _ressourcesNeeded;
					break;
			}

			OnExchange(false, _ressourcesNeeded, _currency);
			GetComponent<Animator>().SetTrigger("Hide");

			PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("PopUpFailed", "Shop"));
			Debug.LogError("PopUpUseRessources:OnPlayerProfilCommited: Can't commit spending ressources.\n" + error.Message);
		}
	}

	/// <summary>
	/// Runs when the popup closes; it reports failure unless the commit already succeeded.
	/// </summary>
	public void CanceledExchange()
	{
		if (!_successExchange)
			OnExchange(false, _ressourcesNeeded, _currency);
	}
}
