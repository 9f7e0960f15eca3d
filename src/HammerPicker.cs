/*
 * Puts the fight system's hammer sprite for the given player on the icon, and mirrors the object
 * on X for Player1 only.
 */
using System;
using UnityEngine;

public class HammerPicker : MonoBehaviour
{
    public SpriteRenderer icon;

	public void SetHammerPlayer(Player player)
	{
		// With no FightSystem instance, nothing changes.
		if (FightSystem.instance == null)
			return;

		if (player == Player.Player1 && FightSystem.instance.hammerSpriteP1 != null)
		{
			icon.sprite = FightSystem.instance.hammerSpriteP1;
			transform.localScale = VectorExtension.Reverse(transform.localScale, VectorExtension.Axe.X);
		}
		else if (player == Player.Player2 && FightSystem.instance.hammerSpriteP2 != null)
		{
			// Other player values, or a missing sprite, leave the icon as it is.
			icon.sprite = FightSystem.instance.hammerSpriteP2;
		}
	}
}
