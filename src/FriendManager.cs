/*
 * Runs the friends menu. On entry it listens for friend state changes, requests the friend list
 * and builds one item per non-Facebook friend under a tab's scroll zone. Game and searched items
 * are held in friends and Facebook items in fbFriends, and both are destroyed on exit. FriendTab
 * values index scrollableZones, tabButtons and gridSizeAdaptor alike. duelTimer is set by a duel
 * click and counted down each update, and while it runs it keeps duel buttons disabled on newly
 * built items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FriendManager : MenuHolder {

	[Space(10)]
	public static FriendManager instance;
	/// <summary>
	/// None (3) is ignored by OnChangeTab; the other values double as array indexes.
	/// </summary>
	public enum FriendTab { Facebook = 0, GameFriend = 1, Searched = 2, None = 3 }
	public GameObject friendBoxPrefab;
	public GameObject fbFriendBoxPrefab;
	public GridSizeAdaptor[] gridSizeAdaptor;
	public Sprite[] states;
	public Image[] tabButtons;
	public Text searchedFriendId;
	public Button searchBtn;
	public Transform[] scrollableZones;
	public List<FriendItemList> friends = new List<FriendItemList>();
	public List<FacebookFriend> fbFriends = new List<FacebookFriend>();
	public Color tabNormalColor = Color.white;
	public Color tabPressedColor = Color.white;
	public FriendTab _currentTab = FriendTab.None;
	private bool nameDesc;
	private bool stateDesc;
	public Image nameSortImage;
	public Image stateSortImage;
	public Text gameIDValueTxt;
	public Text totalFriends;

	/// <summary>
	/// Seconds of duel cooldown left; zero or below means there is none.
	/// </summary>
	public float duelTimer = -1f;
	public readonly float delayDuel = 120f;

	public ChatManager chatManager;

	/// <summary>
	/// Filled by SendToAll and read back by its callback.
	/// </summary>
	private List<FriendItemList> giftedFriends = new List<FriendItemList>();

	protected override void OnEnter() {
		instance = this;

		RessourcesMgr.SelectResource (RessourcesDisplay.RessourceType.BattlePoint);

		if (!String.IsNullOrEmpty(GameManager.instance.playerProfil.user.fbId)) {
			FaceBookManager.instance.ParseUserFriends();
			FaceBookManager.instance.ParseRequests();
		}

		// Cleared again in OnExit.
		GameManager.instance.friends.OnChangeState = ChangeStateChanged;

		// The list arrives later, and UpdateSOCallback rebuilds the GameFriend zone from the
		// shared list.
		GameManager.instance.friends.UpdateSO(null, UpdateSOCallback);
		OnChangeTab(FriendTab.GameFriend);
		// _currentTab is GameFriend (1) here, so only zone 1 stays active.
		for(int i = 0; i < scrollableZones.Length; i++) {
			scrollableZones[i].gameObject.SetActive(((int)_currentTab == i)?true:false);
		}
		scrollableZones[(int)_currentTab].GetComponent<LayoutElementDisplayer>().Display();
		nameSortImage.gameObject.SetActive(false);
		stateSortImage.gameObject.SetActive(false);

		gameIDValueTxt.text = GameManager.instance.playerProfil.user.gameId;
	}

	protected override void OnUpdate() {
		if (duelTimer > 0f) {
			duelTimer -= Time.deltaTime;
		}
	}

	protected override void OnExit() {
		GameManager.instance.friends.OnChangeState = null;
		ClearFriends();
		ClearFbFriends();
	}

	public void UpdateSOCallback(System.Object obj, Exception error, System.Object userState) {
		//build
		ClearFriends();
		Build(GameManager.instance.friends.list, FriendManager.FriendTab.GameFriend);
	}

	public void ClearFriends() {
		for (int i = 0; i < friends.Count; i++) {			
			// Items already destroyed elsewhere compare equal to null and are skipped.
			if (friends[i] != null) {
				Destroy(friends[i].gameObject);
			}
		}
		friends.Clear();
	}

	public void ClearFbFriends() {
		for (int i = 0; i< fbFriends.Count; i++) {
			Destroy(fbFriends[i].gameObject);
		}
		fbFriends.Clear();
	}

	public void Build(List<FriendsS> resultFriends, FriendTab tab) {
		// Puts pending requests first: a friend with friendAcceptedId 0 and no Facebook user
		// scores 1 and all others score 0, and the stable sort keeps the order within each group.
		resultFriends = resultFriends.OrderByDescending(friend => (friend.friendAcceptedId == 0 && friend.fbUser == null)?1:0).ToList();
		foreach (FriendsS friend in resultFriends) {
			// Facebook-linked entries are left to the Facebook overload.
			if(friend.fbUser == null) {
				GameObject go = Instantiate(friendBoxPrefab) as GameObject;
				go.transform.SetParent(scrollableZones[(int)tab], false);
				FriendItemList friendItemList = go.GetComponent<FriendItemList>();
				friendItemList.Init(friend, this, tab, null);
				friends.Add(friendItemList);
			}
		}
		if(tab!= FriendTab.Facebook) {
			UpdateGameFriendCount();
		}
		gridSizeAdaptor[(int)tab].Resize();
		// A running cooldown disables the duel buttons again, so new items match the others.
		if(duelTimer > 0f) {
			SetInteractableDuelBtn(false);
		}
	}

	private void UpdateGameFriendCount() {
		// For example, 12 game friends shows "12 / 50".
		totalFriends.text = GameManager.instance.friends.GetGameFriendCount() + " / " + 50;
	}
	
	/// <summary>
	/// Pairs facebookUser[i] with resultFriends[i], so resultFriends needs at least
	/// facebookUser.Count entries.
	/// </summary>
	public void Build(FriendsS[] resultFriends, List<FacebookUser> facebookUser, FriendTab tab) {
		ClearFbFriends();
		for (int i = 0; i < facebookUser.Count; i++) {
			GameObject go = Instantiate(fbFriendBoxPrefab) as GameObject;
			go.transform.SetParent(scrollableZones[(int)tab], false);
			FacebookFriend facebookFriend = go.GetComponent<FacebookFriend>();
			facebookFriend.Init(resultFriends[i], this, tab, facebookUser[i]);
			fbFriends.Add(facebookFriend);
		}
		gridSizeAdaptor[(int)tab].Resize();
		if(duelTimer > 0f) {
			SetInteractableDuelBtn(false);
		}
	}

	/// <summary>
	/// Adds one search result without clearing existing items.
	/// </summary>
	public void Build(FriendsS resultFriends, FriendTab tab) {
		GameObject go = Instantiate(friendBoxPrefab) as GameObject;
		go.transform.SetParent(scrollableZones[(int)tab], false);
		FriendItemList friendItemList = go.GetComponent<FriendItemList>();

		friendItemList.Init(resultFriends, this, tab, null);
		friends.Add(friendItemList);
		gridSizeAdaptor[(int)tab].Resize();
		if(duelTimer > 0f) {
			SetInteractableDuelBtn(false);
		}
	}	

	/// <summary>
	/// The item is removed at once, but the counter only refreshes when the server confirms in
	/// DeleteCallback.
	/// </summary>
	public void Delete(FriendItemList friendItemList) {
		GameManager.instance.friends.RemoveFriend(friendItemList.friend, DeleteCallback);
		friends.Remove(friendItemList);
		Destroy(friendItemList.gameObject);
		gridSizeAdaptor[(int)FriendTab.GameFriend].Resize();		
	}

	public void ChangeStateChanged(int id, bool connected) {
		// Ids without a built item are ignored.
		FriendItemList fil = friends.Find(f => f.friend.id == id);
		if(fil != null) {
			fil.SetState(connected);
		}
	}	

	private void DeleteCallback(System.Object obj, Exception error, System.Object userState) {
		if(error == null) {
			UpdateGameFriendCount();			
		}
	}

	#region TracksManager
	void OnChangeTab(FriendTab _Tab) {
		if (_Tab != FriendTab.None) {
			_currentTab = _Tab;
			UpdateTabButton();
		}
	}

	/// <summary>
	/// Unknown names leave the tab as it is; only the button colours change, not zone visibility.
	/// </summary>
	public void OnTabClick(string _TabName) {
		switch(_TabName) {
		case ("Facebook"):
			OnChangeTab(FriendTab.Facebook);
			break;
		case ("GameFriend"):
			OnChangeTab(FriendTab.GameFriend);
			break;
		case("Searched"):
			OnChangeTab(FriendTab.Searched);
			break;
		}
	}

	void UpdateTabButton() {
		for(int i = 0; i < tabButtons.Length; i++) {
			if(i == (int)_currentTab) {
				tabButtons[i].color = tabPressedColor;
			} else {
				tabButtons[i].color = tabNormalColor;
			}
		}
	}
	#endregion

	public void SearchFriend() {
		// Searched items are taken out of the list before their objects are destroyed.
		friends.RemoveAll(f => f != null && f.transform.parent == scrollableZones[(int)FriendTab.Searched]);
		ClearChild(scrollableZones[(int)FriendTab.Searched]);
		// Empty input or the player's own game id skips the request.
		if(searchedFriendId.text.Length > 0 && searchedFriendId.text != GameManager.instance.playerProfil.user.gameId) {
			GameManager.instance.friends.Search(new ProfilS { gameId = searchedFriendId.text }, Searchcallback);
		}
	}

	public void Searchcallback(System.Object obj, Exception error, System.Object userState) {
		if(error == null) {
			if(obj != null && obj is FriendsS) {
				FriendsS resultFriends = (FriendsS)obj;
				Build(resultFriends, _currentTab);
			}
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount and GetChild stay valid during
	/// the loop.
	/// </summary>
	public void ClearChild(Transform transform) {
		int count = transform.childCount;
		for(int i = 0; i < count; i++) {
			Destroy(transform.GetChild(i).gameObject);
		}
	}

	public void SetInteractableDuelBtn(bool active) {
		for (int i = 0; i < friends.Count; i++) {
			// Disabling reaches every item, while enabling reaches only connected friends; button
			// 3 is the one this method treats as the duel button.
			if (!active || friends [i].friend.isConnected) {
				friends [i].AcceptedButtons [3].GetComponent<Button> ().interactable = active;
			}
		}
	}

	public void OnItemDuelClick() {
		// Starts the 120-second cooldown and passes it to each item for its own countdown.
		duelTimer = delayDuel;
		for (int i = 0; i < friends.Count; i++) {
			friends [i].LaunchTimer (duelTimer);
		}
	}

	#region Sort
	public void SortByName() {
		// Clicks alternate between ascending and descending, and the shared list and the items are
		// sorted the same way.
		if(nameDesc == false) {
			GameManager.instance.friends.list = GameManager.instance.friends.list.OrderBy(f => f.name).ToList();
			friends = friends.OrderBy(f => f.friend.name).ToList();
		} else {
			GameManager.instance.friends.list = GameManager.instance.friends.list.OrderByDescending(f => f.name).ToList();
			friends = friends.OrderByDescending(f => f.friend.name).ToList();
		}
		nameDesc = !nameDesc;
		stateSortImage.gameObject.SetActive(false);
		if(!nameSortImage.gameObject.activeInHierarchy) {
			nameSortImage.gameObject.SetActive(true);
		}
		// The arrow is flipped while nameDesc is true, which is after an ascending sort.
		nameSortImage.transform.localScale = (nameDesc) ? new Vector3(1f, -1f, 1f): Vector3.one;
		// Moving items to the front from last to first leaves them in list order: for [A,B,C], C
		// then B then A go first, giving A,B,C.
		for (int i = friends.Count - 1; i >= 0 ; i--) {
			friends[i].gameObject.transform.SetAsFirstSibling();
		}
	}

	public void SortByState() {
		if(stateDesc == false) {
			GameManager.instance.friends.list = GameManager.instance.friends.list.OrderBy(f => !f.isConnected).ToList();
			friends = friends.OrderBy(f => f.friend.isConnected).ToList();
		} else {
			GameManager.instance.friends.list = GameManager.instance.friends.list.OrderByDescending(f =>!f.isConnected).ToList();
			friends = friends.OrderByDescending(f => f.friend.isConnected).ToList();		
		}
		stateDesc = !stateDesc;
		nameSortImage.gameObject.SetActive(false);
		if(!stateSortImage.gameObject.activeInHierarchy) {
			stateSortImage.gameObject.SetActive(true);
		}
		stateSortImage.transform.localScale = (stateDesc) ? new Vector3(1f, -1f, 1f): Vector3.one;
		for (int i = friends.Count - 1; i >= 0 ; i--) {
			friends[i].gameObject.transform.SetAsFirstSibling();
		}		
	}
	#endregion

	public void SendToAll() {
		List<EmailsS> list = new List<EmailsS>();
		// Reset on each call, so the callback only sees this batch.
		giftedFriends = new List<FriendItemList>();

		for (int i=0; i<friends.Count; i++) {
			// Each eligible friend gets one mail with a single energy attachment.
			if (friends [i].CanSend ()) {
				list.Add (new EmailsS {
					destinationId = friends [i].friend.id,
					senderId = GameManager.instance.playerProfil.user.userId,
					type = 2,
					subject = "##Friends:FriendGiftTitle##",
					message = friends [i].friend.name + " ##Friends:FriendGiftMessage##",
					attachment = new EmailsS.Attachment {
						count = 1,
						attachmentId = -1,
						type = EmailsS.AttachmentType.Energy
					}
				});
				// The gift button (index 1) is disabled before the server replies.
				friends [i].AcceptedButtons [1].GetComponent<InteractableButtonManager> ().SetInteractable (false);
				giftedFriends.Add (friends [i]);
			}
		}

		// Sent as one request, even when no friend was eligible.
		GameManager.instance.inGameMessages.SendToAll (list.ToArray (), SendToAllCallback);
	}

	private void SendToAllCallback(System.Object obj, Exception error, System.Object userState) {
		if(error == null) {
			for (int i = 0; i < giftedFriends.Count; i++) {
				// Only after success does each gifted friend get an EMAIL hub message with the
				// sender's user id after a '|'.
				HubClient.instance.SendToClient(giftedFriends[i].friend.signalId, HubClient.MessageType.EMAIL.ToString()+"|"+GameManager.instance.playerProfil.user.userId);
			}
			// The gifted count feeds medals.Provision and the EnergySended event.
			RessourcesMgr.instance.medals.Provision(giftedFriends.Count);
			GoogleEvents.IncrementEvent(GoogleEvents.GoogleEventType.EnergySended, (uint)giftedFriends.Count);
		} else {
			Debug.Log(error.Message);
		}
	}
}
