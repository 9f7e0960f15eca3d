/*
 * Holds CreditElement entries; its Add and Remove overrides leave the list unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class Credits : MultiItemSO
{
    public List<CreditElement> list = new List<CreditElement>();
    
    public override void Add(BaseC item)
    {

    }

    public override void Remove(BaseC item)
    {

    }
}
