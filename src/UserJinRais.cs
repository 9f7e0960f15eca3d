// Missing game type, written from its callers: the jinrais the player has learned (GameManager.JinraisCodex), kept by the server (UserJinrais/*).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserJinRais : MultiItemSO
{
    /// Raised when the server has stored a jinrai added or changed here.
    public event Action userJinraiChanged;

    public List<UserJinRai> list = new List<UserJinRai>();

    public UserJinRai GetFromId(int id)
    {
        return GetFromId(list, id);
    }

    /// Copies of the learned jinrais a spirit can use: its own ones and the invocations (jinrais of no spirit); a bot's profile sets their levels.
    public List<UserJinRai> GetSpiritJinRais(int spiritId)
    {
        return list.FindAll(uj =>
        {
            JinRai jinrai = GameManager.instance.JinraisItems.GetFromId(uj.jinRaiId);
            return jinrai != null && (jinrai.spiritId == spiritId || jinrai.spiritId <= 0);
        }).ConvertAll(uj => (UserJinRai)uj.Clone());
    }

    /// The most jinrais one of the player's spirits can use.
    public int GetMaxSpiritJinrai()
    {
        int max = 0;
        foreach (UserSpirit spirit in GameManager.instance.userSpirits.list)
            max = Mathf.Max(max, GetSpiritJinRais(spirit.spiritId).Count);
        return max;
    }

    /// Adds the jinrai and sends it to the server.
    public override void Add(BaseC item)
    {
        list.Add((UserJinRai)item);
        CommitOne((UserJinRai)item);
    }

    /// Sends one jinrai (UserJinrais/AddOrUpdateJinrai); the server's answer gives its id.
    public void CommitOne(UserJinRai jinrai)
    {
        RestIO.instance.Request<UserJinraisS>("UserJinrais", "AddOrUpdateJinrai", jinrai.ConvertForServer(),
            new Action<object, Exception, object>[] { CommitOneCallback }, jinrai, true, true, RestIO.RESTMethod.POST);
    }

    private void CommitOneCallback(object obj, Exception error, object userState)
    {
        if (error != null || !(obj is UserJinraisS))
        {
            Debug.LogError("UserJinRai commit error : " + (error != null ? error.Message : "no answer"));
            return;
        }
        ((UserJinRai)userState).id = ((UserJinraisS)obj).id;
        if (userJinraiChanged != null)
            userJinraiChanged();
    }

    /// Fetches the player's jinrais (UserJinrais/GetJinrais, id = user id).
    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
    {
        RestIO.instance.Request<UserJinraisS[]>("UserJinrais", "GetJinrais", GameManager.instance.playerProfil.user.userId,
            new Action<object, Exception, object>[] { UpdateSOCallback, callback }, userState, displayLoader, true, RestIO.RESTMethod.GET);
    }

    private void UpdateSOCallback(object obj, Exception error, object userState)
    {
        UserJinraisS[] jinrais = obj as UserJinraisS[];
        if (error != null || jinrais == null)
        {
            if (error != null)
                Debug.LogError("UserJinRais : " + error.Message);
            return;
        }
        list.RemoveAll(uj => Array.Find(jinrais, server => server.id == uj.id) == null);
        foreach (UserJinraisS server in jinrais)
        {
            UserJinRai jinrai = list.Find(uj => uj.id == server.id);
            if (jinrai == null)
            {
                jinrai = new UserJinRai();
                list.Add(jinrai);
            }
            JinRai design = GameManager.instance.JinraisItems.GetFromId(server.jinraiId);
            jinrai.id = server.id;
            jinrai.jinRaiId = server.jinraiId;
            jinrai.userId = server.userId;
            jinrai.level = server.jinraiLevel;
            jinrai.jinraiTree = server.jinraiTree ?? string.Empty;
            if (design != null)
                jinrai.name = design.Name;
        }
        Debug.Log("UserJinRais updated. Count = " + list.Count);
    }
}
