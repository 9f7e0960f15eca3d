/*
 * Defines the data types for Facebook friends and app requests, plus the friend-list row for a
 * Facebook friend. FBRequest and FacebookUser fetch a 120-by-120 profile picture only while the
 * menu is in the Room state, turn it into a sprite and report to FaceBookManager, whose counters
 * detect a finished batch. FacebookFriend fills a row from a game profile and its Facebook user.
 * It sends energy requests, gifts and invitation codes through SDK app requests, and refreshes the
 * friend's online data before sending a duel.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
[Serializable]
public class FacebookRawData
{
	public List<FacebookUser> data;
}

public class FBRequest
{
	public string fromName = string.Empty;
	public string fromID = string.Empty;
	/// <summary>
	/// Graph object id of the request, later used as the path to delete it.
	/// </summary>
	public string obID = string.Empty;
	public string message = string.Empty;
	
	public string toName = string.Empty;
	public string toID = string.Empty;
	
	public Sprite img;

	public void GetImg()
	{
		// Outside the Room menu no picture is fetched and DisplayRequests is not called; friends
		// raise a refresh event instead, so the request popup can appear only from the Room.
		if (MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.Room)
		{
			FB.API("/" + fromID + "/picture?height=120&width=120", HttpMethod.GET, FBAPICallback);
		}
		else
		{
			GameManager.instance.friends.RaiseEvent();
		}
	}

	private void FBAPICallback(IGraphResult result)
	{
		// On an error or a missing texture nothing is reported, so the manager's request counter
		// does not advance for this item.
		if (!string.IsNullOrEmpty(result.Error))
		{
		}
		else if (result.Texture != null)
		{
			Rect rec = new Rect(0.0f, 0.0f, result.Texture.width, result.Texture.height);

			// Pivot at the sprite's center, 100 pixels per unit.
			img = Sprite.Create(result.Texture, rec, new Vector2(0.5f, 0.5f), 100);

			FaceBookManager.instance.DisplayRequests();
		}
	}
}

[Serializable]
public class FacebookUser
{
	public string name = string.Empty;
    public string id = string.Empty;
    public bool installed;

	/// <summary>
	/// Excluded from serialization, so only name, id and installed are serialized.
	/// </summary>
	[NonSerialized]
	public Sprite img;

	public void GetImg()
	{

		if (MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.Room)
		{
			FB.API("/" + id + "/picture?height=120&width=120", HttpMethod.GET, FBAPICallback);
		}
		else
		{
			// Reported without a picture so the manager's count still reaches the list size
			// outside the Room.
			FaceBookManager.instance.DisplayFriends(this);
		}
	}

	private void FBAPICallback(IGraphResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
		}
		else if (result.Texture != null)
		{
			Rect rec = new Rect(0.0f, 0.0f, result.Texture.width, result.Texture.height);

			img = Sprite.Create(result.Texture, rec, new Vector2(0.5f, 0.5f), 100);

			FaceBookManager.instance.DisplayFriends(this);
		}
	}
}

public class FacebookFriend : FriendItemList
{
	public FacebookUser user;

	public override void Init(FriendsS friend, FriendManager manager, FriendManager.FriendTab tab, FacebookUser user = null)
	{
		this.user = user;
		this.friend = friend;
		this.manager = manager;

		userName.text = user.name +"   ( "+ friend.name+" ) ";
		level.text = TranslationManager.GetTranslationStatic("Level", "Common") + " " + friend.playerLevel;
		// Null when the picture was never fetched, which is the case outside the Room menu.
		avatar.sprite = user.img;

		if (friend.isConnected)
		{
			state.sprite = manager.states[0];
		}
		else
		{
			state.sprite = manager.states[1];
		}
        // The last button is interactable only while the friend is online.
        AcceptedButtons[AcceptedButtons.Length - 1].GetComponent<InteractableButtonManager>().SetInteractable(friend.isConnected);
	}

	public void Request()
	{
		// The ASK payload is the value FacebookRequestReader keeps when it reads incoming
		// requests.
		FB.AppRequest("I need some energy can you help me?", OGActionType.ASKFOR, "YOUR_ENERGY_OBJECT_ID", new[] { user.id }, "ASK", "Energy request", AppRequestCallback);
	}

	private void AppRequestCallback(IResult result)
	{
		if (result != null)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
			}
			else if (!result.Cancelled && !string.IsNullOrEmpty(result.RawResult))
			{

			}
		}
	}

	public void Send()
	{
		FB.AppRequest("Here some energy :)", OGActionType.SEND, "YOUR_ENERGY_OBJECT_ID", new[] { user.id }, "SEND", "Energy request", AppRequestCallback);
	}

    public void SendGameId()
    {
        List<object> list = new List<object>() { "app_non_users" };

        // Targets people who do not have the app yet and carries the player's game id as JSON
        // data.
        FB.AppRequest("Enter my code to win a gift", null, list, null, 0, "{\"GameId\":" + GameManager.instance.playerProfil.user.gameId + "}", "Invitation code", AppRequestCallback);

    }

    public override void Duel()
	{
		// Refreshes the friend's status before challenging; the current friend object goes along
		// as user state so the callback can update it.
		GameManager.instance.friends.RefreshOne(friend, DuelCallback,friend);
	}

	protected override void DuelCallback(object obj, Exception error, object userState)
	{
		if (error == null)
		{
			// Copies online status, avatar and hub id from the fresh profile onto the existing
			// friend, then rebuilds the row from it.
			Init(TransferAToB((FriendsS)obj, (FriendsS)userState), manager, FriendManager.FriendTab.Facebook, user);

			HubClient.instance.SendToClient(friend.signalId, HubClient.MessageType.DUEL + "|" + GameManager.instance.playerProfil.user.userId);

			AcceptedButtons[3].GetComponent<Button>().interactable = false;
			NotificationManager.instance.Show(HubClient.MessageType.DUELREQUEST, friend);
		}
		else
		{
			PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("NetCo", "PopUpMisc"), TranslationManager.GetTranslationStatic("NetworkError", "PopUpMisc"));
		}
	}

	private FriendsS TransferAToB(FriendsS a, FriendsS b)
	{
		b.isConnected = a.isConnected;
		b.avatarId = a.avatarId;
		b.signalId = a.signalId;
		return b;
	}
}
