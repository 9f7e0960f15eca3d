/*
 * Swaps a chosen symbol for another at random. Init rolls a percentage chance once, and Execute
 * replaces the symbol only while player 1 last used the handicap and that roll succeeded.
 */
using UnityEngine;

public class SwitchSymbolHandicap : IHandicap {
	private bool success;
	private int _duration;

	public SwitchSymbolHandicap (){
	}

	// Methodes
	public bool Init(string[] parameters, int duration, Player player){
		float paramF = 0;
		if(float.TryParse(parameters[0], out paramF)){
			// Random.Range on ints yields 0 to 99, so a value of 30 succeeds on 30 of 100 rolls.
			// An unparsable value leaves success false and calls no ThrowFail.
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
		Symbol.SymbolType symbolType = (Symbol.SymbolType)(int)parameters[0];
		Player lastPlayerUsedHandicap;
		currentObject.GetLastPlayerHandicap("SwitchSymbolHandicap", out lastPlayerUsedHandicap);

		// Symbol types 1 to 3 minus the current one leave two choices, so 2 yields 1 or 3.
		// Otherwise SwitchSymbolNormal takes over and the symbol is returned unchanged.
		if (lastPlayerUsedHandicap == Player.Player1 && success) {
			Symbol.SymbolType[] possibilities = new Symbol.SymbolType[2];
			int index = 0;
			for (int i = 1; i <= 3; i++) {
				if (i != (int)symbolType) {
					possibilities [index] = (Symbol.SymbolType)i;
					index++;
				}
			}
			symbolType = possibilities [Random.Range (0, 2)];
		} else {
			(currentObject as SymbolPanelAnimation).switchSymbol = new SwitchSymbolNormal ();
			(currentObject as SymbolPanelAnimation).switchSymbol.Execute (parameters, currentObject);
		}

		return new object[]{ symbolType };
	}

	public string GetDescription(){
		string description = TranslationManager.GetTranslationStatic ("SwitchSymbolHandicap", "HandicapDescription");
		return description;
	}
}

public class SwitchSymbolNormal : IHandicap {

	public SwitchSymbolNormal (){}

	// Methodes
	public bool Init(string[] parameters, int duration, Player player){
		return true;
	}

	public object[] Execute(object[] parameters, Handicapable currentObject){
		return parameters;
	}

	public string GetDescription(){
		return string.Empty;
	}
}
