/*
 * Locks one of the three symbols on the panel, picked at random but never the last chosen one.
 * Init rolls the success chance once. Execute locks a symbol only while player 1 last used the
 * handicap and the roll succeeded; otherwise it installs UnlockSymbolNormal, which sets every
 * symbol back to Normal.
 */
using UnityEngine;

public class UnlockSymbolHandicap : IHandicap {
	private bool success;
	private int _duration;

	public UnlockSymbolHandicap (){}

	// Methodes
	public bool Init(string[] parameters, int duration, Player player){
		float paramF = 0;
		if(float.TryParse(parameters[0], out paramF)){
			success =  Random.Range (0, 100) < paramF;
			if (!success) {
				HandicapMgr.Instance.ThrowFail (player);
			}
		}else{
			Debug.LogError("UnlockSymbolHandicap:Init: Can't parse \""+ parameters[0] + "\" to float...");
		}
		_duration = duration;
		return success;
	}

	public object[] Execute(object[] parameters, Handicapable currentObject){
		Player lastPlayerUsedHandicap;
		currentObject.GetLastPlayerHandicap("UnlockSymbolHandicap", out lastPlayerUsedHandicap);

		if (lastPlayerUsedHandicap == Player.Player1 && success) {
			SymbolPanelAnimation.SymbolObjects[] SymbolObjects = (currentObject as SymbolPanelAnimation).symbolObjects;

			int symbolIndex = Random.Range(0, 3);

			// The last chosen symbol becomes a zero-based index: values 1 to 3 become 0 to 2, and
			// 0 becomes 2.
			int symbolIndexGo = (int)(currentObject as SymbolPanelAnimation).LastChoosenSymbol;
			if (symbolIndexGo == 0) {
				symbolIndexGo = 3;
			}
			symbolIndexGo--;

			// On a clash the index moves to the next symbol and wraps through %3: a last choice of
			// 3 with a roll of 2 gives 3, so symbol 0 is locked.
			if(symbolIndexGo == symbolIndex){
				symbolIndex++;
			}

			SymbolObjects[0].animator.SetTrigger (symbolIndex %3  == 0 ? "Locked" : "Normal");
			SymbolObjects[1].animator.SetTrigger (symbolIndex %3  == 1 ? "Locked" : "Normal");
			SymbolObjects[2].animator.SetTrigger (symbolIndex %3  == 2 ? "Locked" : "Normal");
		} else {
			(currentObject as SymbolPanelAnimation).unlockSymbol = new UnlockSymbolNormal ();
			(currentObject as SymbolPanelAnimation).unlockSymbol.Execute (parameters, currentObject);
		}
		return null;
	}

	public string GetDescription(){
		string description = TranslationManager.GetTranslationStatic ("UnlockSymbolHandicap", "HandicapDescription");
		return description;
	}
}

/// <summary>
/// Clears any lock by setting the Normal trigger on all three symbol animators.
/// </summary>
public class UnlockSymbolNormal : IHandicap {
	public UnlockSymbolNormal (){}

	// Methodes
	public bool Init(string[] parameters, int duration, Player player){
		return true;
	}

	public object[] Execute(object[] parameters, Handicapable currentObject){
		SymbolPanelAnimation.SymbolObjects[] SymbolObjects = (currentObject as SymbolPanelAnimation).symbolObjects;

		SymbolObjects[0].animator.SetTrigger ("Normal");
		SymbolObjects[1].animator.SetTrigger ("Normal");
		SymbolObjects[2].animator.SetTrigger ("Normal");

		return null;
	}

	public string GetDescription(){
		return string.Empty;
	}
}
