/*
 * Exposes three public methods that forward to the HubClient singleton, so a HubClient must have
 * run Awake first.
 */
using UnityEngine;
using SignalR.Client._20.Hubs;
using Newtonsoft.Json.Linq;
using SignalR.Client._20.Transports;


public class Test : MonoBehaviour
{
    private HubConnection _hubConnection;
    private IHubProxy _hubProxy;
    public bool useSignalR = true;
    public string signalRUrl = "http://www.test-hub.example:9923/signalr/hubs";
    private Subscription _subscription;

    public void Restart()
    {
        HubClient.instance.Restart();
    }

    public void StartTimeOut()
    {
        HubClient.instance.StartTimeOut();
    }

    /// <summary>
    /// Unity also calls Reset in the editor when the component is reset, which would reset the hub
    /// timeout.
    /// </summary>
    public void Reset()
    {
        HubClient.instance.ResetTimeOut();
    }
}
