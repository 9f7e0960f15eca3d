// Missing game type, written from its callers: the player's profile (GameManager.playerProfil), kept by the server (Profil/*).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PlayerProfil : BaseSO
{
    // The UserNetwork field each tag of a commit sends.
    private static readonly Dictionary<UpdateTag, string> TagFields = new Dictionary<UpdateTag, string>
    {
        { UpdateTag.Gems, "gems" },
        { UpdateTag.JinraiParchment, "jinraiParchment" },
        { UpdateTag.BattlePoint, "battlePoint" },
        { UpdateTag.InventoryWeapons, "inventoryWeapons" },
        { UpdateTag.InventoryShields, "inventoryShields" },
        { UpdateTag.ForgeScrap, "forgeScrap" },
        { UpdateTag.Rank, "stats" },
        { UpdateTag.totalBattles, "stats" },
        { UpdateTag.Runes, "runes" },
        { UpdateTag.Energy, "energy" },
        { UpdateTag.SpiritRune, "spiritRune" },
        { UpdateTag.PassiveBonus, "passiveId" },
        { UpdateTag.Level, "level" }
    };

    public UserNetwork user = new UserNetwork();

    // Fetch in flight and the callers waiting for it.
    private bool _updating;
    /// <summary>
    /// Each waiting callback is stored with its own startTime, which is handed back as its state.
    /// </summary>
    private readonly List<KeyValuePair<Action<object, Exception, object>, object>> _waitingUpdates = new List<KeyValuePair<Action<object, Exception, object>, object>>();

    // Commits in flight; a commit without the bypass flag waits for them.
    private int _commitsInFlight;
    private readonly Queue<Action> _waitingCommits = new Queue<Action>();

    public int JinraiParchment
    {
        get { return user.jinraiParchment; }
        set { user.jinraiParchment = value; }
    }

    public int SpiritRune
    {
        get { return user.spiritRune; }
        set { user.spiritRune = value; }
    }

    public int ForgeScrap
    {
        get { return user.forgeScrap; }
        set { user.forgeScrap = value; }
    }

    /// Runes owned for a spirit skin.
    public int GetRunes(int spiritSkinId)
    {
        SpiritRune runes = user.runes.Find(r => r.id == spiritSkinId);
        return runes != null ? runes.count : 0;
    }

    /// Adds rune.count (negative to spend) to the runes of the skin rune.id.
    public void SetRunes(SpiritRune rune)
    {
        SpiritRune runes = user.runes.Find(r => r.id == rune.id);
        if (runes == null)
        {
            runes = new SpiritRune { id = rune.id };
            user.runes.Add(runes);
        }
        // Clamped at zero: 3 runes plus -5 leaves 0. An unknown skin gets an entry even when its
        // count ends at 0.
        runes.count = Math.Max(0, runes.count + rune.count);
    }

    /// Fetches the profile (Profil/GetProfil, id = the user's id) into `user`. While a fetch is running,
    /// a call without forceUpdate waits for its answer instead of sending another one.
    public override void UpdateSO(object[] args, Action<object, Exception, object> callback, object startTime = null, bool forceUpdate = false)
    {
        // The callback is added before the check, so a caller that waits still gets the answer of
        // the fetch already running.
        _waitingUpdates.Add(new KeyValuePair<Action<object, Exception, object>, object>(callback, startTime));
        // With forceUpdate a second request goes out. Whichever answer comes first serves every
        // caller waiting at that time.
        if (_updating && !forceUpdate)
            return;
        _updating = true;
        int id = user != null && user.userId > 0 ? user.userId : RestIO.instance.userId;
        // No id is sent when neither the profile nor RestIO has one.
        RestIO.instance.Request<UserNetwork>("Profil", "GetProfil", id > 0 ? id : null,
            new Action<object, Exception, object>[] { UpdateSOCallback }, startTime, true, true, RestIO.RESTMethod.GET);
    }

    private void UpdateSOCallback(object obj, Exception error, object userState)
    {
        _updating = false;
        UserNetwork received = obj as UserNetwork;
        if (error == null && received != null)
        {
            if (user == null)
                user = received;
            else
                // In place: whoever holds `user` (or its level, its stats) sees the new values.
                JsonConvert.PopulateObject(JsonConvert.SerializeObject(received), user);
        }
        else if (error == null)
        {
            // A success with no data is reported as NotExistException.
            error = new NotExistException();
        }
        // The list is copied and cleared before the callbacks run, so an UpdateSO made from a
        // callback waits for its own answer.
        var waiting = new List<KeyValuePair<Action<object, Exception, object>, object>>(_waitingUpdates);
        _waitingUpdates.Clear();
        foreach (KeyValuePair<Action<object, Exception, object>, object> caller in waiting)
        {
            if (caller.Key != null)
                caller.Key(error == null ? this : null, error, caller.Value);
        }
    }

    /// Sends the profile (Profil/UpdateProfil): args = { UpdateTag[] tags, bool bypassCommitFlag }.
    /// The tags name the fields to send; no tags (or None) sends the whole user.
    public override void Commit(object[] args = null, Action<object, Exception, object> callback = null, object userState = null, bool displayLoader = true)
    {
        UpdateTag[] tags = args != null && args.Length > 0 ? args[0] as UpdateTag[] : null;
        // The bypass applies only when args[1] is the bool true.
        bool bypassCommitFlag = args != null && args.Length > 1 && args[1] is bool && (bool)args[1];
        SendCommit(tags, callback, userState, displayLoader, bypassCommitFlag);
    }

    public void Commit(UpdateTag[] tags, Action<object, Exception, object> callback, bool bypassCommitFlag)
    {
        SendCommit(tags, callback, null, true, bypassCommitFlag);
    }

    private void SendCommit(UpdateTag[] tags, Action<object, Exception, object> callback, object userState, bool displayLoader, bool bypassCommitFlag)
    {
        if (_commitsInFlight > 0 && !bypassCommitFlag)
        {
            // Replayed with bypass so it is not queued again. Queued commits go out one at a time,
            // each after the in-flight count drops to zero.
            _waitingCommits.Enqueue(() => SendCommit(tags, callback, userState, displayLoader, true));
            return;
        }
        _commitsInFlight++;
        Action<object, Exception, object> answer = (obj, error, state) =>
        {
            // Decremented before the callback, so a commit made from the callback with none in
            // flight goes out ahead of the queued ones.
            _commitsInFlight--;
            if (callback != null)
                callback(error == null ? this : null, error, state);
            if (_commitsInFlight == 0 && _waitingCommits.Count > 0)
                _waitingCommits.Dequeue()();
        };
        RestIO.instance.Request<object>("Profil", "UpdateProfil", CommitBody(tags),
            new Action<object, Exception, object>[] { answer }, userState, displayLoader, false, RestIO.RESTMethod.POST);
    }

    /// The whole user, or its id and the tagged fields.
    private object CommitBody(UpdateTag[] tags)
    {
        // None anywhere in the tags sends the whole user.
        if (tags == null || tags.Length == 0 || Array.IndexOf(tags, UpdateTag.None) >= 0)
            return user;
        var body = new Dictionary<string, object> { { "userId", user.userId } };
        foreach (UpdateTag tag in tags)
        {
            foreach (KeyValuePair<UpdateTag, string> field in TagFields)
            {
                // Tags are tested as bit flags, so a combined tag sends every matching field, and
                // a shared field is written once. Each name must be a public field of UserNetwork,
                // because GetField gives null otherwise and the call throws.
                if ((tag & field.Key) != 0)
                    body[field.Value] = typeof(UserNetwork).GetField(field.Value).GetValue(user);
            }
        }
        return body;
    }
}
