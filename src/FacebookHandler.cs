/*
 * Implements a chain of responsibility over the Facebook SDK. Each handler stores the user state
 * and callback it receives and issues one SDK call. On a usable response it hands the same state
 * and callback to its successor, or runs the callback when it is the last step. The base response
 * advances only on a non-empty successful result, so errors, cancels and empty replies end the
 * chain after logging. Concrete handlers cover app invites, publish and read login, logout,
 * reading and deleting app requests, and listing friends. Several of them write into the
 * FaceBookManager lists or report progress to the splash screen loader.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
public abstract class FacebookHandler
{
	/// <summary>
	/// Next step, set through SetSuccessor before HandleRequest; null makes this handler the last
	/// one.
	/// </summary>
	protected FacebookHandler successor;
	protected FaceBookManager manager;
	/// <summary>
	/// Kept from HandleRequest so the asynchronous SDK response can pass it on to the successor
	/// unchanged.
	/// </summary>
	protected object userState;
	protected Action callback;

	public FacebookHandler(FaceBookManager manager)
	{
		this.manager = manager;
	}

	public void SetSuccessor(FacebookHandler successor)
	{
		this.successor = successor;
	}

	public abstract void HandleRequest(object userState, Action callback);

	/// <summary>
	/// Default completion for handlers that do not override it: log the outcome and continue only
	/// on a non-empty success.
	/// </summary>
	public virtual void CallbackResponse(IResult result)
	{
		if (result == null)
		{
			Debug.Log("Null Response\n");
			return;
		}

		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.Log(result.Error);
		}
		else if (result.Cancelled)
		{
			Debug.Log("Cancelled Response:\n" + result.RawResult);
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			Debug.Log("Success Response\n");

			if (successor != null)
			{
				successor.HandleRequest(userState, callback);
			}
			else if (callback != null)
			{
				callback();
			}
		}
		else
		{
			Debug.Log("Empty Response\n");
		}
	}
}

public class FacebookInviteFriends : FacebookHandler
{
	public FacebookInviteFriends(FaceBookManager manager) : base(manager)
	{

	}

	public override void HandleRequest(object userState, Action callback)
	{
		this.userState = userState;
		this.callback = callback;

		// Opens the mobile app-invite dialog; completion uses the base response, so the chain
		// moves on only after a non-empty success.
		FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID"), new Uri("http://assets.example/request4.png"), CallbackResponse);
	}
}

public class FacebookLoginPublish : FacebookHandler
{
	public FacebookLoginPublish(FaceBookManager manager) : base(manager)
	{

	}

	public override void HandleRequest(object userState, Action callback)
	{
		this.userState = userState;
		this.callback = callback;

		FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, CallbackResponse);
	}
}

public class FacebookLoginRead : FacebookHandler
{
	/// <summary>
	/// Set while the success branch runs so the tail of CallbackResponse does not commit again or
	/// call Commitcallback a second time; cleared before returning.
	/// </summary>
	private bool succesResult = default(bool);
	public FacebookLoginRead(FaceBookManager manager) : base(manager)
	{

	}

	public override void HandleRequest(object userState, Action callback)
	{
		this.userState = userState;
		this.callback = callback;

		// An active session skips the dialog and moves straight on, so chains that always include
		// this step cost nothing for a logged-in player.
		if (!FB.IsLoggedIn)
		{
			FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, CallbackResponse);
		}
		else if (successor != null)
		{
			successor.HandleRequest(this.userState, this.callback);
		}
		else if (this.callback != null)
		{
			this.callback();
		}
	}

	public override void CallbackResponse(IResult result)
	{
		// A null result is the only outcome that stops the chain here. Error, cancel and empty
		// replies notify the splash loader where needed and then fall through to the tail logic,
		// which still continues the chain.
		if (result == null)
		{
			Debug.Log("Null Response\n");

			if (SceneManager.GetActiveScene().name == "SplashScreen")
			{
				GameLauncher.instance.UpdateSOCallback(null, null, "Facebook");
			}

			return;
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.Log(result.Error);

			if (SceneManager.GetActiveScene().name == "SplashScreen")
			{
				GameLauncher.instance.UpdateSOCallback(null, null, "Facebook");
			}
		}
		else if (result.Cancelled)
		{
			Debug.Log("Cancelled Response:\n" + result.RawResult);
			if (GameManager.instance.playerProfil.user.fbId != string.Empty)
			{
				if (SceneManager.GetActiveScene().name == "SplashScreen")
				{
					GameLauncher.instance.UpdateSOCallback(null, null, "Facebook");
				}
			}
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			succesResult = true;
			Debug.Log("Success Response\n");
			if (AccessToken.CurrentAccessToken != null)
			{
				// Stores the logged-in Facebook user id on the profile; the commit's callback then
				// continues the chain.
				GameManager.instance.playerProfil.user.fbId = AccessToken.CurrentAccessToken.UserId;
			}

			GameManager.instance.playerProfil.Commit(null, Commitcallback);

			// Android event
			// FB connect
			GoogleEvents.IncrementEvent(GoogleEvents.GoogleEventType.FacebookSynch, 1u);
		}
		else
		{
			Debug.Log("Empty Response\n");

			if (SceneManager.GetActiveScene().name == "SplashScreen")
			{
				GameLauncher.instance.UpdateSOCallback(null, null, "Facebook");
			}
		}

		// On the non-success paths: if a token exists whose user id differs from the stored one,
		// the id is saved and committed before continuing; otherwise Commitcallback runs directly
		// so the next step still runs.
		if (!succesResult && AccessToken.CurrentAccessToken != null && GameManager.instance.playerProfil.user.fbId != AccessToken.CurrentAccessToken.UserId)
		{
			GameManager.instance.playerProfil.user.fbId = AccessToken.CurrentAccessToken.UserId;
			GameManager.instance.playerProfil.Commit(null, Commitcallback);
		}
		else
		{
			if (!succesResult)
			{
				Commitcallback(null, null, null);
			}
			succesResult = false;
		}
		succesResult = false;
	}

	/// <summary>
	/// Shared continuation for a finished commit and for the direct call; its arguments are
	/// ignored.
	/// </summary>
	private void Commitcallback(object obj, Exception error, object userState)
	{
		if (successor != null)
		{
			successor.HandleRequest(this.userState, callback);
		}
		else if (callback != null)
		{
			callback();
		}
	}
}

public class FacebookLogout : FacebookHandler
{
	public FacebookLogout(FaceBookManager manager) : base(manager)
	{

	}

	public override void HandleRequest(object userState, Action callback)
	{
		this.userState = userState;
		this.callback = callback;

		// Logs out synchronously and continues at once, with no SDK response to wait for.
		FB.LogOut();

		if (successor != null)
		{
			successor.HandleRequest(this.userState, this.callback);
		}
		else if (this.callback != null)
		{
			this.callback();
		}
	}
}

public class FacebookRequestReader : FacebookHandler
{
	public FacebookRequestReader(FaceBookManager manager) : base(manager)
	{

	}

	public override void HandleRequest(object userState, Action callback)
	{
		this.userState = userState;
		this.callback = callback;

		FB.API("/me/apprequests", HttpMethod.GET, CallbackResponse);
	}

	public override void CallbackResponse(IResult result)
	{
		// Cleared up front so each read replaces the earlier set of requests instead of appending
		// to it.
		manager.receivedRequest.Clear();

		if (result.Error == null)
		{
			Dictionary<string, object> dict = result.ResultDictionary as Dictionary<string, object>;

			List<object> eventList = dict["data"] as List<object>;

			if (eventList.Count == 0)
			{
				Debug.Log("no FB requests found");
			}
			else
			{
				for (int i = 0; i < eventList.Count; i++)
				{
					Dictionary<string, object> firstEvent = eventList[i] as Dictionary<string, object>;

					Dictionary<string, object> from = firstEvent["from"] as Dictionary<string, object>;

					object data = firstEvent["data"];

					Dictionary<string, object> to = firstEvent["to"] as Dictionary<string, object>;

					string fromName = from["name"] as string;
					string fromID = from["id"] as string;

					string obID = firstEvent["id"] as string;
					string message = firstEvent["message"] as string;

					string toName = to["name"] as string;
					string toID = to["id"] as string;

					// Only requests whose data is ASK are kept, which is the value
					// FacebookFriend.Request sends; SEND gifts are skipped here.
					if (data.ToString() == "ASK")
					{
						manager.receivedRequest.Add(new FBRequest() { fromID = fromID, fromName = fromName, obID = obID, message = message, toID = toID, toName = toName });
						// Starts the sender's picture load; its callback feeds DisplayRequests,
						// which shows the popup once every kept request has reported.
						manager.receivedRequest[manager.receivedRequest.Count - 1].GetImg();
					}
				}
			}
		}
		else
		{
			Debug.Log("Something went wrong. " + result.Error);
		}

		// The chain continues after an error too, so later steps run with whatever requests were
		// read, possibly none.
		if (successor != null)
		{
			successor.HandleRequest(userState, callback);
		}
		else if (callback != null)
		{
			callback();
		}
	}
}

public class FacebookRequestRemover : FacebookHandler
{
	public FacebookRequestRemover(FaceBookManager manager) : base(manager)
	{

	}

	public override void HandleRequest(object userState, Action callback)
	{
		this.userState = userState;
		this.callback = callback;

		// The user state must hold the request object id, used as the Graph path; a null state
		// throws on ToString.
		FB.API(userState.ToString(), HttpMethod.DELETE, CallbackResponse);
	}
}

public class FacebookUserFriends : FacebookHandler
{
	public FacebookUserFriends(FaceBookManager manager) : base(manager)
	{

	}

	public override void HandleRequest(object userState, Action callback)
	{
		this.userState = userState;
		this.callback = callback;

		// Asks for each friend's name and whether that friend has the app installed.
		FB.API("/me/friends?fields=installed,name", HttpMethod.GET, CallbackResponse);
	}

	public override void CallbackResponse(IResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Dictionary<string, object> dict = result.ResultDictionary as Dictionary<string, object>;

			if (result != null)
			{
				Dictionary<string, object> error = dict["error"] as Dictionary<string, object>;

				// An OAuthException re-runs SDK init with this handler as its successor, so the
				// friend query is retried once init succeeds; the splash loader is notified in
				// either case.
				if (error["type"].ToString() == "OAuthException")
				{
					FacebookInit fbi = new FacebookInit(manager);

					fbi.SetSuccessor(this);

					fbi.HandleRequest(userState, callback);
				}
				var activeScene = SceneManager.GetActiveScene();

				if (activeScene.name == "SplashScreen")
				{
					GameLauncher.instance.UpdateSOCallback(null, null, "Facebook");
				}
			}
		}
		else
		{
			try
			{
				Dictionary<string, object> dict = result.ResultDictionary as Dictionary<string, object>;

				if (result != null)
				{
					// Replaced on every read, so the list mirrors the latest response only.
					manager.facebookUsers.Clear();
                     
					List<object> data = dict["data"] as List<object>;

					for (int i = 0; i < data.Count; i++)
					{
						Dictionary<string, object> user = data[i] as Dictionary<string, object>;
						// The casts throw if a field is missing or has another type; the catch
						// then logs the error and notifies the splash loader without continuing
						// the chain.
						FacebookUser facebookUser = new FacebookUser { id = (string)user["id"], installed = (bool)user["installed"], name = (string)user["name"] };
						manager.facebookUsers.Add(facebookUser);

					}


					// Each user's picture step ends in DisplayFriends; with no friends that step
					// never happens, so the splash loader is notified here instead.
					if (manager.facebookUsers.Count > 0)
					{
						for (int i = 0; i < manager.facebookUsers.Count; i++)
						{
							manager.facebookUsers[i].GetImg();
						}
					}
					else
					{
						if (SceneManager.GetActiveScene().name == "SplashScreen")
						{
							GameLauncher.instance.UpdateSOCallback(null, null, "Facebook");
						}
					}
				}

				if (successor != null)
				{
					successor.HandleRequest(userState, callback);
				}
				else if (callback != null)
				{
					callback();
				}
			}
			catch (Exception e)
			{
				Debug.Log(e.Message);
				if (SceneManager.GetActiveScene().name == "SplashScreen")
				{
					GameLauncher.instance.UpdateSOCallback(null, null, "Facebook");
				}
			}
		}
	}
}
