/*
 * Stores the player's spirit and jinrai pairings, and separately the opponent's pairings supplied
 * at runtime. Lookups by spirit and jinrai fall back to a shared entry with spiritId -1. GetFromId
 * picks the player's list or the opponent list by Player. AddNewSpirit creates one level-1 pairing
 * per known jinrai for a new spirit.
 */
using System;
using System.Collections.Generic;

public class SpiritsJinRai : MultiItemSO
{
    public UserSpirits spirits;
    public JinRais jinrais;

    /// <summary>
    /// Not serialized, and null until SetSpiritsJinrais runs, so GetFromId for any player other
    /// than First needs it set first.
    /// </summary>
    [NonSerialized]
    private List<SpiritJinRai> opponentList;

    public List<SpiritJinRai> list = new List<SpiritJinRai>();

    #region get
    public SpiritJinRai FindSpiritJinrai (int spiritId, int jinraiId)
    {
        SpiritJinRai SJ = list.Find(sJ => sJ.spiritId == spiritId && sJ.jinraiId == jinraiId);
        if (SJ == null)
        {
            // An entry with spiritId -1 serves as the default for that jinrai when no
            // spirit-specific one exists.
            SJ = list.Find(sJ => sJ.spiritId == -1 && sJ.jinraiId == jinraiId);
        } 
        return SJ;
    }
    public SpiritJinRai FindChoosenSpiritJinrai(int jinraiId)
    {
        return FindSpiritJinrai(GameManager.instance.playerProfil.user.spiritId, jinraiId);
    }
    #endregion

    #region Serializable/Deserializable
    protected override void RestoreSet(object so)
    {
        base.RestoreSet(so);
    }

    /// <summary>
    /// Add a new spirit jinrai to array
    /// </summary>
    /// <param name="item"></param>
    public override void Add(BaseC item)
    {
        list.Add((SpiritJinRai)item);
    }
    /// <summary>
    /// Remove a spirit jinrai from array
    /// </summary>
    /// <param name="item"></param>
    public override void Remove(BaseC item)
    {
        list.Remove((SpiritJinRai)item);
    }

    public void AddNewSpirit(int spiritId)
    {
        // Takes the next id from the last entry, so the list must not be empty and its last entry
        // should carry the highest id. With a last id of 40 and three jinrais, the new ids are 41,
        // 42 and 43.
        int nId = list[list.Count - 1].id + 1;
        foreach(JinRai jinrai in jinrais.list)
        {
            this.Add(new SpiritJinRai() { id = nId++, jinraiLvl = 1, jinraiId = jinrai.id, spiritId = spiritId });
        }
    }

    public void SetSpiritsJinrais (SpiritJinRai[] sJList)
    {
        // Replaces any earlier opponent list with a new list holding the given array's entries.
        opponentList = new List<SpiritJinRai>();
        opponentList.AddRange(sJList);
    }

    public SpiritJinRai GetFromId(int id, Player player)
    {
        SpiritJinRai SJ;
        if (player == Player.First)
        {
            SJ = list.Find(spiritJinrai => spiritJinrai.id == id);
        }
        else
        {
            SJ = opponentList.Find(spiritJinrai => spiritJinrai.id == id);
        }
        return SJ;
    }

    /// <summary>
    /// Convert to byte[] for web
    /// </summary>
    /// <returns></returns>
    override public byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }


    /// <summary>
    /// Convert from byte[] receive from web
    /// </summary>
    /// <param name="data"></param>
    override public void DeserializeSet(byte[] data)
    {
        list = (List<SpiritJinRai>)ObjectSerializer.ByteArrayToObject(data);
    }
    #endregion

}
