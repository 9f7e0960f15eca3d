/*
 * Mail badge set from whether any in-game message exists; other notification types leave it
 * unchanged.
 */
using UnityEngine;

public class MainMenuNotifiableMail : MainMenuSimpleNotifiable, IMainMenuNotifiable
{
    public void Notify(MainMenuNotificationManager.NotificationType notificationType, object userData = null)
    {
        if (notificationType == MainMenuNotificationManager.NotificationType.Mail)
        {
            notifObject.enabled = (GameManager.instance.inGameMessages.list.Count > 0);
        }
    }
}
