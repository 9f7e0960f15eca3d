	/*
	 * Fills a reward item view in one of two modes. SetDescription shows the generic panel for
	 * runes, passive bonuses or parchment. SetEquipmentDescription shows the equipment panel for
	 * weapons and shields: the main stat, a badge when that stat equals the top of its rarity
	 * range, and a coloured arrow comparing it with the gear the player's main spirit has
	 * equipped. Each call switches both panels and turns off the rune background, so the same view
	 * can be reused for successive items.
	 */
	using UnityEngine;
	using UnityEngine.UI;

	public class MachineItemDescription : MonoBehaviour
	{
        [Header("General Description")]
        public Image icon;

		[Header ("Equipment Description")]
		public Image borderIcon;
	    public Text equipmentNameTxt;
        public GameObject equipmentPanel;
	    public Text mainStatTxt;
        public Text powerTxt;
   	    public Image arrowImg;
        public Text powerDifferenceTxt;
        public GameObject maxPowerObj;
        Equipment _refEquipment;
        UserEquipment _lootedEquipment;
      
        [Header("Other Description")]
        public GameObject descriptionPanel;
        public Text itemNameTxt;
        public Text descriptionTxt;

        public Image spiritRuneBg;
        Sprite _baseIconBg;
      
        public void SetDescription(Chest.ChestItemTypes chestItemType, object itemValue)
        {
            // Hiding the equipment panel and resetting the border to white undo what an earlier
            // SetEquipmentDescription call left behind.
            descriptionPanel.SetActive(true);
            equipmentPanel.SetActive(false);

            borderIcon.color = Color.white;
            spiritRuneBg.enabled = false;
            // itemValue must match the case: a SpiritRune for runes and a PassiveBonus for
            // bonuses, otherwise the cast throws InvalidCastException. Any other type changes
            // neither the icon nor the texts, so they keep the previous item's values.
            switch(chestItemType)
            {
                case Chest.ChestItemTypes.SpiritRunes:
                    SpiritRune runes = (SpiritRune)itemValue;
                    Spirit spirit = GameManager.instance.spirits.GetFromId(runes.id);
                    // If no spirit has the rune's id, the icon keeps its previous sprite and the
                    // name is just the translated prefix followed by a space.
                    if(spirit != null)
                    {
                        icon.sprite = spirit.GetAvatar();
                    }
                    spiritRuneBg.enabled = true;
                    itemNameTxt.text = TranslationManager.GetTranslationStatic("Runes", "Currency") + " " + (spirit != null ? spirit.name : "");
                    descriptionTxt.text = TranslationManager.GetTranslationStatic("RunesDescription", "Currency");
                    break;

                case Chest.ChestItemTypes.PassiveBonus:
                    PassiveBonus bonus = (PassiveBonus)itemValue;
                    icon.sprite = bonus.icon;
                    itemNameTxt.text = bonus.GetTranslatedName();
                    descriptionTxt.text = bonus.GetTranslatedDescription();
                    break;

                case Chest.ChestItemTypes.JinraiParchment:
                    icon.sprite = GameManager.instance.currencies.GetIcon(Currencies.Currency.JinraiParchment);
                    itemNameTxt.text = TranslationManager.GetTranslationStatic("JinraiParchment", "Currency");
                    descriptionTxt.text = TranslationManager.GetTranslationStatic("JinraiParchmentDescription", "Currency");
                    break;
            }
        }
        
        public void SetEquipmentDescription(Chest.ChestItemTypes chestItemType, UserEquipment userEquipment, Equipment equipment)
        {
            equipmentPanel.SetActive(true);
            descriptionPanel.SetActive(false);

            spiritRuneBg.enabled = false;

            icon.sprite = equipment.Icon;
            equipmentNameTxt.text = equipment.Name;
            // The rarity's integer value indexes rarityColors, so that list needs an entry at
            // every rarity's value.
            borderIcon.color = GameManager.instance.rarityColors.list[(int)userEquipment.rarity];
            int power = 0;
            switch(chestItemType)
            {
                case Chest.ChestItemTypes.Weapon:
                    mainStatTxt.text = TranslationManager.GetTranslationStatic("Attack", "Stats");
                    powerTxt.text = userEquipment.statModifier.atkModifier.ToString();
                    // The badge shows only when the attack modifier equals maxRange for this
                    // equipment type and rarity. For example, with a range topping at 20, a
                    // modifier of 20 shows it and 19 hides it.
                    maxPowerObj.SetActive(GameManager.instance.weapons.stats.GetModifierRange(equipment.equipmentType, userEquipment.rarity, StatModifier.ModifierType.Attack).maxRange == userEquipment.statModifier.atkModifier);
                    power = GetWeaponPowerDifferences(userEquipment);
                    break;

                case Chest.ChestItemTypes.Shield:
                    mainStatTxt.text = TranslationManager.GetTranslationStatic("Defense", "Stats");
                    powerTxt.text = userEquipment.statModifier.defModifier.ToString();
                    maxPowerObj.SetActive(GameManager.instance.weapons.stats.GetModifierRange(equipment.equipmentType, userEquipment.rarity, StatModifier.ModifierType.Defense).maxRange == userEquipment.statModifier.defModifier);
                    power = GetShieldPowerDifferences(userEquipment);
                    break;
            }

            // For types other than Weapon and Shield, power stays 0, so the arrow and difference
            // text are hidden while the stat texts keep their old values.
            if (power != 0)
            {
                arrowImg.gameObject.SetActive(true);
                powerDifferenceTxt.gameObject.SetActive(true);

                if (power > 0)
                {
                    arrowImg.color = powerDifferenceTxt.color = Color.green;                  
                    arrowImg.transform.localScale = arrowImg.transform.localScale.Abs();
                    powerDifferenceTxt.text = power.ToSpaceString();
                }
                else
                {
                    // A drop is shown in red, with the arrow's y scale negated and the magnitude
                    // as text. For example, a new weapon at 12 attack against an equipped 15 gives
                    // -3, shown as 3.
                    arrowImg.color = powerDifferenceTxt.color = Color.red;
                    Vector3 tmpScale = arrowImg.transform.localScale.Abs();
                    arrowImg.transform.localScale = new Vector3(tmpScale.x, -tmpScale.y, tmpScale.z);
                    powerDifferenceTxt.text = Mathf.Abs(power).ToSpaceString();
                }
            }
            else
            {
               arrowImg.gameObject.SetActive(false);
               powerDifferenceTxt.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Compares with the weapon of the user spirit whose spiritId matches the profile's
        /// spiritId. It returns 0 when that spirit or its weapon is not found, so no arrow is
        /// shown.
        /// </summary>
        public int GetWeaponPowerDifferences(UserEquipment userWeapon)
        {
            int mainSpiritPowerDifference = 0;
            UserSpirit UsMainSpirit = GameManager.instance.userSpirits.list.Find((UserSpirit uS) => uS.spiritId == GameManager.instance.playerProfil.user.spiritId);
            if (UsMainSpirit != null)
            {
                UserEquipment effectivWeapon = GameManager.instance.userWeapons.list.Find((UserEquipment uW) => uW.id == UsMainSpirit.WeaponId);
                if (effectivWeapon != null)
                {
                    mainSpiritPowerDifference = userWeapon.statModifier.atkModifier - effectivWeapon.statModifier.atkModifier;
                }
            }
            return mainSpiritPowerDifference;
        }

        /// <summary>
        /// Uses the same lookup as the weapon version, but with the spirit's ShieldId, the shield
        /// list and defense modifiers.
        /// </summary>
        public int GetShieldPowerDifferences(UserEquipment userWeapon)
        {
            int mainSpiritPowerDifference = 0;
            UserSpirit UsMainSpirit = GameManager.instance.userSpirits.list.Find((UserSpirit uS) => uS.spiritId == GameManager.instance.playerProfil.user.spiritId);
            if (UsMainSpirit != null)
            {
                UserEquipment effectiveShield = GameManager.instance.userShields.list.Find((UserEquipment uW) => uW.id == UsMainSpirit.ShieldId);
                if (effectiveShield != null)
                {
                    mainSpiritPowerDifference = userWeapon.statModifier.defModifier - effectiveShield.statModifier.defModifier;
                }
            }
            return mainSpiritPowerDifference;
        }
    }
