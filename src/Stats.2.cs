// Missing game type, written from its callers: the stats file SpiritUnlockSteps checks (an asset holding a StatS).
// Named Stats.2.cs because Stats.cs (StatS) takes the name on case-insensitive disks, like UserSpiritSkinS.2.cs.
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
            if (gm != null && gm.playerProfil != null && gm.playerProfil.user != null && gm.playerProfil.user.stats != null)
                return gm.playerProfil.user.stats;
            return localStats;
        }
    }
}
