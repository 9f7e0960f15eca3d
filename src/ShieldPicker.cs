// Missing game type, written from its callers (template: HammerPicker): shows the player's shield on the shield particle.
using UnityEngine;

public class ShieldPicker : MonoBehaviour
{
    public SpriteRenderer icon;

    public void SetShieldPlayer(Player player)
    {
        if (FightSystem.instance == null)
            return;

        if (player == Player.Player1 && FightSystem.instance.shieldSpriteP1 != null)
        {
            icon.sprite = FightSystem.instance.shieldSpriteP1;
            transform.localScale = VectorExtension.Reverse(transform.localScale, VectorExtension.Axe.X);
        }
        else if (player == Player.Player2 && FightSystem.instance.shieldSpriteP2 != null)
        {
            icon.sprite = FightSystem.instance.shieldSpriteP2;
        }
    }
}
