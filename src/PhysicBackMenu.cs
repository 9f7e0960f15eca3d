/*
 * Back-key trigger allowed when no popup is current, when the current popup is inactive, or when
 * this trigger is marked as belonging to a popup.
 */
using UnityEngine;

public class PhysicBackMenu : ButtonKeyTrigger {

    public bool isPopup = false;

    protected override bool AdditionalCheckMethod()
    {
        return (PopUpManager.Instance.currentPopUp == null
            || !PopUpManager.Instance.currentPopUp.gameObject.activeInHierarchy
            || (PopUpManager.Instance.currentPopUp.gameObject.activeInHierarchy && isPopup));
    }
}
