/*
 * In Start, flips the listed sprite renderers according to flipAxes for odd player values only.
 * Renderers for even players are left untouched.
 */
using UnityEngine;

public class PlayerFXSpriteAdapter : MonoBehaviour
{
	public Player player;
	public SpriteRenderer[] spriteReverse;

	public VectorExtension.Axe flipAxes;

	void Start ()
	{
		if ((int)player % 2 == 1)
		{
			for (int i = 0; i < spriteReverse.Length; i++)
			{
				// flipX is set for X, XY, XYZ and XZ.
				if (flipAxes == VectorExtension.Axe.X ||
				    flipAxes == VectorExtension.Axe.XY || flipAxes == VectorExtension.Axe.XYZ ||
				    flipAxes == VectorExtension.Axe.XZ)
				{
				    spriteReverse[i].flipX = true;
				}
                else
                {
                    spriteReverse[i].flipX = false;
                }

				// flipY is set only for Y, XY and XYZ. Every other value, XZ included, writes
				// false, which clears flips set in the editor.
				if (flipAxes == VectorExtension.Axe.Y ||
				    flipAxes == VectorExtension.Axe.XY || flipAxes == VectorExtension.Axe.XYZ)
				{
					spriteReverse[i].flipY = true;
                }
				else
				{
					spriteReverse[i].flipY = false;
				}
			}
		}
	}
}
