/*
 * Daily reward popup. When enabled, it builds one scrollable item per entry in the game manager's
 * daily reward list, picking each item's sprite by attachment type, and then asks the daily reward
 * tracker to grant the current reward. The list is built only while the popup has no items yet.
 * InitPopUp writes the attended day count into a translated label. GiveRewardAtStep calls
 * GiveReward on an already built item, indexed in the same order as the reward list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopUpDailyReward : PopUpScrollable
{
	public Sprite gemsSprite;
	public Sprite goldSprite;
	public Sprite energySprite;
	public Sprite forgeScrap;
	public Sprite jinraiParchment;
	public Text intendedDaysText;

	void OnEnable()
	{
		// Runs as a coroutine because building the list waits for the end of the frame first.
		StartCoroutine(CheckDailyGift());
	}

	protected override void InitPopUp()
	{
		intendedDaysText.text = TranslationManager.GetTranslationStatic("DaysAttended", "DailyRewards");
		// Adds one to CurrentStep for display, so a step of 0 shows as 1.
		intendedDaysText.text = intendedDaysText.text.Replace("%days%", (GameManager.instance.dailyRewards.CurrentStep + 1).ToSpaceString());
	}

	/// <summary>
	/// step indexes items directly, so a value outside the array's bounds throws.
	/// </summary>
	public void GiveRewardAtStep(int step)
	{
		((ScrollableRewardItem)(object)items[step]).GiveReward();
	}

	public override void CanDestroy()
	{
		this.OnClosed();
		gameObject.GetComponent<LayoutElementDisplayer>().Display();
	}

	IEnumerator CheckDailyGift()
	{
		// Building is skipped when items already exist, so enabling the popup again neither adds
		// duplicate entries nor calls GetReward a second time.
		if (items.Length == 0)
		{
			List<ScrollableObject> dailyItems = new List<ScrollableObject>();

			// Waits until the end of the current frame before reading the reward list and creating
			// items.
			yield return new WaitForEndOfFrame();

			for (int i = 0; i < GameManager.instance.dailyRewards.list.Count; i++)
			{
				dailyItems.Add(GetScrollableObject(GameManager.instance.dailyRewards.list[i]));
			}

			LoadScrollabledList(dailyItems);

            // Called only after the items are loaded into the scrollable list.
            GameManager.instance.dailyRewards.GetReward();
		}
	}

	/// <summary>
	/// Turns one DailyReward into a ScrollableObject carrying its objectId and a sprite. If the
	/// referenced weapon, shield, spirit, chest, chest skin or bonus is not found, img is left
	/// unset. A type with no case here also leaves img unset.
	/// </summary>
	ScrollableObject GetScrollableObject(DailyReward gift)
	{
		ScrollableObject final = new ScrollableObject();
		final.objectId = gift.objectId;

		switch (gift.type)
		{
			case EmailsS.AttachmentType.Gems:
				final.img = gemsSprite;
				break;
			case EmailsS.AttachmentType.BattleMoney:
				final.img = goldSprite;
				break;
			case EmailsS.AttachmentType.Energy:
				final.img = energySprite;
				break;
			case EmailsS.AttachmentType.Weapon:
				Equipment newWeapon = GameManager.instance.weapons.GetFromId(final.objectId);
				if (newWeapon != null)
				{
					final.img = newWeapon.Icon;
				}
				break;
			case EmailsS.AttachmentType.Shield:
				Equipment newShield = GameManager.instance.shields.GetFromId(final.objectId);
				if (newShield != null)
				{
					final.img = newShield.Icon;
				}
				break;
			case EmailsS.AttachmentType.Spirit:
				Spirit newSpirit = GameManager.instance.spirits.GetFromId(final.objectId);
				if (newSpirit != null)
				{
					final.img = newSpirit.GetFace();
				}
				break;
			case EmailsS.AttachmentType.Chest:
				Chest newChest = null;
				// An objectId below 1, for example 0, picks a chest by level from chestRange
				// instead of looking up a specific chest id.
				if (final.objectId < 1)
					newChest = GameManager.instance.chestRange.GetChestByLevel();
				else
					newChest = GameManager.instance.chests.GetFromId(final.objectId);

				if (newChest != null)
				{
					ChestSkin newChestSkin = GameManager.instance.chestSkins.GetFromId(newChest.skinId);

					if (newChestSkin != null)
					{
						final.img = newChestSkin.Skin;
					}
				}
				break;
			case EmailsS.AttachmentType.PassiveBonus:
				PassiveBonus newPassiveBonus = GameManager.instance.passiveBonuses.GetFromId(final.objectId);
				if (newPassiveBonus != null)
				{
					final.img = newPassiveBonus.icon;
				}
				break;
			case EmailsS.AttachmentType.ForgeScrap:
				final.img = forgeScrap;
				break;
			case EmailsS.AttachmentType.JinraiPerchemin:
				final.img = jinraiParchment;
				break;
			case EmailsS.AttachmentType.None:
				final.img = null;

				break;
			// Both rune types show the avatar of the spirit whose id is the objectId, while the
			// Spirit case shows its face.
			case EmailsS.AttachmentType.SpiritRune:
			case EmailsS.AttachmentType.Runes:
				Spirit newRuneSpirit = GameManager.instance.spirits.GetFromId(final.objectId);

				if (newRuneSpirit != null)
				{
					final.img = newRuneSpirit.GetAvatar();
				}
				break;
		}

		return final;
	}
}
