/*
 * Holds BeatMusic entries, adds and removes them through casts from BaseC, stores only the list
 * when serialized and picks a random track.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Musics class linked to a server Datas 
/// </summary>
public class BeatMusics : MultiItemSO
{
    public List<BeatMusic> list = new List<BeatMusic>();

    protected override void RestoreSet(object so)
    {
        BeatMusics temp = (BeatMusics)so;
        // Takes the other set's list reference, so both objects then share one list.
        this.list = temp.list;
    }

    /// <summary>
    /// Get all ids from the loaded list 
    /// </summary>
    /// <returns></returns>
    private int[] GetIds()
    {
        int[] ids = new int[list.Count];

        for (int i = 0; i < list.Count; i++)
        {
            ids[i] = list[i].id;
        }
        return ids;
    }


    public override void Add(BaseC item)
    {
        list.Add((BeatMusic)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((BeatMusic)item);
    }

    public BeatMusic GetRandomMusic()
    {
        // Scales the range by 100, divides back and floors: with 3 tracks a draw of 217.4 gives
        // index 2; an empty list makes the indexer throw.
        return list[Mathf.FloorToInt(Random.Range(0.0f, (float)(list.Count * 100.0f)) / 100.0f)];
    }

    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    public override void DeserializeSet(byte[] data)
    {
        this.list = (List<BeatMusic>)ObjectSerializer.ByteArrayToObject(data);
    }
}
