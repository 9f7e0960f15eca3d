/*
 * Learns and predicts fight symbols with a frequency table. Each entry pairs a symbol sequence
 * with the symbol that followed it and the number of times that pairing was seen. AddFight slides
 * windows over a recorded fight and hands each window, with its following symbol, to AddSequence.
 * AddSequence either creates an entry with a fresh id or bumps its occurence. NextPredictedSymbol
 * gathers the entries whose sequence matches exactly, and ChooseNextSymbol draws one of their next
 * symbols, weighted by occurence. The list is saved and loaded as a byte array through
 * ObjectSerializer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FightSymbolSequences : MultiItemSO {
    public List<FightSymbolSequence> list = new List<FightSymbolSequence>();


    protected override void RestoreSet(object so) {
        base.RestoreSet(so);
    }

    public override void Add(BaseC item) {
        list.Add((FightSymbolSequence)item);
    }

    public override void Remove(BaseC item) {
        list.Remove((FightSymbolSequence)item);
    }


    /// <summary>
    /// A repeated sequence with the same next symbol only increments occurence, so each such pair
    /// appears once in the list. A null or empty sequence is rejected with a warning.
    /// </summary>
    public void AddSequence(Symbol.SymbolType[] sequence, Symbol.SymbolType nextSymbol) {
        if (sequence == null || sequence.Length == 0) {
            Debug.LogWarning("Can't add sequence. Parametters don't match !");
            return;
        }
        FightSymbolSequence seq = list.Find(s => {
            return (CompareSymbolArray(s.sequence, sequence) && s.nextSymbol == nextSymbol);
        });
        if (seq == null) {
            list.Add(new FightSymbolSequence(sequence, nextSymbol, 1));
            // The id is assigned after the entry is appended, so GetUnicId sees a list that
            // already contains the new entry.
            list[list.Count - 1].id = GetUnicId(list);
        } else {
            seq.occurence++;
        }
    }

    /// <summary>
    /// Arrays of different length never match, so a query only finds entries of exactly its own
    /// length.
    /// </summary>
    private bool CompareSymbolArray(Symbol.SymbolType[] sA, Symbol.SymbolType[] sB) {
        if (sA.Length != sB.Length) {
            return false;
        }
        for (int i = 0; i < sA.Length; i++) {
            if (sA[i] != sB[i]) {
                return false;
            }
        }

        return true;
    }

    public void AddFight(Symbol.SymbolType[] fightSequence, int sequenceMaxLength) {
        // sequenceMaxLength must be below the fight length so that every window still has a
        // following symbol to record.
        if(fightSequence == null || fightSequence.Length == 0 || sequenceMaxLength <= 0 || sequenceMaxLength >= fightSequence.Length) {
            Debug.LogWarning("Can't add sequence. Parametters don't match !");
            return;
        }
        int start = 0;
        int sequenceLength = 1;
        // The loop makes fightSequence.Length - 1 passes. This cap of 100 is therefore reached by
        // fights of 101 symbols or more, which stop there and also log the error below.
        int security = 100;
        // Windows first grow from length 1 at start 0 up to sequenceMaxLength, then slide one step
        // at a time at full length, so short windows are only taken at start 0. For example, fight
        // A B C D with max 2 records A→B, AB→C and BC→D. Then start is 2, and 4 - 2 = 2 < 3 ends
        // the loop.
        do {
            Symbol.SymbolType[] seq = new Symbol.SymbolType[sequenceLength];

            int j = 0;
            int i = start;
            for(; i < sequenceLength + start; i++) {
                seq[j] = fightSequence[i];
                j++;
            }
            // After the copy loop, i is one past the window, which is the index of the symbol that
            // followed it.
            AddSequence(seq, fightSequence[i]);


            if(sequenceLength < sequenceMaxLength) {
                sequenceLength++;
            } else {
                start++;
            }
            security--;
        } while(fightSequence.Length - start >= sequenceMaxLength + 1 && security > 0);
        if(security == 0) {
            Debug.LogError("FightSymbolSequence:AddFight: While condition loop don't work. Stopped loop thanks to security.");
        }
    }

    public Symbol.SymbolType NextPredictedSymbol(Symbol.SymbolType[] sequence) {
        if (sequence == null || sequence.Length == 0) {
            Debug.LogWarning("Can't add sequence. Parametters don't match !");
            return Symbol.SymbolType.None;
        }
        List<FightSymbolSequence> seq = list.FindAll(s => {
            return CompareSymbolArray(s.sequence, sequence);
        });
        // A query with no matching entry yields None, just as a null or empty query does.
        if (seq == null || seq.Count == 0) {
            return Symbol.SymbolType.None;
        }
        return ChooseNextSymbol(seq);
    }

    private Symbol.SymbolType ChooseNextSymbol(List<FightSymbolSequence> sequences) {
        int totalOccurence = 0;
        for (int i = 0; i < sequences.Count; i++) {
            totalOccurence += sequences[i].occurence;
        }
        // Sorting reorders the caller's list in place by ascending occurence. It does not change
        // the odds of the draw below.
        sequences.Sort((FightSymbolSequence x, FightSymbolSequence y) => {
            if (x == null && y == null) {
                return 0;
            }
            if (x == null) {
                return -1;
            }
            if (y == null) {
                return 1;
            }
            return x.occurence.CompareTo(y.occurence);
        });
        // The integer Range excludes its max, so rand falls in 1..total. For example, with
        // occurences 1 and 3 and rand 2, the running sum 1 is below 2, then 4 >= 2 picks the
        // second entry. That entry wins 3 times in 4.
        int rand = UnityEngine.Random.Range(1, totalOccurence + 1);
        int current = 0;
        for (int i = 0; i < sequences.Count; i++) {
            current += sequences[i].occurence;
            if (current >= rand)
                return sequences[i].nextSymbol;
        }
        return Symbol.SymbolType.None;
    }

    public override byte[] SerializeSet() {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    public override void DeserializeSet(byte[] data) {
        list = (List<FightSymbolSequence>)ObjectSerializer.ByteArrayToObject(data);
    }

    public FightSymbolSequence GetFromId(int id) {
        return GetFromId(list, id);
    }

}
