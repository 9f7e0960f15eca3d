// Missing game type, written from its callers: experience and level by steps (the smith's level).
using System;
using UnityEngine;

[Serializable]
public class LevelStepMgr
{
    // Experience needed to pass each level: xpSteps[0] takes level 1 to 2, and so on.
    public float[] xpSteps = new float[0];

    [SerializeField] private float xp;

    public float Xp { get { return xp; } }

    public int LvlMax { get { return xpSteps.Length + 1; } }

    public int Level
    {
        get
        {
            int level = 1;
            float left = xp;
            for (int i = 0; i < xpSteps.Length && left >= xpSteps[i]; i++)
            {
                left -= xpSteps[i];
                level++;
            }
            return level;
        }
    }

    public void SetXP(float value)
    {
        xp = Mathf.Max(0f, value);
    }

    public void SetXP(int value)
    {
        SetXP((float)value);
    }

    public void AddXp(float value)
    {
        SetXP(xp + value);
    }

    public bool CheckIsMaxLevel()
    {
        return Level >= LvlMax;
    }

    /// Experience gathered inside the current level.
    public float GetXpInCurrentLevel()
    {
        float left = xp;
        for (int i = 0; i < Level - 1; i++)
            left -= xpSteps[i];
        return left;
    }

    /// Experience the current level needs (0 at the top level).
    public float GetTotalXpInCurrentLevel()
    {
        return CheckIsMaxLevel() ? 0f : xpSteps[Level - 1];
    }

    public float GetPercentLvlProgress()
    {
        float total = GetTotalXpInCurrentLevel();
        return total > 0f ? GetXpInCurrentLevel() / total : 1f;
    }
}
