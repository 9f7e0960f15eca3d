// Stand-in for Photon PUN 1.x (global namespace): PhotonView relays RPCs between clients in this process, and through the
// game server to the other member of the real-time room the Google Play Games stand-in joined.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

// Every PhotonView registers under its viewID. RPC puts the call in the inbox of each target view with the same
// viewID (Others: all but the sender), and while a real-time room is connected sends it (as JSON) to the room's other
// member, whose views with that viewID get it in their inboxes in the order sent; a view delivers its inbox in its next
// Update by calling the [PunRPC] method of that name (arguments from JSON turned into its parameters' types) on the
// components of its GameObject (or of a parent).
public class PhotonView : MonoBehaviour
{
    private static readonly List<PhotonView> views = new List<PhotonView>();

    [SerializeField]
    private int viewIdField = 1;
    private readonly Queue<KeyValuePair<string, object[]>> inbox = new Queue<KeyValuePair<string, object[]>>();

    public int viewID
    {
        get { return viewIdField; }
        set { viewIdField = value; }
    }

    protected virtual void Awake()
    {
        if (!views.Contains(this)) views.Add(this);
    }

    protected virtual void OnDestroy()
    {
        views.Remove(this);
        inbox.Clear();
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        Awake();
        bool toSelf = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered;
        object[] args = parameters == null ? new object[0] : (object[])parameters.Clone();
        LocalRealTime room = PlayGamesPlatform.Instance.RealTime as LocalRealTime;
        if (room != null && room.IsRoomConnected()) room.SendRpc(JsonConvert.SerializeObject(new object[] { viewIdField, methodName, args }));
        foreach (PhotonView view in views.ToArray())
        {
            if (view == null || view.viewIdField != viewIdField || (view == this && !toSelf)) continue;
            view.inbox.Enqueue(new KeyValuePair<string, object[]>(methodName, args));
        }
    }

    // An RPC from the room's other member: [viewID, method, [arguments]].
    internal static void Receive(string text)
    {
        JArray call = JArray.Parse(text);
        foreach (PhotonView view in views.ToArray())
            if (view != null && view.viewIdField == (int)call[0]) view.inbox.Enqueue(new KeyValuePair<string, object[]>((string)call[1], call[2].ToArray<object>()));
    }

    protected virtual void Update()
    {
        while (inbox.Count > 0)
        {
            KeyValuePair<string, object[]> call = inbox.Dequeue();
            Execute(call.Key, call.Value);
        }
    }

    // Looks on the view's object first, then on its parents (a serialized PhotonView field the engine filled sits on a child).
    private void Execute(string methodName, object[] args)
    {
        for (Transform t = transform; t != null; t = t.parent)
            if (Execute(t.gameObject, methodName, args)) return;
        Debug.LogError("PhotonView with ID " + viewIdField + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute taking " + args.Length + " argument(s).");
    }

    private static bool Execute(GameObject target, string methodName, object[] args)
    {
        foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo m in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name != methodName || m.GetParameters().Length != args.Length || !m.IsDefined(typeof(PunRPC), true)) continue;
                try
                {
                    m.Invoke(component, args.Select((a, i) => a is JToken json ? json.ToObject(m.GetParameters()[i].ParameterType) : a).ToArray());
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError("RPC " + methodName + " threw " + e.InnerException);
                }
                return true;
            }
        }
        return false;
    }
}
