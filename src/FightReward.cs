/*
 * Holds fixed rewards for one fight: experience points and battle points for a win or a loss, plus
 * a shop-item pool that yields a sprite. It also has test helpers that estimate how many fights
 * reach a level and how long they take. The persistence overrides throw NotImplementedException,
 * so this set is never committed, updated or restored.
 */
using System;
using UnityEngine;


[Serializable]
public class FightReward : BaseSO {
    public int winXpPoints;
    public int looseXpPoints;
    public int winBattlePoints;
    public int looseBattlePoints;
    public ShopItems shopItems;

    /// <summary>
    /// Returns winXpPoints or looseXpPoints as a float. Neither level argument is read, so only the
    /// won flag affects the result.
    /// </summary>
    public float GetExperiencePoints(int playerLevel, int opponentLevel, bool won) {
        float points = won ? winXpPoints : looseXpPoints;
        return points;
    }

    public int TestLevelToParty(int baseLevel, int reachLevel) {
        PlayerLevelMgr plr = new PlayerLevelMgr(baseLevel);
        int party = 0;
        bool win = true;
        while (plr.Level < reachLevel) {
            // In each cycle of 12 fights, indices 0 to 4 count as losses and 5 to 11 as wins. For
            // example, fight 13 gives 13 % 12 = 1, which is a loss.
            if (party % 12 > 4) {
                win = true;
            } else {
                win = false;
            }
            // The reward goes to AddXpPercent until plr.Level reaches reachLevel, and the count of
            // fights is returned.
            plr.AddXpPercent(GetExperiencePoints(plr.Level, plr.Level, win));
            ++party;
        }
        return party;
    }

    /// <summary>
    /// Only the first maxEnergy fights are timed. With party 15, maxEnergy 10 and 6 minutes per
    /// fight, time is 10 * 6 = 60. With party 4, time is 4 * 6 = 24.
    /// </summary>
    public float TestPartyToTime(int party, int minutePerParty, int maxEnergy, float recoverEnergyTime) {
        float time = 0;
        if (party > maxEnergy) {
            time = maxEnergy * minutePerParty;
            party -= maxEnergy;
        } else {
            time = party * minutePerParty;
        }
        return time;
    }

    public int GetBattlePoints(bool isWinner) {
        return isWinner ? winBattlePoints : looseBattlePoints;
    }

    /// <summary>
    /// The sprite comes from shopItems for the given level through the out parameter, and the
    /// returned count is always 1.
    /// </summary>
    public int GetItem(int playerLevel, out Sprite itemSprite) {
        itemSprite = shopItems.WinRandomShopItem(playerLevel);
        return 1;

    }

    protected override void RestoreSet(object so) {
        throw new NotImplementedException();
    }

    public override void Commit(object[] param, Action<object, Exception, object> callback = null, object userState = null, bool displayLoader = true) {
        throw new NotImplementedException();
    }

    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true) {
        throw new NotImplementedException();
    }
}
