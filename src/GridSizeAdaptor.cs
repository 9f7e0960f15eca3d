// Missing game type, written from its callers: fits a list's height to its shown entries (the scroll zone's content), once per change.
using System;
using System.Collections;
using UnityEngine;

public class GridSizeAdaptor : MonoBehaviour
{
	public float spacing;

	// Cleared by the callers when the entries change; the size is set again at the end of the frame.
	[NonSerialized]
	public bool isSizeSet;

	public Func<char> OnResize;

	void LateUpdate()
	{
		if (!isSizeSet)
			Resize();
	}

	public void Resize()
	{
		RectTransform rect = (RectTransform)transform;
		float height = 0f;
		int shown = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			RectTransform child = transform.GetChild(i) as RectTransform;
			if (child == null || !child.gameObject.activeSelf) continue;
			height += child.sizeDelta.y;
			shown++;
		}
		if (shown > 1)
			height += spacing * (shown - 1);

		rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
		isSizeSet = true;

		if (OnResize != null)
			OnResize();
	}

	public IEnumerator SetVerticalSize()
	{
		yield return new WaitForEndOfFrame();
		Resize();
	}
}
