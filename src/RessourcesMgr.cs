/*
 * Holds the header's resource displays and routes "get more" buttons. Gems open the shop's gem
 * tab, loading the Main Menu scene first when no MenusNavigator is present. Energy shows an
 * energy-empty popup, and parchments and runes open the gambling machine. Every action returns
 * early while a tutorial is present. Awake publishes the static instance and OnDestroy clears it,
 * so SelectResource does nothing without one.
 */
using UnityEngine;


public class RessourcesMgr : MonoBehaviour 
{
	public static RessourcesMgr instance;
	
	public RessourcesDisplay	medals, gems, energy, jinraiParchment, spiritRune,forgeScrap;
	
	void Awake()
	{
		instance = this;
	}
	
	public void GetMoreGems()
	{
        StaticGetMoreGems();
	}
    
    public static void StaticGetMoreGems()
    {
        if (TutorialManager.IsPresent)
            return;

        if (MenusNavigator.IsPresent())
        {
			// The state change is forced only when the shop is not already current; the gems tab
			// is requested either way.
			if (MenusNavigator.GetCurrentStateStatic() != MenuHolder.Menus.Shop) 
                MenusNavigator.ChangeStateForceSync(MenuHolder.Menus.Shop);
			
            ShopManager.RequestGemsTab(null);

        }
        else
        {
            // Here the shop switch and gems tab request run in the load callback, after Main Menu
            // has loaded.
            SceneLoader.LoadSceneStatic("Main Menu", (userState) =>
                {
					MenusNavigator.ChangeStateForceSync(MenuHolder.Menus.Shop);
                    ShopManager.RequestGemsTab(null);
                }, 0.1f, null);
        }
    }
	
	public void GetMoreEnergy()
	{
		if(TutorialManager.IsPresent)
			return;
		
		if(PopUpManager.Instance == null)
		{
			Debug.LogError("RessourcesMgr::GetMoreEnergy :PopUpManager not found...");
			return;
		}
		
		PopUpManager.Instance.Show(PopUpManager.PopUpType.EnergyEmpty, TranslationManager.GetTranslationStatic("MoreEnergyMessage", "Arena"), TranslationManager.GetTranslationStatic("MoreEnergyTitle", "Arena"), string.Empty, null, null);
	}


    public void GetMoreParchments()
    {
        if (TutorialManager.IsPresent)
            return;

        MenusNavigator.ChangeStateStatic(MenuHolder.Menus.GamblingMachine);
    }
    
    public void GetMoreRunes()
    {
        if (TutorialManager.IsPresent)
            return;

        MenusNavigator.ChangeStateStatic(MenuHolder.Menus.GamblingMachine);
    }
	
	public static void SelectResource(RessourcesDisplay.RessourceType _Type)
	{
		if(instance == null)
			return;
		
		// Only the medals and parchment displays are toggled: the one matching _Type is shown and
		// the other hidden, so any other type hides both.
		instance.medals.gameObject.SetActive(_Type == RessourcesDisplay.RessourceType.BattlePoint);
		instance.jinraiParchment.gameObject.SetActive(_Type == RessourcesDisplay.RessourceType.JinraiParchment);
	}
	
	void OnDestroy()
	{
		instance = null;
	}
}
