// Missing game type, written from its callers: the stats file SpiritUnlockSteps checks (an asset holding a StatS).
using UnityEngine;

public class Stats : ScriptableObject
{
    [SerializeField] private StatS localStats = new StatS();

    /// The player's fight stats (victories, symbols played) once the profile is loaded, else the asset's own.
    public StatS stats
    {
        get
        {
            GameManager gm = GameManager.instance;
            // The profile's own stats object is returned, so later changes show here. The asset's
            // copy serves only before the profile loads.
            if (gm != null && gm.playerProfil != null && gm.playerProfil.user != null && gm.playerProfil.user.stats != null)
                return gm.playerProfil.user.stats;
            return localStats;
        }
    }
}
