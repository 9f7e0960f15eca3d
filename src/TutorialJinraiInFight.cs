/*
 * Scripted fight tutorial that answers yes to NeedSpecificAI, CanShowJinrai and PlayerIsInvicible,
 * and gives 5 for GetAI. It turns fight event messages into step changes through SetStep, looking
 * each step up by name in infos. Three private flags carry progress across messages. During the
 * DokiDescription step it also supplies its own object to isolate and its own parent.
 */
using UnityEngine;

public class TutorialJinraiInFight : TutorialObject {

    /// <summary>
    /// Set on JinraiP1Launching and never reset in this class. Together with jinraiBlocked it gates
    /// the HyenaEscape step.
    /// </summary>
    private bool jinraiLaunched = false;
    private bool jinraiBlocked = false;
    /// <summary>
    /// Makes the DokiDescription step happen at most once, on the first SymbolAppear.
    /// </summary>
    private bool dokiShowed = false;

    /// <summary>
    /// Returned by GetRightParent while the step is DokiDescription. It is null unless assigned
    /// from outside this code.
    /// </summary>
    public RectTransform dokiTransform = null;

    /// <summary>
    /// Question values.
    /// </summary>
    /// <returns><c>true</c>, if question was yesed, <c>false</c> otherwise.</returns>
    /// <param name="question">Question.</param>
    public override bool YesNoQuestion(string question)
    {
        // Any question not listed here, including null, gets false.
        switch (question)
        {
            case "NeedSpecificAI":
                return true;

            case "CanShowJinrai" :
            case "PlayerIsInvicible":
                return true;

            default:
                return false;
        }    
    }


    /// <summary>
    /// Events to activate a step.
    /// </summary>
    /// <param name="message"></param>
    public override void NextStep(string message)
    {
        switch( message )
        {
            case "IntroEnded" :
                base.NextStep(null);
                break;

            case "ShowSymbol" :
                // Both flags must already be true: a P1 Jinrai was launched, and in some round P2
                // had a Jinrai while P1 won the symbol round. Otherwise ShowSymbol is ignored.
                if(jinraiLaunched && jinraiBlocked)
                {
                    SetStep( infos.GetIDFromStep("HyenaEscape"), true );
                }
                break;
            
            case "SymbolAppear" :
                // Later SymbolAppear messages leave the step unchanged.
                if (!dokiShowed)
                {
                    SetStep( infos.GetIDFromStep("DokiDescription"), true );
                    dokiShowed = true;
                }
                break;

            case "ReactAppear" :
                
                // The step follows the last chosen Jinrai of both players. P1 set and P2 Nothing
                // gives ValidateJinrai. P1 Nothing and P2 set gives BlockJinrai. Both set gives
                // ValidateJinrai. Both Nothing changes nothing.
                Symbol.SymbolType type1 = FightSystem.instance.LastChoosenJinraiP1;
                Symbol.SymbolType type2 = FightSystem.instance.LastChoosenJinraiP2;

                // If player 1 is not nothing and player 2 is only shield -> attack incomming
                if(type1 != Symbol.SymbolType.Nothing && type2 == Symbol.SymbolType.Nothing)
                    SetStep( infos.GetIDFromStep("ValidateJinrai"), true );
                
                // If player 1 is nothing and player 2 is shield -> player 2 defend
                else if (type1 == Symbol.SymbolType.Nothing && type2 != Symbol.SymbolType.Nothing)
                    SetStep( infos.GetIDFromStep("BlockJinrai"), true );

                // If player 1 use jinrai with player 2 and both jinrai has no effect -> attack incomming
                else if (type1 != Symbol.SymbolType.Nothing && type2 != Symbol.SymbolType.Nothing)
                    SetStep( infos.GetIDFromStep("ValidateJinrai"), true );
                break;

            // Rock, Paper or Scissors from P1 all lead to JinraiChosen. Any other symbol type,
            // such as Nothing, leaves the step as it is.
            case "JinraiAppear" :
                // Symbol jinrai appear
                switch(FightSystem.instance.LastChoosenSymbolP1)
                {
                    case Symbol.SymbolType.Rock :
                        SetStep( infos.GetIDFromStep("JinraiChosen"), true );
                        break;

                    case Symbol.SymbolType.Paper :
                        SetStep( infos.GetIDFromStep("JinraiChosen"), true );
                        break;

                    case Symbol.SymbolType.Scissors :
                        SetStep( infos.GetIDFromStep("JinraiChosen"), true );
                        break;
                }
                break;

            case "EndGame" :
                // Deactivates first. Only if ConnectionManager.instance exists does it call
                // SetWinner(true, false) and GoToP4. Otherwise it only logs a warning.
                this.Deactive();

                if(ConnectionManager.instance != null)
                {
                    FighterManager.instance.SetWinner(true, false);
                    FightSystem.instance.GoToP4();
                }
                else
                {
                    Debug.LogWarning("TutoFF : ConnectionManager is null");
                }
                break;

            // Event call by phase0 when tutorial dialogue is finished
            case "OnDialogueFinsished" :
                // Runs before any scene check: time is started, fog turned off, slot 1 of the
                // player's spirit filled by ForceEquipJinrai, and the step set to WaitingSymbol.
                this.StartTime();
                fog.enabled = false;
                this.ForceEquipJinrai();
                this.SetStep( infos.GetIDFromStep("WaitingSymbol"), true );

                // If scene is not phase0, switch
                if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Phase0")
                {
                    // This branch runs only outside Phase0. The opponent search is started from
                    // the loader's callback, after the log above.
                    Debug.Log("TutorialJinraiInFight::NextStep : Not In P0");

                    SmoothSceneLoader.SwitchToScene( "Phase0", o => 
                        {
                            Debug.Log("TutorialJinraiInFight::NextStep : P0 loaded");
                            Phase0Manager.instance.StartSearchOpponent(-1, -1);
			    });
                }
                break;

            case "ReactClick" : 
                this.SetStep( infos.GetIDFromStep("WaitingSymbol"), true );
                break;

            // A null message moves from DokiDescription or JinraiChosen back to WaitingSymbol.
            // From any other step, or with no current step, it does nothing.
            case null :
                if(currentInfo != null)
                {
                    switch( currentInfo.stepName)
                    {
                        case "DokiDescription" :
                        case "JinraiChosen" :
                            this.SetStep( infos.GetIDFromStep("WaitingSymbol"), true );
                            break;
                        
                        default :
                            break;
                    }
                }
                break;

            case "JinraiP1Launching" :
                // Player 1 have launched a Jinrai
                jinraiLaunched = true;
                break;

            // Each of these round outcomes sets jinraiBlocked when P1 won the symbol round and
            // P2's last Jinrai is not Nothing. Nothing here clears the flag again.
            case "TimeOut" :
            case "AttackReact":
            case "DefenseReact":
            case "HammerReact":
            case "ShieldReact" :
                if(this.IsP1Attacking() && FightSystem.instance.LastChoosenJinraiP2 != Symbol.SymbolType.Nothing)
                    jinraiBlocked = true;
                break;
            

        }
    }

    /// <summary>
    /// Gets tutorial specific value.
    /// </summary>
    /// <returns>The value.</returns>
    /// <param name="name">Name.</param>
    public override object GetValue(string name)
    {
        // Any other name returns null.
        if ( name == "GetAI")
        {
            return 5; // Jinrai tutorial
        }

        return null;
    }
    
    protected override GameObject GetObjectToIsolate()
    {
        // For DokiDescription it returns the first child of dokiBars tagged DokiBarP1. If no child
        // has that tag, or the step is any other, the base choice is used.
        switch(currentInfo.stepName)
        {
            case "DokiDescription" :
                for (int index = 0; index < FightSystemUI.instance.dokiBars.transform.childCount; index++)
                {
                    if (FightSystemUI.instance.dokiBars.transform.GetChild(index).tag == "DokiBarP1")
                    {
                        return FightSystemUI.instance.dokiBars.transform.GetChild(index).gameObject;
                    }
                }
                break;
        }
        return base.GetObjectToIsolate();
    }

    protected override RectTransform GetRightParent()
    {
        // Only DokiDescription swaps in dokiTransform; every other step keeps the base parent.
        switch(currentInfo.stepName)
        {
            case "DokiDescription" :
                return dokiTransform;
        }

        return base.GetRightParent();
    }
    
    /// <summary>
	/// Determines whether this instance is p1 attacking.
	/// </summary>
	/// <returns><c>true</c> if this instance is p1 attacking; otherwise, <c>false</c>.</returns>
	private bool IsP1Attacking ()
	{
		// Check if a phase system instance is initialised
		if ( FightSystem.instance == null ) 
		{
			// With no FightSystem no attack is recognised, so the react messages can't set
			// jinraiBlocked.
			return false;
		}

		// Choice of fighter
		Symbol.SymbolType p1 = FightSystem.instance.LastChoosenSymbolP1;
		Symbol.SymbolType p2 = FightSystem.instance.LastChoosenSymbolP2;

		// P1 wins under the usual rock-paper-scissors rule: Scissors beats Paper, Paper beats
		// Rock, Rock beats Scissors. Ties, P1 losses and any Nothing choice return false.
		if ( p1 == Symbol.SymbolType.Scissors && p2 == Symbol.SymbolType.Paper ) 
		{
			return true;
		} 
		else if ( p1 == Symbol.SymbolType.Paper && p2 == Symbol.SymbolType.Rock ) 
		{
			return true;
		} 
		else if ( p1 == Symbol.SymbolType.Rock && p2 == Symbol.SymbolType.Scissors ) 
		{
			return true;
		}

		return false;
	}


    /// <summary>
    /// Forces the equip jinrai.
    /// </summary>
    private void ForceEquipJinrai()
    {
        // Check instances
        if (GameManager.instance == null || GameManager.instance.playerProfil == null)
        {
            return;
        }


        GameManager gameManager = GameManager.instance;

        // Get spirit
        int spiritId = gameManager.playerProfil.user.spiritId;
        // If spiritId matches no owned spirit, the first entry of userSpirits.list is used
        // instead. With an empty list the method stops without equipping.
        UserSpirit spirit = gameManager.userSpirits.GetFromId(spiritId);

        // Get first spirit if null
        if (spirit == null && GameManager.instance.userSpirits.list.Count > 0)
        {
            spirit = gameManager.userSpirits.list[0];
        }

        // Check
        if (spirit == null)
        {
            return;
        }

        // Get Jinrai
        UserJinRai jinrai = gameManager.JinraisCodex.GetFromId(spirit.jinraiIdSlot1);

        // Get first jinrai if null
        if (jinrai == null && gameManager.JinraisCodex.list.Count > 0)
        {
            // If slot 1 holds an id that JinraisCodex doesn't know, the first codex entry is
            // taken. An empty codex ends the method.
            jinrai = gameManager.JinraisCodex.list[0];
        }

        // Check
        if (jinrai == null)
        {
            return;
        }


        // A known id is written back unchanged; an unknown one is replaced by the first codex
        // entry's id. Only the in-memory spirit object changes, since no update or commit call
        // follows in this method.
        spirit.jinraiIdSlot1 = jinrai.id;

        spirit = null;
        jinrai = null;
        gameManager = null;
    }
}
