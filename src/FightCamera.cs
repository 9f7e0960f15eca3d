// Missing game type, written from its callers: the fight camera, which follows the fighters (or a custom target
// per player, e.g. during a jinrai) and shakes on impacts.
using UnityEngine;

public class FightCamera : MonoBehaviour
{
    public static FightCamera instance;

    public bool following = true;
    public float shakeTime = 0.2f;
    public float shakeAmount = 0.1f;

    /// <summary>
    /// Indexed by (int)Player, so only Player1 and Player2 fit. A non-null entry takes the place of
    /// that fighter's transform in Target.
    /// </summary>
    private readonly Transform[] _customTargets = new Transform[2];
    private float _shakeLeft;
    /// <summary>
    /// The shake offset added last frame, kept so it can be taken off again.
    /// </summary>
    private Vector3 _shakeOffset;

    void Awake()
    {
        instance = this;
    }

    public void SetCustomTarget(Player player, Transform target)
    {
        _customTargets[(int)player] = target;
    }

    public void RestoreCustomTarget(Player player)
    {
        _customTargets[(int)player] = null;
    }

    public void SimpleShake()
    {
        // Restarts the shake at its full duration; calls made during a shake do not add up.
        _shakeLeft = shakeTime;
    }

    void LateUpdate()
    {
        // The previous offset is removed first, so following works from the unshaken position and
        // shakes never leave drift.
        transform.position -= _shakeOffset;
        _shakeOffset = Vector3.zero;

        if (following)
        {
            Transform first = Target(Player.Player1), second = Target(Player.Player2);
            // If either target is missing, the camera keeps its current x.
            if (first != null && second != null)
            {
                Vector3 middle = (first.position + second.position) / 2f;
                // Only x tracks the midpoint: fighters at x = 2 and x = 6 put the camera at x = 4,
                // and y and z are kept.
                transform.position = new Vector3(middle.x, transform.position.y, transform.position.z);
            }
        }

        if (_shakeLeft > 0f)
        {
            _shakeLeft -= Time.deltaTime;
            // A new random offset of up to shakeAmount on x and y every frame; at 60 fps the
            // default 0.2 s lasts about 12 frames.
            _shakeOffset = new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0f);
            transform.position += _shakeOffset;
        }
    }

    Transform Target(Player player)
    {
        if (_customTargets[(int)player] != null)
            return _customTargets[(int)player];
        // Returns null when there is no manager or no fighter at that index.
        if (FighterManager.instance == null || FighterManager.instance.Fighters == null || FighterManager.instance.Fighters.Length <= (int)player)
            return null;
        Fighter fighter = FighterManager.instance.Fighters[(int)player];
        return fighter != null && fighter.fighterGo != null ? fighter.fighterGo.transform : null;
    }

    void OnDestroy()
    {
        instance = null;
    }
}
