/*
 * Handles buying extra inventory room for one equipment type. BuyInventorySpace opens a resource
 * popup asking for 10 gems and listens for its exchange result. A successful exchange adds 5 slots
 * to the matching profile counter and commits just that field. When the commit returns without
 * error, the selector manager is asked to recompute space and refresh its list; otherwise a
 * network error popup is shown.
 */
using UnityEngine;
using System;

public class EquipmentSelectorEmptyEquipment : MonoBehaviour
{
    public EquipmentType equipmentType;

    public void BuyInventorySpace()
    {
        PopUpUseRessources popup = PopUpManager.Instance.Show(PopUpManager.PopUpType.UseRessources, TranslationManager.GetTranslationStatic("MoreSpace", "Armory"), TranslationManager.GetTranslationStatic("MoreSpaceTitlte", "Armory"), string.Empty) as PopUpUseRessources;
        popup.SetMissingRessources(10, Currencies.Currency.Gems, true);
        // Subscribed on the popup this call just opened, so that popup reports its exchange back
        // here.
        popup.OnExchange += popup_OnExhange;
    }

    private void popup_OnExhange(bool success, int gemsCount, Currencies.Currency currency)
    {
        if (success)
        {
            switch (equipmentType)
            {
                case EquipmentType.Weapon: GameManager.instance.playerProfil.user.inventoryWeapons += 5; GameManager.instance.playerProfil.Commit(new UpdateTag[] { UpdateTag.InventoryWeapons }, Callback, bypassCommitFlag: true); break;
                case EquipmentType.Shield: GameManager.instance.playerProfil.user.inventoryShields += 5; GameManager.instance.playerProfil.Commit(new UpdateTag[] { UpdateTag.InventoryShields }, Callback, bypassCommitFlag: true); break;
            }
        }
    }

    private void Callback(object o, Exception error, object userState)
    {
        if (error == null)
        {
            EquipmentSelectorManager.RequestRecalculateSpace(equipmentType);
            EquipmentSelectorManager.RequestRefreshEquipmentList();
        }
        else
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"), TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"));
        }
    }
}
