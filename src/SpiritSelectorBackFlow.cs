/*
 * Routes a back action by the name of the screen it came from. Closing an equipment or jinrai
 * panel returns the spirit selector to its previous state, and the details screen returns to the
 * spirit list. The list hands back to the menu navigator, and unknown names do nothing.
 */
using UnityEngine;

public class SpiritSelectorBackFlow : MonoBehaviour
{
    public SceneLoader sceneLoader;
    public MenusNavigator navigator;

    public void Back(string _From)
        {
        switch (_From)
        {
            case "EquipmentManager":
                EquipmentSelectorManager.RequestClose();
                SpiritSelectorManager.RequestChangeStateToPrevious();
                break;
            case "SpiritDetails":
                SpiritSelectorManager.RequestChangeState(SpiritSelectorManager.SpiritSelectorState.eSpiritList);
                break;
            case "SpiritList":
                navigator.ChangeToPreviousState();
                break;
            case "JinraiManager":
                JinraiSelectorManager.RequestClose();
                SpiritSelectorManager.RequestChangeStateToPrevious();
                break;
        }
    }
}
