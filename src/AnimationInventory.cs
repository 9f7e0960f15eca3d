// Missing game type, written from its callers: item of GameManager.animationsInventory, which SpiritAnimation
// (animationId) a spirit plays for an action. userSpiritId -1 with a spiritSizeId: shared by the spirits of that size;
// jinRaiId > 0: the animation of that jinrai.
using System;

[Serializable]
public class AnimationInventory : BaseC
{
    public int animationId;
    public int userSpiritId = -1;
    public int spiritSizeId = -1;
    public int jinRaiId;
    public SpiritAnimation.Actions action;
}
