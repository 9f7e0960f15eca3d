// Missing game type, written from its callers: the spirits the player owns (GameManager.userSpirits), kept by the server (UserSpirits/*).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the player's spirits in list, keyed two ways: id is the server's record id, and spiritId
/// is the design id shared with GameManager.instance.spirits and spiritStats.
/// </summary>
public class UserSpirits : MultiItemSO
{
    public List<UserSpirit> list = new List<UserSpirit>();

    /// The player's spirit of that spirit (design) id.
    public UserSpirit GetFromId(int spiritId)
    {
        // Returns null when the player owns no spirit of that design; if two spirits share a
        // design, the first in list wins.
        return list.Find(s => s.spiritId == spiritId);
    }

    /// The spirit that holds this user equipment.
    public UserSpirit GetFromEquipmentId(EquipmentType type, int userEquipmentId)
    {
        // Any type other than EquipmentType.Weapon compares the shield slot; the result is null
        // when no spirit holds that piece.
        return list.Find(s => (type == EquipmentType.Weapon ? s.WeaponId : s.ShieldId) == userEquipmentId);
    }

    /// The spirit's stats (its class stats plus its weapon's and shield's modifiers).
    public StatModifier GetStats(int userSpiritId, Player player)
    {
        // An unknown userSpiritId returns this empty modifier rather than null.
        var stats = new StatModifier();
        UserSpirit spirit = list.Find(s => s.id == userSpiritId);
        if (spirit == null)
            return stats;
        // The class stats are assigned first and the equipment is only added afterwards, so
        // swapping the order would overwrite the weapon and shield bonuses; without a stat record
        // the base values stay at the StatModifier defaults.
        SpiritStat spiritStat = GameManager.instance.spiritStats.GetFromSpiritId(spirit.spiritId);
        if (spiritStat != null)
        {
            stats.healthModifier = spiritStat.GetHealth();
            stats.atkModifier = spiritStat.GetAttack();
            stats.defModifier = spiritStat.GetDefense();
            stats.dokiGenModifier = spiritStat.GetDokiGen();
            stats.dokiLvlModifier = spiritStat.GetDokiLevel();
        }
        UserEquipment weapon = GameManager.instance.userWeapons.GetFromId(spirit.WeaponId);
        if (weapon != null)
            stats.Accumulate(weapon.statModifier);
        UserEquipment shield = GameManager.instance.userShields.GetFromId(spirit.ShieldId);
        if (shield != null)
            stats.Accumulate(shield.statModifier);
        return stats;
    }

    /// Adds the spirit and sends it to the server.
    public override void Add(BaseC item)
    {
        list.Add((UserSpirit)item);
        // The spirit is in list before the server answers; its id is set only when
        // CommitOneCallback runs.
        CommitOne((UserSpirit)item, null, true);
    }

    /// Sends one spirit (UserSpirits/AddOrUpdateSpirit); the server's answer gives its id.
    public void CommitOne(UserSpirit spirit, Action<object, Exception, object> callback, bool displayLoader)
    {
        // The spirit itself travels as the user state, which lets CommitOneCallback write the
        // server's id onto the same object; that callback sits ahead of the caller's in the array.
        RestIO.instance.Request<UserSpiritsS>("UserSpirits", "AddOrUpdateSpirit", spirit.ConvertForServer(),
            new Action<object, Exception, object>[] { CommitOneCallback, callback }, spirit, displayLoader, true, RestIO.RESTMethod.POST);
    }

    private void CommitOneCallback(object obj, Exception error, object userState)
    {
        // A successful answer of any other type changes nothing.
        if (error == null && obj is UserSpiritsS)
            ((UserSpirit)userState).id = ((UserSpiritsS)obj).id;
        else if (error != null)
            Debug.LogError("UserSpirit commit error : " + error.Message);
    }

    /// Fetches the player's spirits (UserSpirits/GetSpirits, id = user id).
    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
    {
        RestIO.instance.Request<UserSpiritsS[]>("UserSpirits", "GetSpirits", GameManager.instance.playerProfil.user.userId,
            new Action<object, Exception, object>[] { UpdateSOCallback, callback }, userState, displayLoader, true, RestIO.RESTMethod.GET);
    }

    private void UpdateSOCallback(object obj, Exception error, object userState)
    {
        UserSpiritsS[] spirits = obj as UserSpiritsS[];
        // A failed request, or an answer that is not an array, leaves list as it was.
        if (error != null || spirits == null)
        {
            if (error != null)
                Debug.LogError("UserSpirits : " + error.Message);
            return;
        }
        // Local spirits whose id the server no longer lists are dropped, and matching ones are
        // updated in place rather than replaced; for example, local ids 3 and 7 with server ids 7
        // and 9 remove 3, update 7 and add 9.
        list.RemoveAll(s => Array.Find(spirits, server => server.id == s.id) == null);
        foreach (UserSpiritsS server in spirits)
        {
            UserSpirit spirit = list.Find(s => s.id == server.id);
            if (spirit == null)
            {
                spirit = new UserSpirit { newSpirit = false };
                list.Add(spirit);
            }
            Spirit design = GameManager.instance.spirits.GetFromId(server.spiritId);
            spirit.id = server.id;
            // The server's name wins, then the design's; with neither, the spirit keeps its old
            // name.
            if (!string.IsNullOrEmpty(server.name))
                spirit.name = server.name;
            else if (design != null)
                spirit.name = design.name;
            spirit.spiritId = server.spiritId;
            spirit.jinRaiAffinity = design != null ? design.jinraiAffinity : spirit.jinRaiAffinity;
            spirit.selectedSkin = server.spiritSkinId;
            spirit.SetWeaponId(server.weaponId);
            spirit.SetShieldId(server.shieldId);
            spirit.jinraiIdSlot1 = server.jinraiIdSlot1;
            spirit.jinraiIdSlot2 = server.jinraiIdSlot2;
            spirit.jinraiIdSlot3 = server.jinraiIdSlot3;
        }
        Debug.Log("UserSpirits updated. Count = " + list.Count);
    }
}
