// Missing game type, written from its callers: a jinrai the player has learned (client mirror of UserJinraisS).
using System;

[Serializable]
public class UserJinRai : BaseC
{
    // Id of the JinRai (design data) learned.
    public int jinRaiId;
    public int userId;
    public int level = 1;
    public bool favorite;
    // The jinrai's improvement tree, as the server stores it.
    public string jinraiTree = string.Empty;

    public UserJinRai() : base()
    {
    }

    /// No jinrai in this slot.
    public bool IsEmpty()
    {
        return jinRaiId <= 0;
    }

    public UserJinraisS ConvertForServer()
    {
        return new UserJinraisS
        {
            id = id,
            jinraiId = jinRaiId,
            userId = GameManager.instance.playerProfil.user.userId,
            jinraiTree = jinraiTree,
            jinraiLevel = level
        };
    }
}
