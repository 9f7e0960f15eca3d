/*
 * Shows queued notification banners one at a time. Show only enqueues; a coroutine started by the
 * first instance dequeues at most one item per cycle and passes it to ShowEnqueue. ShowEnqueue
 * fills the texts for the message type, triggers the Show animation and schedules Hide. Each cycle
 * lasts the display time plus 2 seconds, and both times use the shorter in-fight values while the
 * active scene is "SystemFight".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class NotificationManager : MonoBehaviour {

    public static NotificationManager instance;

    public Image img;
    public Text message;
    public Text subNotif;
    public Animator anim;

    public struct NotifStruct
    {
        public HubClient.MessageType type;
        public FriendsS sender;
        public bool clickable;
    }

    NotifStruct currentNotif;

    public float displayTime = 10;
    public float displayTimeInFight = 3;
    Queue<NotifStruct> notifQueue = new Queue<NotifStruct>();

    void Awake()
    {
           // Only the first instance registers and runs the loop; a later instance stays alive but
           // takes nothing from the queue.
           if (NotificationManager.instance == null)
            {
                NotificationManager.instance = this;
                StartCoroutine(NotificationLoop());
            }
    }

    public void Show(HubClient.MessageType type,FriendsS sender)
    {
        notifQueue.Enqueue(new NotifStruct() { type = type, sender = sender, clickable = true });
    }

    public void ShowEnqueue(NotifStruct notifStruct)
    {
        // currentNotif is a copy, so clearing clickable below changes what OnClick sees but not
        // notifStruct.
        currentNotif = notifStruct;

        switch (notifStruct.type)
        {
            // ERROR through REQUEST leave both text fields as they were, and DUEL only sets the
            // sub-text.
            case HubClient.MessageType.ERROR:
                break;

            case HubClient.MessageType.CONNECTED:                   
                break;

            case HubClient.MessageType.DISCONNECTED:
                break;

            case HubClient.MessageType.ACCEPT:
                break;

            case HubClient.MessageType.REQUEST:
                break;

            case HubClient.MessageType.DUEL:
                subNotif.text = TranslationManager.GetTranslationStatic("From", "Common") + " : <color=#2E80E1FF>" +
                    notifStruct.sender.name + "</color>";
                break;

            case HubClient.MessageType.DUELOK:
                subNotif.text = string.Empty;
                currentNotif.clickable = false;

                if (notifStruct.sender.isConnected)
                {
                    message.text = TranslationManager.GetTranslationStatic("DuelAccepted", "PopUpMisc");
                }
                else
                {
                    message.text = TranslationManager.GetTranslationStatic("FriendNotCo", "PopUpMisc");
                }
                break;

            case HubClient.MessageType.DUELREQUEST:
                currentNotif.clickable = false;
                message.text = TranslationManager.GetTranslationStatic("InvitationSent", "PopUpMisc");
                subNotif.text = string.Empty;
                break;
        }


        anim.SetTrigger("Show");

        if (SceneManager.GetActiveScene().name != "SystemFight")
        {
            Invoke("Hide", displayTime);
        }
        else
        {
            Invoke("Hide", displayTimeInFight);
        }
    }

    IEnumerator NotificationLoop()
    {
        while (true)
        {
            if (notifQueue.Count > 0)
            {
               ShowEnqueue(notifQueue.Dequeue());
            }

			// Waiting 2 seconds past the hide delay means that with displayTime 10 a banner hides
			// at 10 s and the next one can show at 12 s. A notification queued just after a cycle
			// starts waits up to the full 12 s.
			float waitTime = 0;

			if (SceneManager.GetActiveScene().name != "SystemFight")
			{
				waitTime = displayTime + 2.0f;
			}
			else
			{
				waitTime = displayTimeInFight + 2.0f;
			}

            yield return new WaitForSeconds(waitTime);
        }
    }

    public void OnClick()
    {
        // Clicks do nothing in the fight scene or for non-clickable types; otherwise it closes the
        // open popup, hides the banner and opens the main menu with the mailbox shown.
        if (SceneManager.GetActiveScene().name != "SystemFight" && currentNotif.clickable)
        {
            PopUpManager.Instance.CloseCurrenPopUp();
            Hide();
            MenusNavigator.ChangeStateStatic(MenuHolder.Menus.MainMenu);
            MainMenuMgr.instance.mailbox.SetActive(true);
        }
    }

    void Hide()
    {
        anim.SetTrigger("Hide");
    }

    void OnDestroy()
    {
        if (NotificationManager.instance == this)
            NotificationManager.instance = null;
    }
}
