/*
 * Scrollable row for a talk: after base setup it reads a P4Talk from the first parameter, copies
 * its id into objectId and shows the sprite for its emot value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpTalksItem : ScrollableItem
{
	public Text sentence;

	public override void InitScrollableItem(ScrollableObject scrollableObject, Action<ScrollableObject> onClick)
	{
		base.InitScrollableItem(scrollableObject, onClick);

		// parametters must hold a P4Talk at index 0; otherwise talk is null and the next line
		// throws.
		P4Talk talk = scrollableObject.parametters[0] as P4Talk;

		scrollableObject.objectId = talk.id;
		skinImage.sprite = P4TalkManager.GetSprite(talk.emot);
	}

}
