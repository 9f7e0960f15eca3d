/*
 * Changes the react timer for a player. While player 1 last used the handicap, progress per frame
 * is divided by the base time minus a parsed value; otherwise the panel falls back to
 * ReactTimerNormal.
 */
using UnityEngine;

public class ReactTimerHandicap : IHandicap {
	private int _duration;
	private float _handicapedReactTime = 1.0f;

	public ReactTimerHandicap (){}

	// Methodes
	public bool Init(string[] parameters, int duration, Player player){
		// On a parse failure TryParse writes 0 over the default of 1, and Init still returns true.
		if(!float.TryParse(parameters[0], out _handicapedReactTime)){
			Debug.LogError("UnlockSymbolHandicap:Init: Can't parse \""+ parameters[0] + "\" to float...");
		}
		_duration = duration;
		return true;
	}

	public object[] Execute(object[] parameters, Handicapable currentObject){
		Player lastPlayerUsedHandicap;
		currentObject.GetLastPlayerHandicap("ReactTimerHandicap", out lastPlayerUsedHandicap);

		// Example: a base time of 3 and a value of 1 divide by 2, so progress grows 1.5 times as
		// fast, while a value of -1 divides by 4. The fallback replaces the panel's timer and runs
		// it once for this frame.
		if (lastPlayerUsedHandicap == Player.Player1) {
			(currentObject as ReactPanelAnimation)._currentActionTime +=  Time.deltaTime / ((float)parameters[0] - _handicapedReactTime) ;
		} else {
			(currentObject as ReactPanelAnimation).timerReact = new ReactTimerNormal ();
			(currentObject as ReactPanelAnimation).timerReact.Execute (parameters, currentObject);
		}

		return null;
	}

	public string GetDescription(){
		string description = TranslationManager.GetTranslationStatic ("ReactTimerHandicap", "HandicapDescription");
		description = description.Replace ("%value%", Mathf.Abs(_handicapedReactTime).ToString());
		return description;
	}
}

public class ReactTimerNormal : IHandicap {

	public ReactTimerNormal (){}

	// Methodes
	public bool Init(string[] parameters, int duration, Player player){
		return true;
	}

	/// <summary>
	/// Adds this frame's share of the base time, which arrives as a boxed float in parameters[0].
	/// </summary>
	public object[] Execute(object[] parameters, Handicapable currentObject){
		(currentObject as ReactPanelAnimation)._currentActionTime +=  Time.deltaTime / (float)parameters[0] ;
		return null;
	}

	public string GetDescription(){
		return string.Empty;
	}
}
