/*
 * Builds the server-side record for this passive bonus, copying its ids and count, adding the
 * current user's id from the GameManager, and tagging it PassiveBonus.
 */
using System;
using UnityEngine;
[System.Serializable]
public class UserPassiveBonus : BaseC
{
    public int passiveBonusId;
    public int count;

    public UserPassiveBonusS ConvertForServer()
    {
        return new UserPassiveBonusS()
        {
            id = base.id,
            passiveBonusId = passiveBonusId,
            count = count,
            userId = GameManager.instance.playerProfil.user.userId,
            updateTags = UpdateTag.PassiveBonus
        };
    }
}
