// Missing game type, written from its callers: makes Google Play Games the social platform, signs the local player in to Google Play Games and tells the listeners once done.
using System;
using System.Collections;
using GooglePlayGames;
using UnityEngine;

public class GplayManager : MonoBehaviour
{
    public static GplayManager instance;

    public bool authenticated;

    public event Action authenticatedEvent;

    void Awake()
    {
        if (instance != null) return;

        instance = this;
        if (transform.parent == null)
            DontDestroyOnLoad(gameObject);
    }

    IEnumerator Start()
    {
        // One frame, so that the listeners have subscribed in their Start.
        yield return null;

        if (instance == this)
            PlayGamesPlatform.Activate().Authenticate(OnAuthenticated, false);
    }

    void OnAuthenticated(bool success)
    {
        authenticated = success;
        Debug.Log("GplayManager: authenticated " + success);

        if (success && authenticatedEvent != null)
            authenticatedEvent();
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
