/*
 * Orients an effect for a player. Odd player values get a negative root X scale and reversed X
 * scale on each supplementary transform; other players get an absolute scale.
 */
using UnityEngine;

public class PlayerFXAdapter : MonoBehaviour
{
	public Transform[] suppGameObjects;

	public void Init(Player player)
	{
		if ((int)player % 2 == 1)
		{
			// Mathf.Abs keeps the root scale negative even if it is already mirrored, so calling
			// Init again leaves the root unchanged.
			transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
			for (int i = 0; i < suppGameObjects.Length; i++)
			{
				suppGameObjects[i].localScale = VectorExtension.Reverse(suppGameObjects[i].localScale, VectorExtension.Axe.X);
			}
		}
		else
		{
			transform.localScale = VectorExtension.Abs(transform.localScale);
		}
	}
}
