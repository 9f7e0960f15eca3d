/*
 * Armory badge: it is shown when any of forge slots 1 to 3 is ready and hidden otherwise, checked
 * on enable and on each ForgeReady broadcast.
 */
using UnityEngine;

public class MainMenuNotifiableArmory : MainMenuSimpleNotifiable, IMainMenuNotifiable
{

    void    OnEnable()
    {
        Notify(MainMenuNotificationManager.NotificationType.ForgeReady);
    }

    public void Notify(MainMenuNotificationManager.NotificationType notificationType, object userData = null)
    {
        if (notificationType == MainMenuNotificationManager.NotificationType.ForgeReady)
        {
            bool     readyToInteract = false;

            // Slots are numbered 1 to 3, so the loop runs from 1 up to 3 and stops at the first
            // ready slot.
            for (int it = 1; it < 4; it++)
            {
                if (GameManager.instance.smith.IsSlotReady(it) == true)
                {
                    readyToInteract = true;
                    break;
                }
            }
            // The image is written only when its state actually changes.
            if (notifObject.enabled != readyToInteract)
                notifObject.enabled = readyToInteract;
        }
    }
}
