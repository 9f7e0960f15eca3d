// Stand-in for the SignalR 2.0 Unity client (SignalR.Client._20, .Hubs, .Transports): hands on to the real ASP.NET Core SignalR client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using SignalR.Client._20.Hubs;
using AspNetHubConnection = Microsoft.AspNetCore.SignalR.Client.HubConnection;
using Debug = UnityEngine.Debug;

namespace SignalR.Client._20
{
    // The connection: one real hub connection per proxy (url/hubName?querystring).
    public class Connection
    {
        public static TimeSpan StartTimeout = TimeSpan.FromSeconds(5);

        protected readonly string url;
        protected readonly IDictionary<string, string> queryString;
        internal readonly List<HubProxy> proxies = new List<HubProxy>();

        public event Action Closed;

        public Connection(string url, IDictionary<string, string> queryString)
        {
            this.url = url.TrimEnd('/');
            this.queryString = queryString ?? new Dictionary<string, string>();
        }

        public bool IsActive
        {
            get { return proxies.Count > 0 && proxies.All(p => p.connection.State == HubConnectionState.Connected); }
        }

        // Connects and waits (short timeout); on failure logs and leaves IsActive false.
        public void Start()
        {
            foreach (HubProxy p in proxies)
            {
                if (p.connection.State != HubConnectionState.Disconnected) continue;
                try
                {
                    if (!p.connection.StartAsync().Wait(StartTimeout))
                        Debug.LogWarning("SignalR: connection to " + url + " timed out");
                }
                catch (Exception e)
                {
                    Debug.LogWarning("SignalR: cannot connect to " + url + ": " + e.GetBaseException().Message);
                }
            }
        }

        // Stops and raises Closed on the caller's thread. From inside a Data handler it does not wait (the receive loop is busy there).
        public void Stop()
        {
            foreach (HubProxy p in proxies)
            {
                try
                {
                    Task t = p.connection.StopAsync();
                    if (!HubProxy.inHandler) t.Wait(StartTimeout);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("SignalR: stop failed: " + e.GetBaseException().Message);
                }
            }
            Action closed = Closed;
            if (closed != null) closed();
        }

        internal string HubUrl(string hubName)
        {
            string qs = string.Join("&", queryString.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? string.Empty)));
            return url + "/" + hubName + (qs.Length > 0 ? "?" + qs : string.Empty);
        }
    }

    // What Invoke returns; Finished is raised once the call has been sent (or has failed).
    public class SignalAction
    {
        public event EventHandler Finished;

        internal void Finish()
        {
            EventHandler h = Finished;
            if (h != null) h(this, EventArgs.Empty);
        }
    }
}

namespace SignalR.Client._20.Hubs
{
    public class HubConnection : Connection
    {
        public HubConnection(string url, IDictionary<string, string> queryString) : base(url, queryString)
        {
        }

        public IHubProxy CreateProxy(string hubName)
        {
            HubProxy proxy = new HubProxy(new HubConnectionBuilder().WithUrl(HubUrl(hubName)).Build());
            proxies.Add(proxy);
            return proxy;
        }
    }

    public interface IHubProxy
    {
        Subscription Subscribe(string eventName);
        SignalAction Invoke(string method, params object[] args);
    }

    // Data is raised on the receive thread with the server's arguments as Newtonsoft JTokens.
    public class Subscription
    {
        public event Action<object[]> Data;

        internal void OnData(object[] args)
        {
            Action<object[]> h = Data;
            if (h != null) h(args);
        }
    }

    internal class HubProxy : IHubProxy
    {
        [ThreadStatic]
        internal static bool inHandler;

        internal readonly AspNetHubConnection connection;
        private readonly Dictionary<string, Subscription> subscriptions = new Dictionary<string, Subscription>();
        private readonly object sendLock = new object();
        private Task lastSend = Task.CompletedTask;

        public HubProxy(AspNetHubConnection connection)
        {
            this.connection = connection;
            connection.Closed += e =>
            {
                Debug.Log("SignalR: connection closed" + (e != null ? ": " + e.Message : string.Empty));
                return Task.CompletedTask;
            };
        }

        public Subscription Subscribe(string eventName)
        {
            Subscription s;
            if (subscriptions.TryGetValue(eventName, out s)) return s;
            s = new Subscription();
            subscriptions[eventName] = s;
            connection.On(eventName, new[] { typeof(object) }, (args, state) =>
            {
                inHandler = true;
                try
                {
                    ((Subscription)state).OnData(args.Select(Convert).ToArray());
                }
                catch (Exception e)
                {
                    Debug.LogError("SignalR: handler of " + eventName + " threw " + e);
                }
                finally
                {
                    inHandler = false;
                }
                return Task.CompletedTask;
            }, s);
            return s;
        }

        private static object Convert(object arg)
        {
            return arg is JsonElement ? JToken.Parse(((JsonElement)arg).GetRawText()) : arg;
        }

        // Sends in call order, without waiting for the server.
        public SignalAction Invoke(string method, params object[] args)
        {
            SignalAction action = new SignalAction();
            object[] sent = args ?? new object[0];
            lock (sendLock)
            {
                lastSend = lastSend.ContinueWith(_ => connection.SendCoreAsync(method, sent)).Unwrap().ContinueWith(t =>
                {
                    if (t.IsFaulted) Debug.LogWarning("SignalR: " + method + " not sent: " + t.Exception.GetBaseException().Message);
                    action.Finish();
                });
            }
            return action;
        }
    }
}

namespace SignalR.Client._20.Transports
{
    // Transport choice is left to the real client (WebSockets, then SSE/long polling); the type keeps this namespace, which Test.cs names.
    public interface IClientTransport
    {
    }
}
