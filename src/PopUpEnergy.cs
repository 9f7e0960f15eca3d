// Missing game type, written from its callers: the "no more energy" popup; a rewarded ad gives one energy back (then the
// refill callback runs), or the player goes to the shop when allowed.
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class PopUpEnergy : PopUpInfo
{
	public delegate void OnEnergyRefill();

	[NonSerialized]
	public OnEnergyRefill OnEnergyRefillImpl;
	[NonSerialized]
	public bool allowGoToShop = true;

	public Button shopButton;

	void Start()
	{
		shopButton.interactable = allowGoToShop;
	}

	/// The "watch an ad" button.
	public void OnWatchAdClick()
	{
		Advertisement.Initialize("YOUR_ADS_GAME_ID");
		if (Advertisement.IsReady("rewardedVideo"))
			Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = OnAdResult });
		else
			Hide();
	}

	private void OnAdResult(ShowResult result)
	{
		if (result == ShowResult.Finished && EnergyMgr.instance != null)
			EnergyMgr.instance.AddEnergy(1, OnEnergyAdded);
		else
			Hide();
	}

	private void OnEnergyAdded(object obj, Exception error, object userState)
	{
		Hide();
		if (error == null && OnEnergyRefillImpl != null)
			OnEnergyRefillImpl();
	}

	/// The "shop" button.
	public void OnGoToShopClick()
	{
		Hide();
		if (allowGoToShop && MenusNavigator.IsPresent())
		{
			MenusNavigator.ChangeStateStatic(MenuHolder.Menus.Shop);
			ShopManager.RequestGemsTab();
		}
	}
}
