// Missing game type, written from its callers: a main-menu badge told by MainMenuNotificationManager that something changed.
public interface IMainMenuNotifiable
{
    void Notify(MainMenuNotificationManager.NotificationType notificationType, object userData = null);
}
