// Missing game type, written from its callers: the passive bonuses the player has in stock (GameManager.userPassiveBonuses), kept locally.
using System;
using System.Collections.Generic;

public class UserPassiveBonuses : MultiItemSO
{
    public List<UserPassiveBonus> list = new List<UserPassiveBonus>();

    /// Adds the bonus to the stock (to the same bonus's count if there is one), then calls back with the stocked bonus.
    public void ProvisionBonus(UserPassiveBonus bonus, Action<object, Exception, object> callback, bool displayLoader)
    {
        UserPassiveBonus stocked = list.Find(b => b.passiveBonusId == bonus.passiveBonusId);
        if (stocked == null)
        {
            bonus.id = GetUnicId(list);
            list.Add(bonus);
            stocked = bonus;
        }
        else
        {
            stocked.count += bonus.count;
        }
        if (callback != null)
            callback(stocked, null, null);
    }
}
