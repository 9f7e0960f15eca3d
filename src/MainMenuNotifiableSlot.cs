/*
 * Badge for one forge slot, chosen by slotNb; it mirrors IsSlotReady for that slot on enable and
 * on each ForgeReady broadcast.
 */
using UnityEngine;

public class MainMenuNotifiableSlot : MainMenuSimpleNotifiable, IMainMenuNotifiable
{
    public int slotNb = 1;

    void    OnEnable()
    {
        Notify(MainMenuNotificationManager.NotificationType.ForgeReady);
    }

    public void Notify(MainMenuNotificationManager.NotificationType notificationType, object userData = null)
    {
        if (notificationType == MainMenuNotificationManager.NotificationType.ForgeReady)
        {
            notifObject.enabled = GameManager.instance.smith.IsSlotReady(slotNb);
        }
    }
}
