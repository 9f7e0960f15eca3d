/*
 * Shows an unlock offer for one jinrai item and runs the purchase as a refresh, check and commit
 * sequence on the player profile. Display fills the title, icon, rarity-coloured border and
 * parchment cost from the item. OnConfirmClick disables the button and asks the profile to
 * refresh, and OnPlayerProfilUpdated compares the refreshed JinraiParchment count with the cost.
 * When there is enough, it raises the inherited exchange event and commits the profile, and
 * OnPlayerProfilSent then unlocks the item and destroys the popup. When there is not enough, it
 * opens the gambling popup with the shortfall and hides itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpJinraiPurchase : PopUpSell
{
    public EquipmentRarityColors jinraiColors;

    public JinraiSelectorJinraiListItem jinraiItem = null;

    public Image jinraiImage = null;
    public Image jinraiBorder = null;

    public Button confirmButton = null;
    public Text jinraiCost = null;

    public Button closeButton = null;

    public void Display(JinraiSelectorJinraiListItem _JinraiItem)
    {
        jinraiItem = _JinraiItem;
        title.text = TranslationManager.GetTranslationStatic("Unlock", "Common") + " " + jinraiItem.jinraiInfo.allInfos.name;
        jinraiImage.sprite = jinraiItem.jinraiInfo.allInfos.icon;
        // The category's integer value indexes jinraiColors.list, so the list needs an entry for
        // every category value.
        jinraiBorder.color = jinraiColors.list[(int)_JinraiItem.jinraiInfo.type.category];

        UpdateConditionsText();

        // Moves the popup to the start of its parent's child list, which in a Unity UI canvas
        // draws it before its siblings.
        transform.SetAsFirstSibling();

        // The close button stays disabled while the tutorial answers the
        // IsJinraiPurchaseCloseDisable question with true.
        closeButton.interactable = !TutorialManager.TutorialQuestion("IsJinraiPurchaseCloseDisable");
    }

    void UpdateConditionsText()
    {
        int cost = jinraiItem.jinraiInfo.jinraiUnlockConditions.cost;
        jinraiCost.text = "x" + cost;
    }

    public void OnConfirmClick()
    {
        if (GameManager.instance == null)
        {
            Debug.LogError("PopUpJinraiPurchase::OnConfirmClick : " + "GameManager is null. Operation aborted.");
            return;
        }

        // Disabled before the asynchronous refresh so repeated clicks cannot start another refresh
        // while one is pending.
        confirmButton.interactable = false;

        GameManager.instance.playerProfil.UpdateSO(args: null, callback: OnPlayerProfilUpdated, startTime: null);
    }

    private void OnPlayerProfilUpdated(object playerProfil, Exception ex, object userState)
    {
        if (GameManager.instance == null)
        {
            Debug.LogError("PopUpJinraiPurchase::OnPlayerProfilUpdated : " + "GameManager is null. Operation aborted.");
            return;
        }

        if (ex == null)
        {
            int cost = jinraiItem.jinraiInfo.jinraiUnlockConditions.cost;
            // The cost is checked against freshly fetched data, not the count at Display time.
            // Example: cost 10 and 7 parchments go to the else branch, which reports 3 missing.
            int jinraiParchmentCount = GameManager.instance.playerProfil.JinraiParchment;
            if (jinraiParchmentCount >= cost)
            {
                // Raises OnExchange with the cost before the commit; with forceExchange false,
                // only a cost of 0 or more is announced.
                Exchange(true, cost, false);
                // Commits with an UpdateTag array naming JinraiParchment plus a true flag; the
                // result arrives in OnPlayerProfilSent.
                GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.JinraiParchment }, true }, OnPlayerProfilSent);
            }
            else
            {
                PopUpGoToGambling popUp = PopUpManager.Instance.Show(PopUpManager.PopUpType.GoToGambling) as PopUpGoToGambling;
                popUp.SetMissingRessources(cost - jinraiParchmentCount, Currencies.Currency.JinraiParchment);
                Hide();
            }
        }
        else
        {
            Debug.Log("PopUpJinraiPurchase::OnPlayerProfilUpdated : " + "Failed to update player profil from data base. Reason = " + ex.Message);
        }
    }

    void OnPlayerProfilSent(object playerProfil, Exception ex, object userState)
    {
        if (GameManager.instance == null)
        {
            Debug.LogError("PopUpJinraiPurchase::OnPlayerProfilSent : " + "GameManager is null. Operation aborted.");
            return;
        }

        if (ex == null)
        {
            jinraiItem.UnlockJinrai();

            Destroy(gameObject);

            TutorialManager.TutorialNextStep("OnJinraiPurchased");
        }
        else
        {
            Exchange(true, -jinraiItem.jinraiInfo.jinraiUnlockConditions.cost, false);
            Debug.Log("PopUpJinraiPurchase::OnPlayerProfilSent : " + "Failed to sent player profil to data base. Reason = " + ex.Message);
        }
    }
}
