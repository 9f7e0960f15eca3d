/*
 * Base popup for selling or exchanging that holds a price and announces exchanges through the
 * OnExchange event. SetSellingPrice stores the price and writes it with an x prefix, in red when
 * the player's battle points fall short. The parameterless Exchange raises the event with the
 * stored price and destroys the popup. The three-argument overload only raises the event and is
 * used by the derived purchase popups. Display fills the shared equipment description, including
 * the avatar of the spirit the equipment is linked to.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpSell : PopUpInfo
{
    #region Internal Classes

    [System.Serializable]
    public struct EquipmentDescription
    {
        public Image equipmentIcon;
        public Image equipmentBorder;
        public Text equipmentName;
        public GameObject equipmentAvatarObject;
        public Image equipmentAvatar;
        public EquipmentSelectorEquipmentItem item;
    }

    #endregion

    #region Delegates

    /// <summary>
    /// Signature for OnExchange subscribers; sellingPrice is the amount the popup reports for the
    /// exchange.
    /// </summary>
    public delegate void ExchangeHandler(bool success, int sellingPrice);

    #endregion

    #region Events

    public event ExchangeHandler OnExchange;

    #endregion

    #region Public Variables

    public Text itemPrice = null;
	
    #endregion

    #region Protected Variables

    /// <summary>
    /// -1 means no price is set; the parameterless Exchange does nothing until a price of 0 or more
    /// is stored.
    /// </summary>
    protected int _sellingPrice = -1;

    #endregion

    #region Public Variables

    public EquipmentDescription equipmentDescription;
    public bool isEquipment = false;

	#endregion

    #region Configuration

    public void SetSellingPrice(int sellingPrice)
	{
		_sellingPrice = sellingPrice;
		if (itemPrice != null)
		{
			itemPrice.text = "x";
			// Example: 50 battle points and a price of 80 give the text x followed by 80 inside a
			// red colour tag.
			if (GameManager.instance.playerProfil.user.battlePoint < sellingPrice)
				itemPrice.text += "<color=#cc0000>" + _sellingPrice.ToString() + "</color>";
			else
				itemPrice.text += _sellingPrice.ToString();
		}
	}

	#endregion

	#region User Entries

	public void Exchange()
	{
		if (_sellingPrice >= 0)
		{
			if (OnExchange != null)
				OnExchange(true, _sellingPrice);
			Destroy(gameObject);
		}
	}

    public void Exchange(bool success, int sellingPrice, bool forceExchange = false)
    {
        // Negative prices are dropped unless forceExchange is true, and the event is raised only
        // when it has subscribers.
        if (sellingPrice >= 0 || forceExchange)
        {
            if (OnExchange != null)
                OnExchange(success, sellingPrice);
        }
    }

	#endregion

    #region Public Functions

    public virtual void Display(EquipmentSelectorEquipmentItem equipmentItem)
    {
        isEquipment                             = true;
        equipmentDescription.equipmentIcon.sprite     = equipmentItem.equipment.Icon;
        equipmentDescription.equipmentBorder.sprite   = equipmentItem.equipmentBorder.sprite;
        equipmentDescription.equipmentBorder.color    = Color.white;
        equipmentDescription.equipmentName.text       = equipmentItem.equipment.name;

        //Equipped Equipment check
        Spirit spirit = GameManager.instance.spirits.GetFromId(equipmentItem.userEquipment.LinkedSpiritId);
        if (spirit != null)
        {
            equipmentDescription.equipmentAvatarObject.SetActive(true);

            // After SetActive(true), activeInHierarchy is still false under an inactive parent,
            // and then the avatar sprite is left unchanged.
            if (equipmentDescription.equipmentAvatarObject.activeInHierarchy)
                equipmentDescription.equipmentAvatar.sprite = spirit.GetAvatar();
        }
        else
        {
            equipmentDescription.equipmentAvatarObject.SetActive(false);
        }    

        equipmentDescription.item = equipmentItem;
    }

    #endregion
}
