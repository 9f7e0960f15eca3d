/*
 * Keeps the player's owned spirit skins in sync with the server's UserSpiritSkins endpoints.
 * CommitOne posts one skin and adds it locally only after the server answers with its id. UpdateSO
 * fetches the user's skins and reconciles the local list: it drops non-default entries the server
 * no longer returns and adds returned skins not yet held. Default skins are never removed by this
 * sync.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contain SpiriSkinSO
/// </summary>
public class UserSpiritSkins : MultiItemSO
{
    public List<UserSpiritSkin> list = new List<UserSpiritSkin>();
	
    #region Serializable/Deserializable

    protected override void RestoreSet(object so)
    {
        base.RestoreSet(so);
    }

    /// <summary>
    /// Add a new thing to render
    /// </summary>
    /// <param name="item"></param>
    override public void Add(BaseC item)
    {
        list.Add((UserSpiritSkin)item);
    }
    /// <summary>
    /// Delete of thing to render
    /// </summary>
    /// <param name="item"></param>
    override public void Remove(BaseC item)
    {
        list.Remove((UserSpiritSkin)item);
    }
    /// <summary>
    /// Get an obj with its id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public UserSpiritSkin GetFromId(int id)
    {
        return GetFromId<UserSpiritSkin>(list, id);
    }

    /// <summary>
    /// Get a new unic id.
    /// </summary>
    /// <returns></returns>
    public int GetUnicId()
    {
        return GetUnicId<UserSpiritSkin>(list);
    }

    /// <summary>
    /// Convert to byte to send on web
    /// </summary>
    /// <returns></returns>
    override public byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    /// <summary>
    /// Convert from byte[] received from web
    /// </summary>
    /// <param name="data"></param>
    override public void DeserializeSet(byte[] data)
    {
        list = (List<UserSpiritSkin>)ObjectSerializer.ByteArrayToObject(data);
    }

	public void CommitOne (UserSpiritSkin item, Action<object, Exception, object> callback, bool showLoader = true)
	{
        // The item travels as userState so the callback can stamp it with the server id.
        // CommitOneCallback is placed ahead of the caller's callback in the array.
        RestIO.instance.Request<UserSpiritSkinS>("UserSpiritSkins", "AddSkin", item.ConvertForServer(), new Action<object, Exception, object>[] { CommitOneCallback, callback }, item, showLoader, true, RestIO.RESTMethod.POST);
		}

        void CommitOneCallback(object obj, Exception error, object userState)
        {
            if (error == null)
            {
                // On an error or an unexpected response the item is not added to the list; the
                // outcome is only logged.
                if (obj != null && obj is UserSpiritSkinS)
                {
                    ((UserSpiritSkin)userState).id = ((UserSpiritSkinS)obj).id;
                    Add((UserSpiritSkin)userState);
                }

                Debug.Log("user spirit skin commited");
            }
            else
            {
                Debug.Log("user spirit skin commit Error : " + error.Message + "\n" + error.StackTrace);
            }
        }

    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
    {
        // Requests the skins for the current user's id, with the same two-callback pattern as
        // CommitOne.
        RestIO.instance.Request<UserSpiritSkinS[]>("UserSpiritSkins", "GetSkins", GameManager.instance.playerProfil.user.userId, new Action<object, Exception, object>[] { UpdateSOCallback, callback }, userState, displayLoader, true, RestIO.RESTMethod.GET);
        }

        void UpdateSOCallback(object obj, Exception error, object userState)
        {
            if (error == null)
            {
                if (obj != null && obj is UserSpiritSkinS[])
                {
                    UserSpiritSkinS[] p = (UserSpiritSkinS[])obj;

                    // An empty response clears every non-default skin at once.
                    if (p.Length == 0) list.RemoveAll(e => e.isDefault == false);

                    for (int i = 0; i < list.Count; i++)
                    {
                        UserSpiritSkinS uiis = Array.Find(p, e => e.id == list[i].id);
                        if (uiis == null && list[i].isDefault == false)
                        {
                            // Decrementing i makes the next pass read the element that shifted
                            // into this slot. For example, removing index 1 of [a, b, c] leaves c
                            // at index 1, which is checked next.
                            list.RemoveAt(i);
                            i--;
                        }
                    }

                    for (int i = 0; i < p.Length; i++)
                    {
                        // Only entries for the current user are merged.
                        if (p[i].userId == GameManager.instance.playerProfil.user.userId)
                        {
                            UpdateSpirit(p[i]);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("No userSpiritSkin found ");
                }
            }
            else
            {
                Debug.LogError("userSpiritSkin error : " + error.Message);
            }
        }

    private void UpdateSpirit(UserSpiritSkinS userSpiritSkinS)
    {
        // Matches by spiritSkinId, not id, so a skin already held is kept as it is. Only unseen
        // skins are added, taking the server's id and name.
        UserSpiritSkin UsSS = list.Find(e => e.spiritSkinId == userSpiritSkinS.spiritSkinId);
        if(UsSS == null)
        {
            UsSS = new UserSpiritSkin() { id = userSpiritSkinS.id, name = userSpiritSkinS.name, spiritSkinId = userSpiritSkinS.spiritSkinId };
            list.Add(UsSS);
        }
    }
    #endregion
}
