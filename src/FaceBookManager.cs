/*
 * Drives Facebook access for the game as a scene singleton. Each public operation builds a short
 * chain of FacebookHandler steps (SDK init, read login, then the Graph call itself) and starts it
 * at the first step still needed, judged by FB.IsInitialized and FB.IsLoggedIn. Handlers write
 * results back into the public facebookUsers and receivedRequest lists. Picture callbacks report
 * each finished item through DisplayFriends or DisplayRequests, which count arrivals. Once a count
 * matches its list size, the code either links Facebook ids to game profiles or shows a
 * multi-select popup of requesters. Awake must run before any handler or item reaches the static
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FaceBookManager : MonoBehaviour, IGoogleEvent
{
    public event Action<GoogleEvents.GoogleEventType, int> checkGoogleEvent;
    #region Properties

    /// <summary>
    /// The facebook users.
    /// </summary>
    public List<FacebookUser> facebookUsers = new List<FacebookUser>();

    /// <summary>
    /// The received request.
    /// </summary>
    public List<FBRequest> receivedRequest = new List<FBRequest>();

    /// <summary>
    /// The instance.
    /// </summary>
    public static FaceBookManager instance;

    /// <summary>
    /// The friend received.
    /// </summary>
    private int _friendReceived;

    /// <summary>
    /// The request received.
    /// </summary>
    private int _requestReceived;

    /// <summary>
    /// The pop up fb request.
    /// </summary>
    private PopUpMultipleSelector popUpFbRequest;

    #endregion

    #region Constructor

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // Static handle that FBRequest and FacebookUser picture callbacks report to; a later Awake
        // on another instance overwrites it.
        instance = this;
    }

    #endregion
    #region MonoBehaviour's Methods

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Auto-connects only for a player who already has a stored Facebook id, only while the SDK
        // is not yet initialized, and only on the main menu scene; elsewhere Init or a Parse
        // method must be called explicitly.
        if (!string.IsNullOrEmpty(GameManager.instance.playerProfil.user.fbId) && !FB.IsInitialized)
        {
            if (SceneManager.GetActiveScene().name == "Main Menu")
            {
                Init();
            }
        }
    }

    #endregion
    #region Methods

    public void Init()
    {
        // Always builds the full init, read login, request reader chain; FacebookLoginRead skips
        // its dialog when a session exists, so the same chain also serves a returning session.
        FacebookInit fbi = new FacebookInit(this);

        FacebookLoginRead fblr = new FacebookLoginRead(this);

        FacebookRequestReader fbrr = new FacebookRequestReader(this);

        // SetSuccessor
        fblr.SetSuccessor(fbrr);
        fbi.SetSuccessor(fblr);

        // No state or callback is passed; the reader ends the chain, and its results surface later
        // through picture callbacks into DisplayRequests.
        fbi.HandleRequest(null, null);
    }
    /// <summary>
    /// Displaies the requests.
    /// </summary>
    public void DisplayRequests()
    {
        // Called once per request whose picture loaded. With 3 requests the popup opens on the
        // third call and the counter goes back to 0; an empty list never opens it.
        _requestReceived++;

        if (receivedRequest.Count == _requestReceived && receivedRequest.Count > 0)
        {
            popUpFbRequest = PopUpManager.Instance.Show(PopUpManager.PopUpType.MultipleSelector) as PopUpMultipleSelector;

            List<PopUpScrollable.ScrollableObject> itemList = new List<PopUpScrollable.ScrollableObject>();

            for (int i = 0; i < receivedRequest.Count; i++)
            {
                // Maps each sender to a game friend that has a linked Facebook user; unknown
                // senders are dropped, and the objectId check keeps a friend who sent several
                // requests to a single row.
                FriendsS friend = GameManager.instance.friends.list.Find(f => f.fbUser != null && f.fbId == receivedRequest[i].fromID);

                if (friend != null && itemList.Count(f => f.objectId == friend.id) == 0)
                {
                    itemList.Add(new PopUpScrollable.ScrollableObject { objectId = friend.id, img = receivedRequest[i].img });
                }
            }

            popUpFbRequest.LoadScrollabledList(itemList, OnFriendSelected, OnRequestPopUpValidate);

            _requestReceived = 0;
        }
    }

    /// <summary>
    /// Pops up message selected.
    /// </summary>
    /// <param name="item">Item.</param>
    private void OnFriendSelected(PopUpScrollable.ScrollableObject item)
    {
    }

    /// <summary>
    /// Pops up message validated.
    /// </summary>
    private void OnRequestPopUpValidate()
    {
        // Each ticked row sends both a Facebook energy gift and in-game energy; rows whose friend
        // is not in FriendManager.fbFriends are skipped.
        for (int i = 0; i < popUpFbRequest.items.Length; i++)
        {
            if (popUpFbRequest.items[i].scrollableObject.selected)
            {
                FacebookFriend friend = FriendManager.instance.fbFriends.Find(f => f.friend.id == popUpFbRequest.items[i].scrollableObject.objectId);

                if (friend != null)
                {
                    friend.Send();
                    friend.SendEnergy();
                }
            }
        }

        // delete all fb friend request
        DeleteAllRequest();

        popUpFbRequest.CanDestroy();

        // Cleared only after DeleteAllRequest has read every request id from this list, since the
        // deletions need those ids.
        receivedRequest.Clear();
    }

    private void CallFBLoginForPublish()
    {
        // Starts the publish-permission login, with an init step in front only when the SDK is not
        // initialized; no read login is chained here.
        FacebookInit fbi = null;

        FacebookLoginPublish fblp = new FacebookLoginPublish(this);
        // assigned relevant successor chain here
        if (!FB.IsInitialized)
        {
            fbi = new FacebookInit(this);
            fbi.SetSuccessor(fblp);
            fbi.HandleRequest(null, null);
        }
        else
        {
            fblp.HandleRequest(null, null);
        }
    }

    /// <summary>
    /// Parses the user friends.
    /// </summary>
    public void ParseUserFriends()
    {
        FacebookInit fbi = null;

        FacebookLoginRead fblr = null;

        FacebookUserFriends fbuf = new FacebookUserFriends(this);

        // Builds only the missing steps. Uninitialized and logged out gives init, login, friends;
        // uninitialized but logged in gives init, friends; initialized but logged out gives login,
        // friends; otherwise the friends query runs alone.
        if (!FB.IsInitialized)
        {
            fbi = new FacebookInit(this);

            if (!FB.IsLoggedIn)
            {
                fblr = new FacebookLoginRead(this);

                // SetSuccessor
                fbi.SetSuccessor(fblr);
                fblr.SetSuccessor(fbuf);

                fbi.HandleRequest(null, null);
            }
            else
            {
                // SetSuccessor
                fbi.SetSuccessor(fbuf);

                fbi.HandleRequest(null, null);
            }
        }
        else if (!FB.IsLoggedIn)
        {
            fblr = new FacebookLoginRead(this);

            // SetSuccessor
            fblr.SetSuccessor(fbuf);

            fblr.HandleRequest(null, null);
        }
        else
        {
            fbuf.HandleRequest(null, null);
        }
    }

    /// <summary>
    /// Parses the friends.
    /// </summary>
    public void ParseFriends()
    {
    }

    /// <summary>
    /// Parses the requests.
    /// </summary>
    public void ParseRequests()
    {
        FacebookInit fbi = null;

        FacebookLoginRead fblr = null;

        FacebookRequestReader fbrr = new FacebookRequestReader(this);

        // Same prefix logic as ParseUserFriends, except that an initialized SDK goes straight to
        // the reader with no login check.
        if (!FB.IsInitialized)
        {
            fbi = new FacebookInit(this);

            if (!FB.IsLoggedIn)
            {
                fblr = new FacebookLoginRead(this);

                // SetSuccessor
                fbi.SetSuccessor(fblr);
                fblr.SetSuccessor(fbrr);

                fbi.HandleRequest(null, null);
            }
            else
            {
                // SetSuccessor
                fbi.SetSuccessor(fbrr);

                fbi.HandleRequest(null, null);
            }
        }
        else
        {
            fbrr.HandleRequest(null, null);
        }
    }

    /// <summary>
    /// Invites the friends.
    /// </summary>
    public void InviteFriends()
    {
        FacebookInit fbi = null;

        FacebookLoginRead fblr = null;

        FacebookInviteFriends fbif = new FacebookInviteFriends(this);

        if (!FB.IsInitialized)
        {
            fbi = new FacebookInit(this);

            if (!FB.IsLoggedIn)
            {
                fblr = new FacebookLoginRead(this);

                // SetSuccessor
                fbi.SetSuccessor(fblr);
                fblr.SetSuccessor(fbif);

                fbi.HandleRequest(null, null);
            }
            else
            {
                // SetSuccessor
                fbi.SetSuccessor(fbif);

                fbi.HandleRequest(null, null);
            }
        }
        else
        {
            // InviteFriendCallback is handed over only on this direct path; the chained paths pass
            // no callback, so a successful invite simply ends the chain there.
            fbif.HandleRequest(null, InviteFriendCallback);
        }
    }

    private void InviteFriendCallback()
    {
    }

    /// <summary>
    /// Deletes the all request.
    /// </summary>
    public void DeleteAllRequest()
    {
        // Each request starts its own removal chain; the removals run asynchronously, so this loop
        // returns before any delete completes.
        for (int i = 0; i < receivedRequest.Count; i++)
        {
            DeleteRequest(receivedRequest[i].obID);
        }
    }

    /// <summary>
    /// Deletes the request.
    /// </summary>
    /// <param name="objectID">Object I.</param>
    public void DeleteRequest(string objectID)
    {
        FacebookInit fbi = null;

        FacebookRequestRemover fbrr = new FacebookRequestRemover(this);

        if (!FB.IsInitialized)
        {
            fbi = new FacebookInit(this);

            // SetSuccessor
            fbi.SetSuccessor(fbrr);

            // The object id is passed as userState, which FacebookRequestRemover uses as the Graph
            // path to delete.
            fbi.HandleRequest(objectID, null);
        }
        else
        {
            fbrr.HandleRequest(objectID, null);
        }
    }

    /// <summary>
    /// Displaies the friends.
    /// </summary>
    /// <param name="facebookUser">Facebook user.</param>
    public void DisplayFriends(FacebookUser facebookUser)
    {
        // Counts users whose picture step has reported. With 4 users, the fourth call resets the
        // counter and starts account linking.
        _friendReceived++;

        if (facebookUsers.Count == _friendReceived)
        {
            _friendReceived = 0;

            LinkGameAccount();
        }
    }

    private void LinkGameAccount()
    {
        // Collects every Facebook friend id so the game backend can return the matching game
        // profiles.
        string[] array = new string[facebookUsers.Count];
        for (int i = 0; i < facebookUsers.Count; i++)
        {
            array[i] = facebookUsers[i].id;
        }

        GameManager.instance.friends.GetProfilsFromFacebookId(array, LinkGameAccountCallback);
    }

    private void LinkGameAccountCallback(object obj, Exception error, object userSate)
    {
        if (error == null && obj != null && obj is FriendsS[])
        {
            FriendsS[] array = (FriendsS[])obj;

            // When fewer profiles than friends come back, friends without a profile are removed.
            // Stepping i back after RemoveAt checks the element that slid into slot i. For
            // example, users [A,B,C] with profiles for A and C leave [A,C].
            if (array.Length < facebookUsers.Count)
            {
                for (int i = 0; i < facebookUsers.Count; i++)
                {
                    bool found = false;

                    for (int j = 0; j < array.Length; j++)
                    {
                        if (array[j].fbId == facebookUsers[i].id)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        facebookUsers.RemoveAt(i);
                        i--;
                    }
                }
            }

            // Pairs profile i with user i by position, so both sequences are expected to be in the
            // same order after the trim. For example, profiles [A,C] pair with users [A,C].
            for (int i = 0; i < array.Length; i++)
            {
                array[i].fbUser = facebookUsers[i];
                GameManager.instance.friends.UpdateFriends(array[i]);
            }
            if (FriendManager.instance != null)
            {
                FriendManager.instance.Build(array, facebookUsers, FriendManager.FriendTab.Facebook);
            }
        }

        // On the splash screen the loader is told this step finished whatever the outcome,
        // including a failed lookup.
        if (SceneManager.GetActiveScene().name == "SplashScreen")
        {
            GameLauncher.instance.UpdateSOCallback(obj, error, userSate);
        }
    }
    /// <summary>
    /// Reports every Google event type as completed.
    /// </summary>
    public bool CheckEventCompleted(GoogleEvents.GoogleEventType eventType)
    {
        return true;
    }

    #endregion
}
