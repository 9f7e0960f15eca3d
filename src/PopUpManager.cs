// Missing game type, written from its callers: shows the popups. Each popup type has a template (a prefab in Unity; here a
// child object the engine fills like any serialized reference, kept inactive); Show clones it into the scene (under the named
// canvas if any), sets its texts and returns it. A clone dies with its scene, as a scene object does.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PopUpManager : MonoBehaviour
{
	public enum PopUpType
	{
		Chest,
		EnergyEmpty,
		EquipLinked,
		EquipSimple,
		EquipmentManagement,
		Forge,
		FriendLimit,
		GoToGambling,
		Information,
		InventoryFull,
		JinraiPurchase,
		LoadBar,
		MultipleSelector,
		PlayerDisconnected,
		Scrollable,
		Sell,
		ShopConfirmPurchase,
		UseRessources,
		YesNo
	}

	/// Plays the end of a popup's "Hide" animation: the animation event that lets the popup go.
	public class HideEnd : StateMachineBehaviour
	{
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			PopUp popUp = animator.GetComponent<PopUp>();
			if (popUp != null) popUp.CanDestroy();
		}
	}

	public static PopUpManager Instance;

	[Header("Templates")]
	public PopUpChest chest;
	public PopUpEnergy energyEmpty;
	public PopupUnequip equipLinked;
	public PopupUnequip equipSimple;
	public PopupEquipmentManage equipmentManagement;
	public PopUpForge forge;
	public PopUpInfo friendLimit;
	public PopUpGoToGambling goToGambling;
	public PopUpInfo information;
	public PopUpMailInventoryFull inventoryFull;
	public PopUpJinraiPurchase jinraiPurchase;
	public PopUpInfo loadBar;
	public PopUpMultipleSelector multipleSelector;
	public PopUpInfo playerDisconnected;
	public PopUpScrollable scrollable;
	public PopUpSell sell;
	public PopUpShopConfirmPurchase shopConfirmPurchase;
	public PopUpUseRessources useRessources;
	// The fight scene's UseRessources popup: continue the fight for energy.
	public PopUpContinue continueFight;
	public PopUpYesNo yesNo;

	[NonSerialized]
	public PopUp currentPopUp;

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);

		foreach (PopUpType type in Enum.GetValues(typeof(PopUpType)))
			PrepareTemplate(GetTemplate(type));
		PrepareTemplate(continueFight);
	}

	void PrepareTemplate(PopUp template)
	{
		if (template == null) return;

		template.gameObject.SetActive(false);
		Animator animator = template.GetComponent<Animator>();
		if (animator == null) animator = template.gameObject.AddComponent<Animator>();
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;   // a popup also opens and closes while the clock is stopped (a lost opponent)
		animator.AddBehaviour(ScriptableObject.CreateInstance<HideEnd>(), "Hide");
	}

	PopUp GetTemplate(PopUpType type)
	{
		switch (type)
		{
			case PopUpType.Chest: return chest;
			case PopUpType.EnergyEmpty: return energyEmpty;
			case PopUpType.EquipLinked: return equipLinked;
			case PopUpType.EquipSimple: return equipSimple;
			case PopUpType.EquipmentManagement: return equipmentManagement;
			case PopUpType.Forge: return forge;
			case PopUpType.FriendLimit: return friendLimit;
			case PopUpType.GoToGambling: return goToGambling;
			case PopUpType.Information: return information;
			case PopUpType.InventoryFull: return inventoryFull;
			case PopUpType.JinraiPurchase: return jinraiPurchase;
			case PopUpType.LoadBar: return loadBar;
			case PopUpType.MultipleSelector: return multipleSelector;
			case PopUpType.PlayerDisconnected: return playerDisconnected;
			case PopUpType.Scrollable: return scrollable;
			case PopUpType.Sell: return sell;
			case PopUpType.ShopConfirmPurchase: return shopConfirmPurchase;
			case PopUpType.UseRessources:
				return SceneManager.GetActiveScene().name == "SystemFight" ? continueFight : useRessources;
			case PopUpType.YesNo: return yesNo;
		}
		return null;
	}

	/// Shows a popup of that type: message and title go to a PopUpInfo's texts, canvas names the object to show it under.
	public PopUp Show(PopUpType type, string message = "", string title = "", string canvas = "", Action closeCallback = null, object userState = null)
	{
		PopUp template = GetTemplate(type);
		if (template == null)
		{
			Debug.LogError("PopUpManager::Show : no popup of type " + type);
			return null;
		}

		GameObject parent = string.IsNullOrEmpty(canvas) ? null : GameObject.Find(canvas);
		PopUp popUp = parent != null ? Instantiate(template, parent.transform) : Instantiate(template);
		popUp.name = type.ToString();

		PopUpInfo info = popUp as PopUpInfo;
		if (info != null)
		{
			if (info.message != null) info.message.text = message;
			if (info.title != null) info.title.text = title;
			info.userState = userState;
		}
		if (closeCallback != null)
			popUp.SetCloseCallBack(closeCallback);

		popUp.gameObject.SetActive(true);
		currentPopUp = popUp;
		return popUp;
	}

	public void CloseCurrenPopUp()
	{
		if (currentPopUp != null)
			currentPopUp.Hide();
	}
}
