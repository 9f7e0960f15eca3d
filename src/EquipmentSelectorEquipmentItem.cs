/*
 * Draws and handles one equipment tile in the inventory. RefreshItem draws the rarity art, the set
 * border and the forge count. OnItemClick either toggles the recycle check in destroy mode or
 * opens the displayer, within the limits of the tutorial steps. OnEquipClick and TryEquip send
 * equipping through confirmation popups; EquipCallback charges the gems and then calls Equip,
 * which writes the weapon or shield id into the spirit records. Unequip gives the spirit its
 * default item back. Two fields are shared: spiritItem (when set, the tile counts as equipped) and
 * _lastSpiritItem (the target while a popup is open).
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class EquipmentSelectorEquipmentItem : MonoBehaviour
{
  	[HideInInspector]
  	public	EquipmentSelectorManager		equipmentManager;
  	[HideInInspector]
  	public	EquipmentSelectorEquipmentDisplayer	equipmentDisplayer;
  	[HideInInspector]
	public	UserEquipment		userEquipment;
	[HideInInspector]
	public	Equipment				equipment;
    [HideInInspector]
	public	EquipmentType			equipmentType;

    [Header( "Items Objects" )]
	public	Image				itemBackground;
	public	Image				equipmentImage;
	public	Image				equipmentBorder;
	public	Image				equipmentSetBorder;
	public	Text				forgeIndiceTxt;
	public	GameObject			selectedBorder;
	public 	GameObject			newGO;
	
	[Header( "Selection animation" )]
	public	Animator			selectionAnimator;


	/// <summary>
	/// When set, the equip button unequips instead, the recycle check can't be toggled, and forging
	/// unequips the item first.
	/// </summary>
	[HideInInspector]
	public	EquipmentSelectorSpiritListItem	spiritItem;
	/// <summary>
	/// Holds the chosen spirit while a confirmation popup is open. While it is set, OnItemClick
	/// won't toggle the destroy check.
	/// </summary>
	private EquipmentSelectorSpiritListItem	_lastSpiritItem;
	public 	CanvasGroup					selectionGroup;
	public	Image				borderCheck;
	public	Image				check;
	public	CanvasGroup					canvasGroup;

	/// <summary>
	/// Returns the highest iteratorForge entry over the item's stat IDs, or 0 for default items and
	/// empty arrays. For example, stat IDs 0 and 2 with entries {3,1,5} give 5. Every stat ID must
	/// be a valid index into the array.
	/// </summary>
	private int GetMaxStatForgeIndice( UserEquipment uE )
	{
		int mx = 0;

		if( uE.isDefault == false && uE.iteratorForge.Length > 0 )
		{
			List< StatModifierStruct >	statsEquipment = uE.statModifier.GetStatsStruct();

			for( int idx = 0 ; idx < statsEquipment.Count ; ++idx )
			{
				mx = Mathf.Max( uE.iteratorForge[ statsEquipment[ idx ].ID ], mx );
			}
		}
		return ( mx );
	}

	public void				RefreshItem( bool _Init = false )
	{
		// The rarity enum indexes the manager's sprite arrays, so each array needs one entry per
		// rarity value.
		itemBackground.sprite = equipmentManager.rarityBackgrounds[ ( int )userEquipment.rarity ];
		equipmentBorder.sprite = equipmentManager.rarityBorders[ ( int )userEquipment.rarity ];
		equipmentImage.sprite = equipment.Icon;

		EquipmentSet set = GameManager.instance.equipmentSets.GetEquipmentSet( userEquipment );
		
		if( equipmentSetBorder != null )
		{
			if ( set != null )
			{
				equipmentSetBorder.sprite = equipmentManager.raritySetBorders[ ( int )userEquipment.rarity ];
				equipmentSetBorder.enabled = true;
			}
			else
			{
				equipmentSetBorder.enabled = false;
			}
		}
		// Shows "+3" for three forges and nothing when the count is zero.
		forgeIndiceTxt.text = userEquipment.forgedCount > 0 ? "+" + userEquipment.forgedCount.ToSpaceString() : string.Empty;
		// The new badge never shows on default items.
		newGO.SetActive( userEquipment.IsNew && userEquipment.isDefault == false );
	}

    	public void		FragmentItem( Action<object, Exception, object> callback )
		{
			// Unequips first so that no spirit is left holding the item being removed.
			Unequip();
			equipmentManager.RemoveEquipment( equipmentType, this, callback );
		}
		
		public void		Unlink( bool unLinkAndEquip )
		{
			Unequip();
			
			if( unLinkAndEquip == true )
			{
				// When the argument is true, the link is cleared by setting the id to -1, which is
				// the value TryEquip reads as unlinked.
				userEquipment.LinkedSpiritId = -1;
			}
			
			equipmentManager.RefreshSpiritList();
			equipmentManager.RefreshEquipmentList();
		}
		
		/// <summary>
		/// Looks up the spirit that holds this item and puts its default weapon or shield back. If
		/// no spirit holds it, nothing happens and the callback is never called. spiritItem must be
		/// set whenever a spirit is found.
		/// </summary>
		public void		Unequip(Action callback = null)
		{
			UserSpirit spirit = GameManager.instance.userSpirits.GetFromEquipmentId(equipmentType, userEquipment.id);

			if (spirit != null)
			{
				if (equipmentType == EquipmentType.Weapon)
				{
					spirit.WeaponId =  GameManager.instance.userWeapons.GetDefault<UserEquipment>(GameManager.instance.userWeapons.list).id;
				}

				if (equipmentType == EquipmentType.Shield)
				{
					spirit.ShieldId =  GameManager.instance.userShields.GetDefault<UserEquipment>(GameManager.instance.userShields.list).id;
				}
				
				spiritItem.UpdateEquipment( equipmentType );
				StartCoroutine( equipmentManager.CloseEquipmentDisplayerAndUpdate( callback ) );

				SoundManager.PlayUI(SoundManager.UISounds.Unequip);
			}
		}
		
		public void		Equip( EquipmentSelectorSpiritListItem spiritItem )
		{
			switch( userEquipment.type )
			{
			case EquipmentType.Weapon:
				// Equipment no longer in the player's list closes the displayer and stops here.
				if( GameManager.instance.userWeapons.list.Contains( userEquipment ) == false )
				{
					equipmentDisplayer.Close();
					return;
				}
				break;
			case EquipmentType.Shield:
				if( GameManager.instance.userShields.list.Contains( userEquipment ) == false )
				{
					equipmentDisplayer.Close();
					return;
				}
				break;
			}

			if ( spiritItem != null )
			{
				// Both the list item's copy and the record from GetFromId get the new id. The
				// item's copy is then replaced by that record, so both hold the same data.
				UserSpirit toEquip = GameManager.instance.userSpirits.GetFromId( spiritItem.userSpirit.spiritId );
				
				if ( equipmentType == EquipmentType.Weapon )
				{
					spiritItem.userSpirit.SetWeaponId( userEquipment.id );
					toEquip.WeaponId = userEquipment.id;
				}
				else
				{
					spiritItem.userSpirit.SetShieldId( userEquipment.id );
					toEquip.ShieldId = userEquipment.id;
				}
				
				spiritItem.userSpirit = toEquip;
				userEquipment.LinkedSpiritId = spiritItem.userSpirit.spiritId;

				EquipmentSelectorEquipmentItem equipedItem;

				if( equipmentType == EquipmentType.Weapon )
					equipedItem = spiritItem.EquipedHammer;
				else
					equipedItem = spiritItem.EquipedShield;

				// This tile then takes its equipment, its data and its object name from the
				// spirit's equipped-slot item.
				userEquipment = equipedItem.userEquipment;
				equipment = equipedItem.equipment;
				this.name = equipedItem.equipment.Name;

				spiritItem.UpdateEquipment( equipmentType );
				StartCoroutine( equipmentManager.CloseEquipmentDisplayerAndUpdate() );
			}

			SoundManager.PlayUI( SoundManager.UISounds.Equip );

			equipmentManager.RefreshSpiritList();
			equipmentManager.RefreshEquipmentList();

			TutorialManager.TutorialNextStep( "OnWeaponEquiped" );
		}

		public void		OnItemClick()
		{
            if(TutorialManager.TutorialQuestion("Forge"))
            {
                // During the Forge tutorial, clicks do nothing at the ForgeClick and ForgeBar
                // steps.
                if(TutorialManager.CurrentTutorial.CurrentStep() == "ForgeClick" || TutorialManager.CurrentTutorial.CurrentStep() == "ForgeBar")
                {
                    Debug.Log("Block");
                    return;
                }
            }

            if(TutorialManager.CurrentTutorial != null)
            {
                Debug.Log("Current step "+TutorialManager.CurrentTutorial.CurrentStep());
            }
            

			// The destroy check toggles only for an unequipped, selectable tile with no popup
			// pending. In destroy mode, any other tile does nothing except advance the tutorial.
			if ( spiritItem == null && equipmentManager.destroyMode == true && selectionGroup.interactable == true && _lastSpiritItem == null )
			{
				check.enabled = !check.enabled;
				if(check.enabled == true)
					equipmentManager.SelectToDestroy( this );
				else
					equipmentManager.UnSelectToDestroy( this );
			}
			else if ( equipmentManager.destroyMode == false )
			{
				if ( TutorialManager.TutorialQuestion( "FirstArmoryTuto" ) )
				{
					if ( userEquipment.type == EquipmentType.Shield )
					{
						return;
					}

					// In the first armory tutorial, only weapons respond. Any click is allowed at
					// OnWeaponEquiped and ShowWeapon. At LinkWeapon only equipped tiles get
					// through, and every other step returns.
					if ( TutorialManager.CurrentTutorial.CurrentStep() != "OnWeaponEquiped" && TutorialManager.CurrentTutorial.CurrentStep() != "ShowWeapon" )
					{
						if ( TutorialManager.CurrentTutorial.CurrentStep() == "LinkWeapon" && spiritItem == null )
						{
							return;
						}

						if ( TutorialManager.CurrentTutorial.CurrentStep() != "LinkWeapon" )
						{
							return;
						}
					}
				}

				selectedBorder.SetActive(true);
				equipmentDisplayer.DisplayEquipment(this);
				// OnItemUnselected removes both handlers, so the border clears once on the first
				// switch or close.
				equipmentDisplayer.Switched += OnItemUnselected;
				equipmentDisplayer.Closed += OnItemUnselected;
				newGO.SetActive(false);
			}

			TutorialManager.TutorialNextStep("OnWeaponClick");
		}

		private void	OnItemUnselected()
		{
			selectedBorder.SetActive(false);

			equipmentDisplayer.Switched -= OnItemUnselected;
			equipmentDisplayer.Closed -= OnItemUnselected;
		}

		public void		AnimateSelection()
		{
			selectedBorder.SetActive(true);
			selectionAnimator.SetTrigger("Start");
		}

		public void		CancelSelectionAnimation()
		{
			selectedBorder.SetActive(false);
			selectionAnimator.SetTrigger("Stop");
		}

		public void		OnManageClick()
		{
			if (TutorialManager.TutorialQuestion("BlockEquipmentManage") == true)
			{
				return;
			}

			var pop		= PopUpManager.Instance.Show(PopUpManager.PopUpType.EquipmentManagement, string.Empty, string.Empty, string.Empty, null, null) as PopupEquipmentManage;
			pop.Display(this);
			pop.OnExchange += ManageCallBack;
		}

		public void		OnEquipClick()
		{
			// Refreshes here only when the action finished at once. The spirit-picking path
			// refreshes later through Equip.
			bool actionDone = false;

			if ( spiritItem == null )
			{
				// An open spirit displayer supplies the target directly. Otherwise the manager
				// asks for a spirit and then calls TryEquip.
				if ( equipmentManager.spiritEquipmentDisplayer.gameObject.activeInHierarchy == true )
				{
					TryEquip( equipmentManager.spiritEquipmentDisplayer.DisplayedEquipment.spiritItem );
					actionDone = true;
				}
				else
				{
					equipmentManager.EquipSpirit( this, TryEquip );
				}
			}
			else if( spiritItem != null )
			{
				equipmentManager.spiritEquipmentDisplayer.DisplayedEquipment.Unequip();
				actionDone = true;
			}

			if ( actionDone == true )
			{
				equipmentManager.RefreshSpiritList();
				equipmentManager.RefreshEquipmentList();
			}
		}
		
		/// <summary>
		/// An unlinked item (id below 0) gets the simple popup. An item linked to this same spirit
		/// equips at once. One linked to another spirit gets the linked popup. For example, a link
		/// id of 7 on spirit 7 skips the popup.
		/// </summary>
		private void	TryEquip( EquipmentSelectorSpiritListItem spiritItem )
		{
            TutorialManager.TutorialNextStep("OnWeaponEquipClick");

			if( spiritItem != null )
			{
				if ( userEquipment.LinkedSpiritId < 0 )
				{
					var pop		= PopUpManager.Instance.Show(PopUpManager.PopUpType.EquipSimple, string.Empty, string.Empty, string.Empty, null, null) as PopupUnequip;
					pop._isLink = false;
					pop.Display( this );
					_lastSpiritItem = spiritItem;
					pop.OnExchange += EquipCallback;
				}
				else if( userEquipment.LinkedSpiritId == spiritItem.userSpirit.spiritId )
				{
					Equip( spiritItem );
				}
				else
				{
					var pop		= PopUpManager.Instance.Show(PopUpManager.PopUpType.EquipLinked, string.Empty, string.Empty, string.Empty, null, null) as PopupUnequip;
					pop._isLink = true;
					pop.Display(this);
					_lastSpiritItem = spiritItem;
					pop.OnExchange += EquipCallback;
				}
			}
		}


		/// <summary>
		/// Success takes the price from gems and plays the gem animation. Failure only logs.
		/// </summary>
		public void ManageCallBack(bool success, int sellingPrice)
		{
			if(success == true)
			{
				GameManager.instance.playerProfil.user.gems -= sellingPrice;
				equipmentManager.gemsAnim.Remove(sellingPrice);
			}
			else
			{
				Debug.Log("Need more Gold call Shop");
            }

        }

        /// <summary>
        /// Gems are charged before Equip runs. The pending spirit is cleared afterward, which lets
        /// destroy-mode toggling work again.
        /// </summary>
        public void EquipCallback(bool success, int sellingPrice)
        {
            if (success == true)
			{
				GameManager.instance.playerProfil.user.gems -= sellingPrice;
				equipmentManager.gemsAnim.Remove(sellingPrice);
				Equip(_lastSpiritItem);
				_lastSpiritItem = null;
			}
            else
			{
				Debug.Log("Need more gems call Shop");
            }
        }

        /// <summary>
        /// Adds the recycle scrap value to the resources, then commits the profile tagged with
        /// ForgeScrap.
        /// </summary>
        public void OnFragmentSucess()
        {
            RessourcesMgr.instance.forgeScrap.Provision(GetCompoByRecycle());
			GameManager.instance.playerProfil.Commit(new object[]{new []{UpdateTag.ForgeScrap}, true}, null, null, true);
        }

		public int GetCompoByRecycle()
		{
			float valueFloat = 1.0f;
			// The value comes from userShields.forgeCost for every equipment type and is rounded
			// up, so 12.2 becomes 13.
			valueFloat = GameManager.instance.userShields.forgeCost.Evaluate(userEquipment.rarity, userEquipment.forgedCount);
			return Mathf.CeilToInt(valueFloat);
		}

		public void SetDestroyMode( bool destroyMode )
		{
 			// Only link ids above zero are looked up. A tile whose linked spirit still holds it in
 			// the matching slot is dimmed to half alpha and shown without the check border.
 			if( userEquipment.LinkedSpiritId > 0 && destroyMode == true )
			{				
				UserSpirit		spirit = GameManager.instance.userSpirits.GetFromId( userEquipment.LinkedSpiritId );

				if( spirit == null )
				{
					SetDestroyModeDisplay( destroyMode, false);
					return;
				}
				
				int				equipmentId = userEquipment.type == EquipmentType.Weapon ? spirit.WeaponId : spirit.ShieldId;

				if ( userEquipment.id == equipmentId )
				{
					SetDestroyModeDisplay( false, true );
				}
				else
				{
					SetDestroyModeDisplay( destroyMode, false );
				}
			}
			else
			{
				SetDestroyModeDisplay( destroyMode, false );
			}
		}
		
		private void	SetDestroyModeDisplay( bool destroyMode, bool setAlpha )
		{
			canvasGroup.alpha = setAlpha ? 0.5f : 1.0f;
			check.enabled = false;
			borderCheck.enabled = destroyMode;

			if ( destroyMode == false )
			{
				ReleaseSelection();
			}
		}

		/// <summary>
		/// Tiles that are already checked stay interactive so that they can still be unchecked.
		/// </summary>
		public void		BlockSelection()
		{
			if ( selectionGroup != null && check.isActiveAndEnabled == false )
			{
				selectionGroup.interactable = false;
				selectionGroup.alpha = 0.6f;
			}
		}

		public void		ReleaseSelection()
		{
			if ( selectionGroup != null )
			{
				selectionGroup.interactable = true;
				selectionGroup.alpha = 1.0f;
			}
		}

		public void		Disable()
		{
			if ( canvasGroup != null )
			{
				// SetDestroyMode resets alpha to 1 first, and the 0.6 set below then overrides it,
				// so this order matters.
				SetDestroyMode( false );
				canvasGroup.blocksRaycasts = false;
				canvasGroup.interactable = false;
				canvasGroup.alpha = 0.6f;
			}
		}

		public void		Enable()
		{
			if ( canvasGroup != null )
			{
				canvasGroup.blocksRaycasts = true;
				canvasGroup.interactable = true;
				canvasGroup.alpha = 1.0f;
			}
		}

		/// <summary>
		/// Unsubscribes so that the displayer no longer calls into a destroyed tile. Removing a
		/// handler that was never added has no effect.
		/// </summary>
		void	OnDestroy()
		{
			equipmentDisplayer.Switched -= OnItemUnselected;
			equipmentDisplayer.Closed -= OnItemUnselected;
		}
}
