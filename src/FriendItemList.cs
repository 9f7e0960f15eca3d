/*
 * Shows one row of the friends list. Init fills in the name, level, avatar and online sprite, then
 * shows the request, accepted or add-friend buttons depending on the tab. Duel and chat first
 * refresh the friend through GameManager.instance.friends.RefreshOne, and their callbacks re-run
 * Init with the refreshed data before sending the peer a pipe-separated type|userId message
 * through HubClient. A Countdown-driven coroutine shows the duel cooldown; it restarts from
 * manager.duelTimer in Init and in OnEnable. The chat button stays disabled while a Chat window
 * opened from this row is open, until that window's OnClose fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class FriendItemList : MonoBehaviour, IGoogleEvent {

	public FriendsS friend;
	public Text userName;
	public Text level;
	public Text requestMsg;
	public Image avatar;
	public Image state;
	public Image timer;       
	protected FriendManager manager;
	/// <summary>
	/// Buttons are addressed by position: index 1 is the energy gift, 2 is chat, and 3 and the last
	/// entry follow the connection state.
	/// </summary>
	public GameObject[] RequestButtons;
	public GameObject[] AcceptedButtons;
	public GameObject addFriend;
	public GameObject timerGo;
	private Chat _chat;

	public bool recieveChatRequest = false;

	/// <summary>
	/// Stores the running cooldown coroutine so LaunchTimer can stop it before starting another.
	/// </summary>
	private Coroutine duelTimerCoroutine;

	public GameObject notification;

	public event System.Action<GoogleEvents.GoogleEventType, int> checkGoogleEvent;

	public virtual void Init(FriendsS friend, FriendManager manager, FriendManager.FriendTab tab, FacebookUser user = null)
	{
		this.friend = friend;
		this.manager = manager;

		userName.text = this.friend.name;
		level.text = TranslationManager.GetTranslationStatic("Level", "Common") + " " + friend.playerLevel.ToString();

		Sprite avatarSprite = GameManager.instance.avatars.GetFromId(friend.avatarId);
		// The prefab's default sprite stays in place when no avatar matches avatarId.
		avatar.sprite = avatarSprite != null ? avatarSprite : avatar.sprite;
		avatarSprite = null;

		// manager.states[0] is the online sprite and states[1] the offline one.
		if(friend.isConnected)
			state.sprite = manager.states[0];
		else
			state.sprite = manager.states[1];

		switch(tab)
		{
		case FriendManager.FriendTab.Facebook:
			break;
		case FriendManager.FriendTab.GameFriend:
			// A nonzero friendAcceptedId marks an accepted friendship; zero means the request is
			// still pending.
			if (friend.friendAcceptedId != 0)
			{
				for (int i = 0; i < AcceptedButtons.Length; i++)
				{
					AcceptedButtons[i].SetActive(true);
				}
				for (int i = 0; i < RequestButtons.Length; i++)
				{
					RequestButtons[i].SetActive(false);
				}

				// The gift button is re-evaluated only when a gift has already been sent;
				// otherwise it keeps its current state.
				if (friend.lastSentGift != null)
				{
                    AcceptedButtons[1].GetComponent<InteractableButtonManager>().SetInteractable(CanSend());
				}

				AcceptedButtons[AcceptedButtons.Length - 1].GetComponent<InteractableButtonManager>().SetInteractable(friend.isConnected);
			}
			else
			{
				for (int i = 0; i < AcceptedButtons.Length; i++)
				{
					AcceptedButtons[i].SetActive(false);
				}
				for (int i = 0; i < RequestButtons.Length; i++)
				{
					RequestButtons[i].SetActive(true);
				}
			}
			break;
		case FriendManager.FriendTab.Searched:
			addFriend.SetActive(true);
			for (int i = 0; i < AcceptedButtons.Length; i++)
			{
				AcceptedButtons[i].SetActive(false);
			}
			for (int i = 0; i < RequestButtons.Length; i++)
			{
				RequestButtons[i].SetActive(false);
			}
			break;
		}

		// A positive duelTimer means a duel cooldown is still running, so the timer display
		// resumes from it.
		if(manager != null && manager.duelTimer > 0)
		{
			LaunchTimer(manager.duelTimer);
		}

        // The notification badge marks a pending game request, meaning one that is not accepted
        // and has no Facebook user.
        notification.SetActive(friend != null && friend.friendAcceptedId == 0 && friend.fbUser == null);
	}

	/// <summary>
	/// Disabling a GameObject stops its coroutines, so the cooldown display is restarted when the
	/// row is re-enabled.
	/// </summary>
	void OnEnable()
	{
		if(manager != null && manager.duelTimer > 0)
		{
			LaunchTimer(manager.duelTimer);
		}
	}

    public bool CanSend()
    {
        TimeSpan? elapsed;
        if(friend.lastSentGift != null)
        {
            elapsed = friend.now - friend.lastSentGift;
        }
        else
        {
            elapsed = null;
        }
        // A gift is allowed only after more than 1440 minutes since the last one, measured against
        // friend.now. At exactly 24 hours the result is still false.
        return elapsed.Value.TotalMinutes > 1440;
    }

	public void SetState(bool connected)
	{
		friend.isConnected = connected;

		if (friend.isConnected)
			state.sprite = manager.states[0];
		else
			state.sprite = manager.states[1];
		
		AcceptedButtons[3].GetComponent<InteractableButtonManager>().SetInteractable(connected);
	}
	public virtual void Duel()
	{
        // The friend is passed as userState, and DuelCallback adopts whatever FriendsS comes back
        // in it.
        GameManager.instance.friends.RefreshOne(friend, DuelCallback, friend, true);
        NotificationManager.instance.Show(HubClient.MessageType.DUELREQUEST, friend);
    }

    protected virtual void DuelCallback(object obj, System.Exception error, object userState)
    {
        if (error == null)
        {
            if (userState != null && userState is FriendsS)
                friend = (FriendsS)userState;
            // Re-running Init redraws the row from the refreshed data before the DUEL|userId
            // message is sent.
            Init(friend, manager, FriendManager.FriendTab.GameFriend);
            HubClient.instance.SendToClient(friend.signalId, HubClient.MessageType.DUEL + "|" + GameManager.instance.playerProfil.user.userId);
            // The duel buttons stay disabled until DisplayElapsedTime finishes a countdown and
            // re-enables them.
            manager.SetInteractableDuelBtn(false);
            manager.OnItemDuelClick();
        }
        else
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("NetCo", "PopUpMisc"), TranslationManager.GetTranslationStatic("NetworkError", "PopUpMisc"));
    }

    public void LaunchTimer(float delaySecond)
    {
        // Stopping the previous coroutine keeps two coroutines from writing the same fill bar.
        if(duelTimerCoroutine != null)
            StopCoroutine(duelTimerCoroutine);
        duelTimerCoroutine = StartCoroutine(DisplayElapsedTime(new Countdown(delaySecond)));
	}

	
	private IEnumerator DisplayElapsedTime(Countdown countdown)
	{
		timerGo.SetActive(true);
		while (!countdown.timesup)
		{
			// The fill grows from 0 toward 1 and is scaled by manager.delayDuel, not by the
			// countdown's own length: with delayDuel 60 and 45 s remaining, the fill is 0.25.
			timer.fillAmount = ((manager.delayDuel - countdown.GetRemainingTime()) / manager.delayDuel);
			// timesup is checked only every half second, so hiding the timer can lag expiry by up
			// to 0.5 s.
			yield return new WaitForSeconds(0.5f);
		}
		timerGo.SetActive(false);
		manager.SetInteractableDuelBtn(true);
        duelTimerCoroutine = null;
	}

	public void Chat()
	{
        GameManager.instance.friends.RefreshOne(friend, ChatCallback, friend, true);
    }

    protected virtual void ChatCallback(object obj, System.Exception error, object userState)
    {
        if (error == null)
        {
            if (userState != null && userState is FriendsS)
                friend = (FriendsS)userState;
            Init(friend, manager, FriendManager.FriendTab.GameFriend);
            // When the peer opened the chat first, recieveChatRequest is set and no CHATREQUEST is
            // sent back.
            if (!recieveChatRequest)
            {
                HubClient.instance.SendToClient(friend.signalId, HubClient.MessageType.CHATREQUEST + "|" + GameManager.instance.playerProfil.user.userId);
            }
            SetInteractableChatButton(false);
            // InitChat returns the window already open for this friend object if there is one, and
            // this row then listens for that window's close.
            _chat = manager.chatManager.InitChat(friend);
            _chat.OnClose += _chat_OnClose;
        }
        else
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("NetCo", "PopUpMisc"), TranslationManager.GetTranslationStatic("NetworkError", "PopUpMisc"));
    }

    void _chat_OnClose (object sender, EventArgs e)
	{
		recieveChatRequest = false;
		SetInteractableChatButton(true);
		// Closing re-enables the chat button, clears the incoming-request flag so the next chat
		// sends a fresh request, and tells the peer with CHATQUIT|userId.
		HubClient.instance.SendToClient(friend.signalId, HubClient.MessageType.CHATQUIT + "|" + GameManager.instance.playerProfil.user.userId);
	}

	public void SetInteractableChatButton(bool active)
	{
		AcceptedButtons[2].GetComponent<Button>().interactable = active;
	}

	public void SendEnergy()
	{
		// Sends an in-game mail to the friend with a single Energy attachment whose attachmentId
		// is -1.
		GameManager.instance.inGameMessages.Send(new EmailsS()
		{
			destinationId = friend.id,
			senderId = GameManager.instance.playerProfil.user.userId,
			type = 2,
			subject = "##Inbox:FriendGift##",
			message = "##Inbox:FriendGift##",
			attachment = new EmailsS.Attachment()
			{
				count = 1,
				attachmentId = -1,
				type = EmailsS.AttachmentType.Energy
			}
		}, SendEnergyCallback, null, true);

		// The gift button is disabled at once, before the send completes.
		AcceptedButtons[1].GetComponent<Button>().interactable = false;
	}

	public void SendEnergyCallback(object obj, Exception error, object userState)
	{
		if(error == null)
		{
			HubClient.instance.SendToClient(friend.signalId, HubClient.MessageType.EMAIL + "|" + GameManager.instance.playerProfil.user.userId);
			// After a successful send, the peer gets an EMAIL|userId message, the sender gains one
			// medal, and EnergySended is raised with count 1.
			RessourcesMgr.instance.medals.Provision(1);
			if(checkGoogleEvent != null)
			{
                checkGoogleEvent(GoogleEvents.GoogleEventType.EnergySended, 1);
			}
		}
	}

	public void Accept()
	{
		// Accepting checks the friend limit with the receiving threshold.
		if(!CheckFriendLimit(true)) return;
        GameManager.instance.friends.RefreshOne(friend, RefreshAcceptCallback, null, true);
    }

    private void RefreshAcceptCallback(object obj, System.Exception error, object userState)
    {
        if (error == null)
        {
            // The accept request goes out only after a successful refresh, and the badge is hidden
            // as soon as it is issued.
            GameManager.instance.friends.AcceptRequest(friend.id, AcceptCallback);
            notification.SetActive(false);
        }
        else
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("AcceptFriendsMessage", "Errors") + error.Message, TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"));
        }
    }

    private void AcceptCallback(object obj, System.Exception error, object userState)
    {
        if(error == null)
        {
            // Switches to the accepted button set directly, without re-running Init.
            for (int i = 0; i < AcceptedButtons.Length; i++)
            {
                AcceptedButtons[i].SetActive(true);
            }
            for (int i = 0; i < RequestButtons.Length; i++)
            {
                RequestButtons[i].SetActive(false);
            }
            HubClient.instance.SendToClient(friend.signalId, HubClient.MessageType.ACCEPT + "|" + GameManager.instance.playerProfil.user.userId);
        }
        else
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("ErrorAddFriend", "Room"), TranslationManager.GetTranslationStatic("NetworkError", "PopUpMisc"));
    }

    public void Reject()
	{
		// Rejecting a request goes through the same delete confirmation.
		Delete();
	}

    public void Delete()
    {
        PopUpYesNo yesNo = PopUpManager.Instance.Show(PopUpManager.PopUpType.YesNo, TranslationManager.GetTranslationStatic("DeleteFriendMessage", "Room") + " " + friend.name + " ?", TranslationManager.GetTranslationStatic("DeleteFriend", "Room")) as PopUpYesNo;
        yesNo.OnClickedHandler += OnDeleteConfirm;
        yesNo.SwitchButtons(false);
    }

    void OnDeleteConfirm(bool isYes, object userState = null)
    {
        if (isYes)
        {
            // Deletion runs only when the player confirms.
            manager.Delete(this);
        }
    }

    public void AddFriend()
    {
        if (!CheckFriendLimit(false)) return;
        // No callback is passed, so the button disable and the 3 s confirmation message happen
        // whatever the request's outcome.
        GameManager.instance.friends.RequestFriend(friend.id, null);
        addFriend.GetComponent<InteractableButtonManager>().SetInteractable(false);
        StartCoroutine(HideRequestMsg());
    }

    private IEnumerator HideRequestMsg()
    {
        requestMsg.enabled = true;
        yield return new WaitForSeconds(3);
        requestMsg.enabled = false;
    }

    private bool CheckFriendLimit(bool isReceipt)
    {
        // Accepting is blocked at 51 entries and sending at 50, so with exactly 50 friends an
        // incoming request can still be accepted but a new one can't be sent.
        if (GameManager.instance.friends.list.Count >= (isReceipt? 51 : 50))
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.FriendLimit, string.Empty, string.Empty);
            return false;
        }
        return true;
    }

    public bool CheckEventCompleted(GoogleEvents.GoogleEventType eventType)
    {
        // Every event type is reported as completed for this row.
        return true;
    }
}
