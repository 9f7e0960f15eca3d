/*
 * Holds BeatPattern entries and returns a random pattern of a requested difficulty, caching the
 * filtered subset between calls that ask for the same difficulty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BeatPatterns : MultiItemSO {

    public List<BeatPattern> list = new List<BeatPattern>();

    /// <summary>
    /// Filtered subset from the last GetRandomPattern call; Add, Remove and DeserializeSet do not
    /// rebuild it.
    /// </summary>
    List<BeatPattern> _lastSortedPattern;


    protected override void RestoreSet(object so)
    {
        BeatPatterns temp = (BeatPatterns)so;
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
        list.Add((BeatPattern)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((BeatPattern)item);
    }


    /// <summary>
    /// Get Random pattern by difficulty
    /// </summary>
    /// <param name="difficulty"></param>
    /// <returns></returns>
    public BeatPattern GetRandomPattern(BeatPattern.PatternDifficulty difficulty)
    {
        // Filters again when nothing is cached or when the cache holds another difficulty, judged
        // by its first entry alone.
        if(_lastSortedPattern == null || _lastSortedPattern.Count == 0 || (_lastSortedPattern.Count>0 && _lastSortedPattern[0].patternDifficulty != difficulty))
        {
			_lastSortedPattern = this.list.FindAll(p => p.patternDifficulty == difficulty);
        }

		// With 4 matching patterns a draw of 312.9 gives index 3; if no pattern has this
		// difficulty the subset is empty and the indexer throws.
		return _lastSortedPattern[Mathf.FloorToInt(UnityEngine.Random.Range(0.0f, (float)(_lastSortedPattern.Count * 100.0f)) / 100.0f)];
    }


    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    public override void DeserializeSet(byte[] data)
    {
        this.list = (List<BeatPattern>)ObjectSerializer.ByteArrayToObject(data);
    }

}
