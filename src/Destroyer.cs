/*
 * Destroys customGameObject when one is set, and otherwise the GameObject this component sits on.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour
{
	public GameObject customGameObject;

	public void Destroy()
	{
		if (customGameObject == null)
		{
			Destroy(this.gameObject);
		}
		else
		{
			Destroy(this.customGameObject);
		}
	}
}
