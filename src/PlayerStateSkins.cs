// Missing game type, written from its callers: the buff/debuff icons of the life bar, one per stat type.
using System.Collections.Generic;

public class PlayerStateSkins : MultiItemSO
{
    public List<PlayerStateSkin> list = new List<PlayerStateSkin>();

    public override void Add(BaseC item)
    {
        list.Add((PlayerStateSkin)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((PlayerStateSkin)item);
    }

    /// The skin of that stat type; a skin for it is made when the set has none (it then shows the default icons).
    public PlayerStateSkin GetFromState(StatModifier.ModifierType stateType)
    {
        PlayerStateSkin skin = list.Find(s => s.stateType == stateType);
        if (skin == null)
        {
            skin = new PlayerStateSkin() { stateType = stateType };
            list.Add(skin);
        }
        return skin;
    }
}
