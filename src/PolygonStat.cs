// Missing game type, written from its callers: the spirit stats radar chart; each corner sits on its axis at the stat's place between min and max.
using UnityEngine;

public class PolygonStat : MonoBehaviour
{
	public RectTransform[] corners = new RectTransform[0];
	public float radius = 100f;

	public float[] ratios = new float[0];

	public void SetStat(params PolygonStatValue[] stats)
	{
		ratios = new float[stats.Length];
		for (int i = 0; i < stats.Length; i++)
		{
			PolygonStatValue s = stats[i];
			ratios[i] = s.max > s.min ? Mathf.Clamp01((s.value - s.min) / (s.max - s.min)) : 0f;

			if (i < corners.Length && corners[i] != null)
			{
				float angle = Mathf.PI / 2f - i * 2f * Mathf.PI / stats.Length;
				corners[i].anchoredPosition = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius * ratios[i];
			}
		}
	}
}
