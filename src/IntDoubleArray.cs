/*
 * Stores a jagged two-dimensional int array as one flat list plus a list of row lengths, in a form
 * Unity can serialize. AddRange appends a row, and every read or write finds a row's start by
 * summing the lengths of the rows before it. For example, rows {3,4} and {7} give _dimensionArray
 * [3,4,7] and _countList [2,1], so row 1 starts at flat index 2.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class IntDoubleArray
{
    public List<int> _dimensionArray;
    public int _defaultValue;
    public List<int> _countList;


    public IntDoubleArray(int defaultVal)
    {
        _dimensionArray = new List<int>();
        _defaultValue = defaultVal;
        _countList = new List<int>();
    }

    public void AddRange(int[] values)
    {
        for(int i=0; i < values.Length; ++i)
        {
            _dimensionArray.Add(values[i]);
        }
        _countList.Add(values.Length);
    }

    /// <summary>
    /// Returns -1 for a row index past the last row.
    /// </summary>
    public int GetLengthAt(int firstDimIndex)
    {
        if(_countList.Count > firstDimIndex)
        {
            return _countList[firstDimIndex];
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Reads from a copy of the row; a column past the row's end gives _defaultValue.
    /// </summary>
    public int GetValueAt(int firstDimIndex, int secondDimIndex)
    {
        List<int> list = GetSubListAt(firstDimIndex);

        if(list.Count > secondDimIndex)
        {
            return list[secondDimIndex];
        }
        else
        {
            return _defaultValue;
        }
    }

    /// <summary>
    /// List.Find returns the first matching value, not its position, or 0 when nothing matches; a 0
    /// result is replaced by _defaultValue.
    /// </summary>
    public int FindAt(int firstDimIndex, System.Predicate<int> exp)
    {
        List<int> list = GetSubListAt(firstDimIndex);
        int index = list.Find(exp);

        if(index != 0)
        {
            return index;
        }
        else
        {
            return _defaultValue;
        }
    }

    /// <summary>
    /// Returns the position within the row, or -1 when nothing matches.
    /// </summary>
    public int FindIndexAt(int firstDimIndex, System.Predicate<int> exp)
    {
        List<int> list = GetSubListAt(firstDimIndex);
        int index = list.FindIndex(exp);

        return index;
    }

    public void SetValueAt(int firstDimIndex, int secondDimIndex, int value)
    {
        int constIndex = 0;

        for(int i = 0; i < firstDimIndex; ++i)
        {
            constIndex += _countList[i];
        }

        // The write is skipped when the flat index is past the end of the list.
        if (_dimensionArray.Count > constIndex + secondDimIndex)
        {
            _dimensionArray[constIndex + secondDimIndex] = value;
        }
    }

    List<int> GetSubListAt(int firstDimIndex)
    {
        List<int> retVal = new List<int>();

        int beginIndex = 0;
        for (int i = 0; i < firstDimIndex; ++i)
        {
            beginIndex += _countList[i];
        }

        // With no rows stored, an empty list is returned.
        if (_countList.Count > 0)
        {
            for (int i = beginIndex; i < _countList[firstDimIndex] + beginIndex; ++i)
            {
                retVal.Add(_dimensionArray[i]);
            }
        }

        return retVal;
    }
}
