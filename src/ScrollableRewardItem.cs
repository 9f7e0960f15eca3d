// Missing game type, written from its callers: a day of the daily-reward calendar; GiveReward marks the day taken.
using UnityEngine.UI;

public class ScrollableRewardItem : ScrollableItem
{
	public Image takenImage;

	public void GiveReward()
	{
		scrollableObject.selected = true;
		border.enabled = true;
		if (takenImage != null) takenImage.enabled = true;
	}
}
