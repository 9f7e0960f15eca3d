/*
 * Drains a fighter's doki. Execute takes the DokiManager passed as its first parameter and, two
 * seconds later, sets that manager's doki to zero.
 */
using UnityEngine;
using System.Collections;

public class DokiHandicap : IHandicap {
	private DokiManager _dokiManager;
	private int _duration;

	public DokiHandicap(){}

	// Methodes
	public bool Init(string[] parameters, int duration, Player player){
		_duration = duration;
		return true;
	}

	public object[] Execute(object[] parameters, Handicapable currentObject){
		_dokiManager = (DokiManager)parameters[0];

		// The delay runs as a coroutine, which needs a MonoBehaviour host, so
		// FighterManager.instance must exist when Execute runs.
		FighterManager.instance.StartCoroutine (SetDokiLate());

		return null;
	}


	IEnumerator SetDokiLate(){
		yield return new WaitForSeconds (2f);
		_dokiManager.SetCurrentDoki (0);
	}

	public string GetDescription(){
		string description = TranslationManager.GetTranslationStatic ("DokiHandicap", "HandicapDescription");
		return description;
	}
}
