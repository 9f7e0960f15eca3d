// Missing game type, written from its callers: first link of the FacebookHandler chain, initializes the Facebook SDK then hands on.
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FacebookInit : FacebookHandler
{
	public FacebookInit(FaceBookManager manager) : base(manager)
	{

	}

	public override void HandleRequest(object userState, Action callback)
	{
		this.userState = userState;
		this.callback = callback;

		if (FB.IsInitialized)
		{
			OnInitComplete();
		}
		else
		{
			FB.Init(OnInitComplete);
		}
	}

	private void OnInitComplete()
	{
		if (!FB.IsInitialized)
		{
			Debug.Log("Failed to initialize the Facebook SDK");

			if (SceneManager.GetActiveScene().name == "SplashScreen")
			{
				GameLauncher.instance.UpdateSOCallback(null, null, "Facebook");
			}
			return;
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
}
