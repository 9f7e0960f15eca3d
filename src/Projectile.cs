// Missing game type, written from its callers: an attack particle that flies from its spirit to the opponent
// and deals one hit of the slot when it reaches him (Fighterz.ParticleDamage).
using UnityEngine;

public class Projectile : FXTarget
{
    public Player player;
    // Horizontal offset of the impact from the projectile (mirrored for Player2).
    public float xDecalImpact;
    public GameObject particleShock;
    public SoundManager.FXSound soundName;
    public float speed = 12f;

    private GameObject _spirit;

    /// Launches the projectile from its spirit towards the target.
    public void AttachSpirit(GameObject spirit)
    {
        _spirit = spirit;
    }

    void Update()
    {
        if (_spirit == null || target == null)
            return;

        Vector3 aim = target.transform.position;
        transform.position = Vector3.MoveTowards(transform.position, aim, speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, aim) < 0.01f)
            Impact();
    }

    void Impact()
    {
        _spirit = null;
        if (particleShock != null)
        {
            GameObject shock = Instantiate(particleShock, transform.position, Quaternion.identity) as GameObject;
            if ((int)player % 2 == 1)
                shock.transform.localScale = VectorExtension.Reverse(shock.transform.localScale, VectorExtension.Axe.X);
        }
        target.ParticleDamage(gameObject, true, true);
        gameObject.SetActive(false);
    }
}
