/*
 * Offers to unlock a spirit paid for with that spirit's runes, at a cost looked up from how many
 * spirits the player already owns. Display copies the spirit's name and images from the list item
 * and colours the cost red when runes fall short. UpdateConditionsText lists unmet unlock
 * conditions in red and leaves confirm enabled only when none remain. OnConfirmClick forces a
 * profile refresh, after which runes are compared with the current cost; they are either deducted
 * and committed, or the player is sent to the gambling machine menu. A successful commit unlocks
 * the spirit, refreshes the spirit list, advances the tutorial and destroys the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpSpiritPurchase : PopUpSell
{
    public SpiritSelectorItemList spiritItem      = null;

    public Image                spiritAvatar = null;
    public Image                runeAvatar = null;
    public Image                spiritBackground = null;
    public Text                 spiritName = null;
    public Text                 conditionText = null;
    public Button               confirmButton = null;
    public Text                 spiritCost = null;
	public Text					okMessage = null;

    public void Display(SpiritSelectorItemList _SpiritItem)
    {
        spiritItem = _SpiritItem;
        title.text = TranslationManager.GetTranslationStatic("Unlock", "Common") + " " + spiritItem.spiritSkin.name;
        spiritAvatar.sprite = spiritItem.spiritAvatar.sprite;
        runeAvatar.sprite = spiritItem.spiritAvatar.sprite;
        spiritBackground.sprite = spiritItem.GetBackgroundSpirit();
        spiritName.text = spiritItem.spiritName.text;

        UpdateConditionsText();

        transform.SetAsFirstSibling();

        GameManager gm = GameManager.instance;

        int spiritCount = gm.userSpirits.list.Count;

        // The cost is looked up from the count of owned spirits, the same index
        // UpdateConditionsText and the purchase callbacks use.
        int cost = gm.spiritUnlockSteps.GetCurrentSpiritCost(spiritCount);
        int runes = gm.playerProfil.GetRunes(spiritItem.spiritSkin.id);

        if(runes < cost)
        {
            spiritCost.color = Color.red;
        }
    }

    void UpdateConditionsText()
    {
        conditionText.text = string.Empty;
        // Starts enabled; any unachieved condition in the loop disables it.
        confirmButton.interactable = true;

        int spiritCount = GameManager.instance.userSpirits.list.Count;

        SpiritUnlockSteps.ConditionsDisplayInfo[] infos = GameManager.instance.spiritUnlockSteps.GetConditionsDisplay(spiritCount);
        for (int i = 0; i < infos.Length; i++)
        {
            // Achieved conditions are skipped, so the text lists only what is still missing.
            if (infos[i].isAchieved)
            {
                continue;
            }

            // Each unmet condition becomes one red line. Example: two unmet conditions give two
            // red lines and a disabled confirm button.
            conditionText.text += "<color=#990000>";
            confirmButton.interactable = false;

            conditionText.text += infos[i].conditionString;

            conditionText.text += "</color>\n";
        }

		// Message display
		if (string.IsNullOrEmpty (conditionText.text))
		{
			// With no unmet conditions, the inherited message is hidden and okMessage shown;
			// otherwise the reverse.
			message.enabled = false;
			confirmButton.interactable = true;

			okMessage.enabled = true;
		} 
        else
		{
			message.enabled = true;
			okMessage.enabled = false; 
		}

        int cost = GameManager.instance.spiritUnlockSteps.GetCurrentSpiritCost(spiritCount);
        // The cost text is written whatever the conditions; Display colours it red when runes are
        // short.
        spiritCost.text = string.Empty + cost;
    }

    public void OnConfirmClick()
    {
        if (GameManager.instance == null)
        {
            Debug.LogError("PopUpSpiritPurchase::OnConfirmClick : " + "GameManager is null. Operation aborted.");
            return;
        }

        // Blocks repeated clicks while the refresh is pending.
        confirmButton.interactable = false;

        GameManager.instance.playerProfil.UpdateSO(args: null, callback: OnPlayerProfilUpdated, startTime: null, forceUpdate: true);
    }

    private void OnPlayerProfilUpdated(object playerProfil, Exception ex, object userState)
    {
        GameManager gm = GameManager.instance;
        if (gm == null)
        {
            Debug.LogError("PopUpSpiritPurchase::OnPlayerProfilUpdated : " + "GameManager is null. Operation aborted.");
            return;
        }

        if (ex == null)
        {
            // Count and cost are recomputed from the refreshed profile, so they can differ from
            // what Display showed.
            int spiritCount = gm.userSpirits.list.Count;
            int cost = gm.spiritUnlockSteps.GetCurrentSpiritCost(spiritCount);
            // Cost by rune
            int runes = gm.playerProfil.GetRunes(spiritItem.spiritSkin.id);
            // Example: cost 30 with 45 runes raises the exchange with 30 and passes -30 to
            // SetRunes; with 20 runes the popup hides and the gambling machine menu opens.
            if (runes >= cost)
            {
                Exchange(true, gm.spiritUnlockSteps.GetCurrentSpiritCost(spiritCount));
                // Passes the cost as a negative rune count for this spirit's id before Commit
                // uploads the Runes tag.
                GameManager.instance.playerProfil.SetRunes(new SpiritRune() { id = spiritItem.spiritSkin.id, count = -cost });
                GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.Runes }, true }, OnPlayerProfilSent);
            }
            else
            {
                Hide();
                MenusNavigator.ChangeStateStatic(MenuHolder.Menus.GamblingMachine);
            }
        }
        else
        {
            Debug.Log("PopUpSpiritPurchase::OnPlayerProfilUpdated : " + "Failed to update player profil from data base. Reason = " + ex.Message);
        }
        gm = null;
    }

    /// <summary>
    /// On success, unlocks the spirit the same way OnPlayerProfilSent does; otherwise opens the
    /// shop menu with ShopManager.RequestGemsTab.
    /// </summary>
    void OnPopUpGemsExchange(bool success, int _SellingCost, Currencies.Currency currencyType)
    {
        Debug.Log("************Exchange**********");
        if (success)
        {
            spiritItem.UnlockSpirit();
            spiritItem.spiritManager.RefreshSpiritList();
            TutorialManager.TutorialNextStep();
        }
        else
        {
            MenusNavigator.ChangeStateAsyncStatic(MenuHolder.Menus.Shop, ShopManager.RequestGemsTab, null);
        }
    }

    void OnPopUpGemsClose()
    {
        confirmButton.interactable = true;
    }

    void OnPlayerProfilSent(object playerProfil, Exception ex, object userState)
    {
        if (GameManager.instance == null)
        {
            Debug.LogError("PopUpSpiritPurchase::OnPlayerProfilSent : " + "GameManager is null. Operation aborted.");
            return;
        }

        if (ex == null)
        {
            // The unlock and list refresh happen before Destroy, so they still run on a live
            // popup.
            spiritItem.UnlockSpirit();
			spiritItem.spiritManager.RefreshSpiritList();
            TutorialManager.TutorialNextStep();

            Destroy(gameObject);
        }
        else
        {
            // On failure the spirit is not unlocked, so the owned count still matches the one used
            // to price the purchase.
            int spiritCount = GameManager.instance.userSpirits.list.Count;
            Exchange(true, -GameManager.instance.spiritUnlockSteps.GetCurrentSpiritCost(spiritCount));
            Debug.Log("PopUpSpiritPurchase::OnPlayerProfilSent : " + "Failed to sent player profil to data base. Reason = " + ex.Message);
        }
    }
}
