/*
 * Shows or hides a main-menu notification marker for mail, enabling it only while the game's
 * in-game message list holds at least one message.
 */
using UnityEngine;

public class MainMenuNotifiableDropDownMenu : MainMenuSimpleNotifiable, IMainMenuNotifiable
{
    public void Notify(MainMenuNotificationManager.NotificationType notificationType, object userData = null)
    {
        bool    canNotify = false;

        if (notificationType == MainMenuNotificationManager.NotificationType.Mail)
        {
            canNotify |= (GameManager.instance.inGameMessages.list.Count > 0);
            // Notification types other than Mail leave the marker's current state unchanged.
            notifObject.enabled = canNotify;
        }
    }
}
