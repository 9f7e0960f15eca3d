// Missing game type, written from its callers: the arenas' picture planes (ArenaDisplayer).
using System.Collections.Generic;

public class ArenasPlanes : MultiItemSO
{
    public List<ArenaPlanes> list = new List<ArenaPlanes>();

    public override void Add(BaseC item)
    {
        list.Add((ArenaPlanes)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((ArenaPlanes)item);
    }

    public ArenaPlanes GetFromId(int id)
    {
        return GetFromId(list, id);
    }
}
