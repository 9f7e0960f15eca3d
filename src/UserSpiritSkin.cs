/*
 * Converts an owned spirit skin to its server form, copying its id, name and skin id and adding
 * the current user's id.
 */
using System;
[System.Serializable]
public class UserSpiritSkin: BaseC
{
    public int spiritSkinId;

    internal UserSpiritSkinS ConvertForServer()
    {
        return new UserSpiritSkinS()
        {
            id = id,
            name = name,
            spiritSkinId = spiritSkinId,
            userId = GameManager.instance.playerProfil.user.userId,
        };
    }
}
