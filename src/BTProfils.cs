/*
 * Defines a serializable bot profile (BTProfil) and a container for many of them (BTProfils). A
 * BTProfil holds a bot's name, level, rank, passive, avatar, spirit and skin, and its weapon and
 * shield with optional custom stats. It also holds three jinrai slots with their categories, a
 * difficulty, behavior tree assets and a reward. GetProfil flattens the gameplay part into an
 * object array with fixed positions, and IABaseProfil.GenerateBaseProfil reads its parameter array
 * by those same positions. BTProfils keeps the profiles in a list, finds them by id, and converts
 * the whole list to bytes and back through ObjectSerializer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BTProfil : BaseC
{
    public string userName;
    public ValueType level;
    public ValueType rank;

    public ValueType passiveId;
    public ValueType avatarId;
    public ValueType spiritId;
    public int selectedSpiritSkinId;

    public ValueType weaponId;
    public Rarity weaponRarity;
    public bool customWeaponStats;
    public StatModifier weaponModifier;

    public ValueType shieldId;
    public Rarity shieldRarity;
    public bool customShieldStats;
    public StatModifier shieldModifier;

    public ValueType jinraiId1;
    public ValueType jinraiLvl1;

    public ValueType jinraiId2;
    public ValueType jinraiLvl2;

    public ValueType jinraiId3;
    public ValueType jinraiLvl3;
    
    public JinRaiCategory jinrai1Type;
    public JinRaiCategory jinrai2Type;
    public JinRaiCategory jinrai3Type;


    public IALogic.IABase.IADifficulty iaDifficulty;

    public BehaviorDesigner.Runtime.ExternalBehavior symbolStrategy;
    public BehaviorDesigner.Runtime.ExternalBehavior symbolStrategySymbol;
    public BehaviorDesigner.Runtime.ExternalBehavior symbolStrategyJinrai;

    public BehaviorDesigner.Runtime.ExternalBehavior fightStrategy;
    public BehaviorDesigner.Runtime.ExternalBehavior drawStrategy;

    public BehaviorDesigner.Runtime.ExternalBehavior fightBeginsTree;
    public BehaviorDesigner.Runtime.ExternalBehavior slotEndedTree;

    public EmailsS.Attachment specialReward;

    public object[] GetProfil()
    {
        // Positions are fixed: 0 name, 1 level, 2 rank, 3 passive, 4 avatar, 5 spirit, 6 skin, 7
        // weapon, 8 shield, 9–11 one jinrai each, 12 the three categories; the reader indexes by
        // these numbers, so reordering them breaks it.
        object[] parameters = new object[13];

        parameters[0] = userName;
        parameters[1] = level.GetValue();
        parameters[2] = rank.GetValue();
        parameters[3] = passiveId.GetValue();
        parameters[4] = avatarId.GetValue();
        parameters[5] = spiritId.GetValue();
        parameters[6] = selectedSpiritSkinId;
        // Weapon as {id, rarity, modifier}; the modifier is only sent when customWeaponStats is
        // set, otherwise null, and IABaseProfil then keeps the stats CreateUserEquipment gives.
        parameters[7] = new object[] { weaponId.GetValue(), weaponRarity, (customWeaponStats ? weaponModifier : null) };
        parameters[8] = new object[] { shieldId.GetValue(), shieldRarity, (customShieldStats ? shieldModifier : null) };
        // Each jinrai slot is an {id, level} pair; IABaseProfil takes element 0 of slots 9–11 as
        // the three ids and element 1 as the three levels.
        parameters[9] = new int[] { (int)jinraiId1.GetValue(), (int)jinraiLvl1.GetValue() };
        parameters[10] = new int[] { (int)jinraiId2.GetValue(), (int)jinraiLvl2.GetValue() };
        parameters[11] = new int[] { (int)jinraiId3.GetValue(), (int)jinraiLvl3.GetValue() };
        parameters[12] = new JinRaiCategory[]{ jinrai1Type, jinrai2Type, jinrai3Type };

        return parameters;
    }

    /// <summary>
    /// ValueType fields get new instances through the copy constructor, but modifiers, behavior
    /// assets and the reward are assigned as they are, so both profiles refer to the same objects.
    /// </summary>
    public override BaseC Clone()
    {
        return new BTProfil()
        {
            userName = this.userName,
            level = new ValueType(this.level),
            rank = new ValueType(this.rank),
            passiveId = new ValueType(this.passiveId),
            avatarId = new ValueType(this.avatarId),
            spiritId = new ValueType(this.spiritId),
            selectedSpiritSkinId = this.selectedSpiritSkinId,
            weaponId = new ValueType(this.weaponId),
            weaponRarity = this.weaponRarity,
            customWeaponStats = this.customWeaponStats,
            weaponModifier = this.weaponModifier,
            shieldId = new ValueType(this.shieldId),
            shieldRarity = this.shieldRarity,
            customShieldStats = this.customShieldStats,
            shieldModifier = this.shieldModifier,
            jinraiId1 = new ValueType(this.jinraiId1),
            jinraiLvl1 = new ValueType(this.jinraiLvl1),
            jinraiId2 = new ValueType(this.jinraiId2),
            jinraiLvl2 = new ValueType(this.jinraiLvl2),
            jinraiId3 = new ValueType(this.jinraiId3),
            jinraiLvl3 = new ValueType(this.jinraiLvl3),
            jinrai1Type = this.jinrai1Type,
            jinrai2Type = this.jinrai2Type,
            jinrai3Type = this.jinrai3Type,
            iaDifficulty = this.iaDifficulty,
            symbolStrategy = this.symbolStrategy,
            symbolStrategySymbol = this.symbolStrategySymbol,
            symbolStrategyJinrai = this.symbolStrategyJinrai,
            fightStrategy = this.fightStrategy,
            drawStrategy = this.drawStrategy,
            fightBeginsTree = this.fightBeginsTree,
            slotEndedTree = this.slotEndedTree,
            specialReward = this.specialReward
        };
    }
}

public class BTProfils : MultiItemSO
{
    public SpiritSkins spiritSkins;
    public List<BTProfil> list = new List<BTProfil>();

    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
    {
        base.UpdateSO(param, callback, userState);
    }

    protected override void RestoreSet(object so)
    {
        base.RestoreSet(so);
    }

    /// <summary>
    /// Add and Remove cast to BTProfil, so passing any other BaseC throws InvalidCastException.
    /// </summary>
    public override void Add(BaseC item)
    {
        list.Add((BTProfil)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((BTProfil)item);
    }

    int[] GetIds()
    {
        // One id per profile in list order; duplicate ids are kept as they are.
        int[] ids = new int[list.Count];
        for (int i = 0; i < list.Count; i++)
            ids[i] = list[i].id;

        return ids;
    }

    public BTProfil GetFromId(int id)
    {
        // Returns the first profile with that id, or null when none matches.
        return list.Find(s => s.id == id);
    }

    public override byte[] SerializeSet()
    {
        // Serializes the whole list at once; DeserializeSet expects exactly a List<BTProfil> back.
        return ObjectSerializer.ObjectToByteArray(list);
    }

    public override void DeserializeSet(byte[] data)
    {
        // Replaces the list reference rather than merging, so earlier entries are dropped and
        // outside references to the old list no longer reflect this set.
        list = (List<BTProfil>)ObjectSerializer.ByteArrayToObject(data);
    }
}
