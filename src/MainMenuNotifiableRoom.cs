/*
 * Room badge shown when a friend entry has friendAcceptedId 0 and no Facebook user, or when any
 * Facebook request has been received.
 */
using UnityEngine;

public class MainMenuNotifiableRoom : MainMenuSimpleNotifiable, IMainMenuNotifiable
{
    public void Notify(MainMenuNotificationManager.NotificationType notificationType, object userData = null)
    {
        if (notificationType == MainMenuNotificationManager.NotificationType.FriendRequest)
        {
            FriendsS friendSoRequest = GameManager.instance.friends.list.Find ( f => (f.friendAcceptedId == 0 && f.fbUser == null));
            notifObject.enabled = (friendSoRequest != null || FaceBookManager.instance.receivedRequest.Count > 0);
        }
    }
}
