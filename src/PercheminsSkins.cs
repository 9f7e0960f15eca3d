// Missing game type, written from its callers: the parchment skins set of the parchment creator tool.
using System.Collections.Generic;

public class PercheminsSkins : MultiItemSO
{
    public List<PercheminSkin> list = new List<PercheminSkin>();

    public override void Add(BaseC item)
    {
        list.Add((PercheminSkin)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((PercheminSkin)item);
    }
}
