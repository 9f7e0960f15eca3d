// Missing game type, written from its callers: the set behind GameManager.animationsInventory (AnimationInventory items).
using System.Collections.Generic;

public class AnimationsInventory : MultiItemSO
{
    public List<AnimationInventory> list = new List<AnimationInventory>();

    // Actions with no animation of their own play the one of a close action.
    static readonly Dictionary<SpiritAnimation.Actions, SpiritAnimation.Actions> Fallbacks = new Dictionary<SpiritAnimation.Actions, SpiritAnimation.Actions>
    {
        { SpiritAnimation.Actions.ShougekiAtk, SpiritAnimation.Actions.AtkOk },
        { SpiritAnimation.Actions.Atk, SpiritAnimation.Actions.AtkOk },
        { SpiritAnimation.Actions.ShougekiDef, SpiritAnimation.Actions.Def },
        { SpiritAnimation.Actions.EqOk, SpiritAnimation.Actions.AtkOk },
        { SpiritAnimation.Actions.EqNok, SpiritAnimation.Actions.Hurt }
    };

    static readonly SpiritAnimation.Actions[] PooledActions =
    {
        SpiritAnimation.Actions.AtkOk, SpiritAnimation.Actions.AtkNok, SpiritAnimation.Actions.Def, SpiritAnimation.Actions.Hurt,
        SpiritAnimation.Actions.EqOk, SpiritAnimation.Actions.EqNok, SpiritAnimation.Actions.Ko, SpiritAnimation.Actions.Hammer,
        SpiritAnimation.Actions.Shield
    };

    /// The animation a spirit plays for an action (for a jinrai action: that jinrai's), a copy the fight may change.
    public SpiritAnimation GetAnimation(int spiritId, int spiritSizeId, SpiritAnimation.Actions action, int jinRaiId = 0)
    {
        AnimationInventory item = Find(spiritId, spiritSizeId, action, jinRaiId);
        SpiritAnimation.Actions fallback;
        if (item == null && Fallbacks.TryGetValue(action, out fallback))
            item = Find(spiritId, spiritSizeId, fallback, 0);
        if (item == null)
            return null;
        SpiritAnimation animation = GameManager.instance.spiritAnimations.GetFromId(item.animationId);
        return animation != null ? (SpiritAnimation)animation.Clone() : null;
    }

    /// Every animation a fighter may play, for the particle pools: the common actions, then one per jinrai slot
    /// (an empty one for an empty slot, so the pools keep the slot order).
    public SpiritAnimation[] GetSpiritAnimations(int spiritId, int spiritSizeId, UserJinRai[] jinrais)
    {
        List<SpiritAnimation> animations = new List<SpiritAnimation>();
        foreach (SpiritAnimation.Actions action in PooledActions)
        {
            AnimationInventory item = Find(spiritId, spiritSizeId, action, 0);
            SpiritAnimation animation = item != null ? GameManager.instance.spiritAnimations.GetFromId(item.animationId) : null;
            if (animation != null)
                animations.Add(animation);
        }
        foreach (UserJinRai jinrai in jinrais)
        {
            AnimationInventory item = jinrai != null ? Find(spiritId, spiritSizeId, null, jinrai.jinRaiId) : null;
            SpiritAnimation animation = item != null ? GameManager.instance.spiritAnimations.GetFromId(item.animationId) : null;
            animations.Add(animation ?? new SpiritAnimation { action = SpiritAnimation.Actions.JinRaiAtk });
        }
        return animations.ToArray();
    }

    // The spirit's own animation first, then the one of its size, then the common one.
    AnimationInventory Find(int spiritId, int spiritSizeId, SpiritAnimation.Actions? action, int jinRaiId)
    {
        List<AnimationInventory> matching = list.FindAll(a => (action == null || a.action == action.Value) && (jinRaiId <= 0 || a.jinRaiId == jinRaiId));
        return matching.Find(a => a.userSpiritId == spiritId)
            ?? matching.Find(a => a.userSpiritId == -1 && a.spiritSizeId == spiritSizeId)
            ?? matching.Find(a => a.userSpiritId == -1);
    }

    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    public override void DeserializeSet(byte[] data)
    {
        list = (List<AnimationInventory>)ObjectSerializer.ByteArrayToObject(data);
    }
}
