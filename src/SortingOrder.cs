/*
 * Applies one sorting order, or one sorting layer name, to every SpriteRenderer in targets; with
 * an empty array, both methods change nothing.
 */
using UnityEngine;

public class SortingOrder : MonoBehaviour 
{
    public SpriteRenderer[] targets;

    public void ChangeOrder(int order)
    {
        if (targets.Length > 0)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                targets[i].sortingOrder = order;
            }
        }
    }

	public void ChangeOrderAndLayer(string orderLayer)
	{
		if (targets.Length > 0)
		{
			for (int i = 0; i < targets.Length; i++)
			{
				targets[i].sortingLayerName = orderLayer;
			}
		}
	}
}
