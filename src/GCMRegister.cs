/*
 * Wraps a GCMClient as a scene singleton. It initialises the client at start and ticks it every
 * Update and FixedUpdate. The first time the client reports a registration, it sets a lifespan of
 * 60*60*24*28 and marks the client registered on the server. Dispose unregisters the client and
 * clears the static instance.
 */
using System;
using UnityEngine;

public class GCMRegister : MonoBehaviour , IDisposable
{
	public static GCMRegister instance;
	public InGameMessages inGameMessages;

    public GCMClient gcm = new GCMClient();
    private bool _registered = false;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start () {
        gcm.Init();
    }

    public void Dispose() 
    {    
        gcm.Unregister();
        instance = null;
    }

    // Update is called once per frame
    void Update()
    {
        gcm.Update();

        // _registered makes this block run once, on the first frame the client reports
        // registration.
        if (gcm.IsRegistered() && !_registered)
        {
            _registered = true;
            gcm.SetRegisterOnServerLifespan(60 * 60 * 24 * 28);
            gcm.SetRegisteredOnServer(gcm.IsRegistered());
        }
    }

    public void FixedUpdate()
    {
        gcm.FixedUpdate();
    }


    public string GetGCMID()
    {
        return gcm.GetRegisterationId();
    }

    public void GetLifeSpan()
    {
        Debug.Log(" life span " + gcm.GetRegisterOnServerLifespan());
    }

    public void GetRegisterOnServer()
    {
        Debug.Log(" is registered on server " + gcm.IsRegisteredOnServer());
    }
}
