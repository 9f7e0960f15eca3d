// Missing game type, written from its callers: common base of the popups and of the items of scrollable popups; it holds
// ScrollableObject, which callers name both as PopUpScrollable.ScrollableObject and, inside ScrollableItem subclasses, bare.
using System;
using UnityEngine;

public abstract class PopUpElement : MonoBehaviour
{
	/// One entry of a scrollable popup's list.
	[Serializable]
	public class ScrollableObject
	{
		public Sprite img;
		public int objectId;
		public bool selected;
		public object[] parametters;
	}
}
