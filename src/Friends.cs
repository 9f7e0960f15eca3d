/*
 * Keeps the player's friend list in sync with the server and notifies listeners of changes.
 * Requests, accepts, removals, refreshes and full fetches each go through RestIO with a private
 * callback. Those callbacks edit list, push REQUEST or ACCEPT notices to other players through
 * HubClient, and raise friendsChanged and OnEventSo. Entries with a non-null fbUser are treated as
 * Facebook friends: they are not counted against MAXFRIENDS, and they are kept when a server fetch
 * omits them. UpdateFriends merges one server record into list, matching on id.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Friends : MultiItemSO
{
  public delegate void UpdateSoHandler();

  /// <summary>
  /// Cap on game friends that AcceptRequest checks against GetGameFriendCount.
  /// </summary>
  public const int MAXFRIENDS = 50;

  /// <summary>
  /// Declared with new, so it hides the base class's OnEventSo. Code holding this object typed as
  /// MultiItemSO subscribes to a different event than code holding it as Friends.
  /// </summary>
  public new event UpdateSoHandler OnEventSo;
  /// <summary>
  /// Invoked by SetState with the friend id and the new connection state.
  /// </summary>
  public Action<int, bool> OnChangeState;
  public event Action friendsChanged;

  public List<FriendsS> list = new List<FriendsS>();

  /// <summary>
  /// Also hidden with new. It raises this class's OnEventSo, and it is only chosen when the call
  /// site sees the object as Friends.
  /// </summary>
  public new void RaiseEvent()
  {
    if (OnEventSo != null)
    {
      OnEventSo();
    }
  }

  public void RequestFriend(int friendId, System.Action<object, Exception, object> callback = null)
  {
    // friendId is also passed as userState. RequestCallback notifies the target player only when
    // the server returns a FriendsS.
    RestIO.instance.Request<FriendsS>("Friends", "Add", new int[] { GameManager.instance.playerProfil.user.userId, friendId }, new System.Action<object, Exception, object>[] { RequestCallback, callback }, friendId, true, true, RestIO.RESTMethod.POST);
  }

  private void RequestCallback(object obj, Exception error, object userState)
  {
    if (error == null)
    {
      if (obj != null && obj is FriendsS)
      {
        // The hub message is the message type, then '|', then the sender's user id, sent to the
        // returned friend's signalId.
        HubClient.instance.SendToClient((obj as FriendsS).signalId, HubClient.MessageType.REQUEST + "|" + GameManager.instance.playerProfil.user.userId);
      }
    }
    else
    {
      // An ExistException gets the translated too-many-friends popup. Other errors are not handled
      // here.
      if (error is ExistException)
      {
        var ppInfo = PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("ManyFriendsMessageRequest", "Friends"), TranslationManager.GetTranslationStatic("ManyFriendsTitle", "Friends")) as PopUpInfo;
      }
    }
  }

  /// <summary>
  /// With MAXFRIENDS at 50, a count of 50 game entries still sends the accept, while 51 shows the
  /// popup instead. Facebook entries never count.
  /// </summary>
  public void AcceptRequest(int friendId, System.Action<object, Exception, object> callback)
  {
    if (GetGameFriendCount() <= MAXFRIENDS) // the list holds the request being accepted
    {
      bool displayAccept = true;
      // The loader is shown only while the Main Menu scene is active.
      if (SceneManager.GetActiveScene().name != "Main Menu")
      {
        displayAccept = false;
      }

      // friendId travels as userState so that AcceptCallback can find the accepted entry in list.
      RestIO.instance.Request<FriendsS[]>("Friends", "Accept", new int[] { GameManager.instance.playerProfil.user.userId, friendId }, new System.Action<object, Exception, object>[] { callback, AcceptCallback }, friendId, displayAccept, false, RestIO.RESTMethod.POST);
    }
    else
        {
      var ppInfo = PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("ManyFriendsMessageResponse", "Friends"), TranslationManager.GetTranslationStatic("ManyFriendsTitle", "Friends")) as PopUpInfo;
    }
  }

  public int GetGameFriendCount()
  {
    // Counts only entries whose fbUser is null, which are the game friends.
    return list.FindAll(f => f.fbUser == null).Count;
  }

  private void AcceptCallback(object obj, Exception error, object userState)
  {
    if (error == null)
    {
      // If the accepted friend is not already in list, no hub message or in-game message is sent
      // and friendsChanged is not raised.
      FriendsS friend = list.Find(f => f.id == (int)userState);

      if (friend != null)
      {
        HubClient.instance.SendToClient(friend.signalId, HubClient.MessageType.ACCEPT + "|" + GameManager.instance.playerProfil.user.userId);
        // A type 6 in-game message informs the new friend. Its subject and body are both the user
        // name followed by ",##Friends:FriendAcceptTitle##".
        GameManager.instance.inGameMessages.Send(new EmailsS()
        {
          destinationId = (int)userState,
          senderId = GameManager.instance.playerProfil.user.userId,
          type = 6,
          subject = GameManager.instance.playerProfil.user.userName + ",##Friends:FriendAcceptTitle##",
          message = GameManager.instance.playerProfil.user.userName + ",##Friends:FriendAcceptTitle##"
        }, null, null, true);

        if(friendsChanged != null)
        {
          friendsChanged();
        }
      }

    }
  }

  public void RemoveFriend(FriendsS friend, System.Action<object, Exception, object> callback)
  {
    // The FriendsS object itself is the userState, so RemoveCallback can pass it to List.Remove
    // after the server confirms.
    RestIO.instance.Request<FriendsS[]>("Friends", "Delete", new int[] { GameManager.instance.playerProfil.user.userId, friend.id }, new System.Action<object, Exception, object>[] { RemoveCallback, callback }, friend, true, false, RestIO.RESTMethod.POST);
  }

  private void RemoveCallback(object obj, Exception error, object userState)
  {
    if (error == null)
    {
      list.Remove((FriendsS)userState);
      // Both notifications fire on a successful delete. A failed delete leaves list unchanged.
      RaiseEvent();
      if (friendsChanged != null)
      {
        friendsChanged();
      }
    }
  }

  public void RefreshOne(FriendsS friend, System.Action<object, Exception, object> callback, object userState = null, bool displayLoader = true)
  {
    // Looks up the profile by the friend's gameId. RefreshOneCallback matches the reply back to
    // list by id.
    RestIO.instance.Request<FriendsS>("profil", "GetProfils", new ProfilS() { gameId = friend.gameId }, new System.Action<object, Exception, object>[] { RefreshOneCallback, callback }, userState, displayLoader, true, RestIO.RESTMethod.POST);
  }

  private void RefreshOneCallback(object obj, Exception error, object userState)
  {
    if (error == null && obj != null && obj is FriendsS)
    {
      FriendsS newFriend = obj as FriendsS;
      // Only avatar, the two accepted ids, connection state and signalId are refreshed. Both
      // events fire even when no matching entry is found.
      FriendsS friend = list.Find(f => f.id == newFriend.id);

      if (friend != null)
      {
        friend.avatarId = newFriend.avatarId;
        friend.userAcceptedId = newFriend.userAcceptedId;
        friend.friendAcceptedId = newFriend.friendAcceptedId;
        friend.isConnected = newFriend.isConnected;
        friend.signalId = newFriend.signalId;
      }
      if(friendsChanged != null)
      {
        friendsChanged();
      }
      RaiseEvent();
    }
  }

  public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
  {
    // With a non-empty param, the caller's displayLoader is honoured. Otherwise the loader is
    // always shown. Both branches send the same GET for the current user.
    if (param != null && param.Length > 0)
    {
      RestIO.instance.Request<FriendsS[]>("Friends", "Get", GameManager.instance.playerProfil.user.userId, new Action<object, Exception, object>[] { UpdateSOCallback, callback }, userState, displayLoader, true, RestIO.RESTMethod.GET);
    }
    else
    {
      RestIO.instance.Request<FriendsS[]>("Friends", "Get", GameManager.instance.playerProfil.user.userId, new Action<object, Exception, object>[] { UpdateSOCallback, callback }, userState, true, true, RestIO.RESTMethod.GET);
    }
  }

  private void UpdateSOCallback(object obj, Exception error, object userState)
  {
    if (error == null)
    {
      if (obj is FriendsS[] && obj != null)
      {
        FriendsS[] friends = obj as FriendsS[];

        // Drops local game friends the server no longer returns, while Facebook entries survive.
        // i-- re-checks the index that RemoveAt just shifted an element into. With local ids
        // [3,7,9] and server [9]: 3 is removed at i=0, i returns to 0, 7 is removed, then 9 is
        // kept.
        for (int i = 0; i < list.Count; i++)
        {
          FriendsS friend = Array.Find(friends, e => e.id == list[i].id);
          if(friend == null && list[i].fbUser == null)
          {
            list.RemoveAt(i);
            i--;
          }
        }

        // Every server record is then merged in, updating existing entries and appending new ones.
        for (int i = 0; i < friends.Length; i++)
        {
          UpdateFriends(friends[i]);
        }

        if (friendsChanged != null)
        {
          friendsChanged();
        }
        if (OnEventSo != null)
        {
          OnEventSo();
        }
      }
    }
    else
    {
      // NotExistException empties the list without raising friendsChanged or OnEventSo. Other
      // errors leave list untouched.
      if (error is NotExistException)
      {
        list.Clear();
      }
    }
  }

  /// <summary>
  /// Merges one server record into list by id, raising no events. An existing entry has its
  /// changing fields overwritten but keeps its id, gameId, name and tokenid, and keeps any fbUser
  /// it already has. An unknown id is copied into a new FriendsS, so the argument object itself is
  /// never stored.
  /// </summary>
  public void UpdateFriends(FriendsS friend)
  {
    FriendsS old = list.Find(match => match.id == friend.id);

    if (old != null)
    {
      old.isConnected = friend.isConnected;
      old.avatarId = friend.avatarId;
      if(old.fbUser == null)
      {
        old.fbUser = friend.fbUser;
      }
      old.fbId = friend.fbId;
      old.friendAcceptedId = friend.friendAcceptedId;
      old.lastSentGift = friend.lastSentGift;
      old.lastSentRequest = friend.lastSentRequest;
      old.now = friend.now;
      old.playerLevel = friend.playerLevel;
      old.rank = friend.rank;
      old.signalId = friend.signalId;
      old.userAcceptedId = friend.userAcceptedId;
      old.totalBattles = friend.totalBattles;
      old.totalWins = friend.totalWins;
    }
    else
    {
      old = new FriendsS
      {
        id = friend.id,
        gameId = friend.gameId,
        name = friend.name,
        tokenid = friend.tokenid,
        isConnected = friend.isConnected,
        avatarId = friend.avatarId,
        fbUser = friend.fbUser,
        fbId = friend.fbId,
        friendAcceptedId = friend.friendAcceptedId,
        lastSentGift = friend.lastSentGift,
        lastSentRequest = friend.lastSentRequest,
        now = friend.now,
        playerLevel = friend.playerLevel,
        rank = friend.rank,
        signalId = friend.signalId,
        userAcceptedId = friend.userAcceptedId,
        totalBattles = friend.totalBattles,
        totalWins = friend.totalWins
      };
      list.Add(old);
    }
  }

  /// <summary>
  /// The MultiItemSO Add and Remove do nothing here. list changes only through the server callbacks
  /// and UpdateFriends.
  /// </summary>
  public override void Add(BaseC item)
  {

  }

  public override void Remove(BaseC item)
  {

  }

  public void SetState(int id, bool isConnected)
  {
    // Unknown ids are ignored, and OnChangeState is not invoked for them.
    FriendsS friend = list.Find(f => f.id == id);
    if (friend != null)
    {
      friend.isConnected = isConnected;
      if (OnChangeState != null)
      {
        OnChangeState(id, isConnected);
      }
    }
  }

  public FriendsS GetFromId(int id)
  {
    return list.Find(f => f.id == id);
  }

  public void Search(ProfilS profilS, System.Action<object, Exception, object> callback, object userState = null, bool displayLoader = true)
  {
    // SearchCallBack only logs, so the profile found is not added to list.
    RestIO.instance.Request<FriendsS>("profil", "GetProfils", profilS, new System.Action<object, Exception, object>[] { SearchCallBack, callback }, userState, displayLoader, true, RestIO.RESTMethod.POST);
  }

  private void SearchCallBack(object obj, Exception error, object userState)
  {
    if(error == null)
    {
      UnityEngine.Debug.Log("Receive searched friend");
    }
    else
    {
      UnityEngine.Debug.Log("Search friend error : " + error.Message);
    }
  }

  public void GetProfilsFromFacebookId(object[] ids, System.Action<object, Exception, object> callback, object userState = null, bool displayLoader = true)
  {
    // Each id is converted with ToString, and the resulting strings form the request body.
    string[] facebookIds = new string[ids.Length];
    for (int i = 0; i < ids.Length; i++)
    {
      facebookIds[i] = ids[i].ToString();
    }

    RestIO.instance.Request<FriendsS[]>("profil", "GetFacebookProfils", facebookIds, new System.Action<object, Exception, object>[] { GetProfilsFromFacebookIdCallback, callback }, userState, displayLoader, true, RestIO.RESTMethod.POST);
  }

  private void GetProfilsFromFacebookIdCallback(object obj, Exception error, object userState)
  {
  }
}
