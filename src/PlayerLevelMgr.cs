// Missing game type, written from its callers: the player's level and the progress towards the next one.
using System;
using UnityEngine;

[Serializable]
public class PlayerLevelMgr
{
    [field: NonSerialized]
    public event Action levelUp;

    [SerializeField]
    private int level = 1;

    // Progress inside the current level, from 0 to 1.
    public float xp;

    public PlayerLevelMgr()
    {
    }

    public PlayerLevelMgr(int level)
    {
        this.level = Mathf.Max(1, level);
    }

    public int Level
    {
        get { return level; }
        set
        {
            bool up = value > level;
            level = value;
            if (up && levelUp != null)
                levelUp();
        }
    }

    /// Adds a percentage of a level (50 = half a level); every full level gained raises levelUp.
    public void AddXpPercent(float percent)
    {
        xp += percent / 100f;
        while (xp >= 1f)
        {
            xp -= 1f;
            Level = level + 1;
        }
    }

    /// Progress towards the next level, from 0 to 1.
    public float GetPercentLvlProgress()
    {
        return xp;
    }
}
