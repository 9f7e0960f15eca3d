/*
 * Main-menu tutorial that leads the player from the Tower through a spirit and its Jinrai slot to
 * buying and equipping a Jinrai. Each click message sets the next named step and locks menu
 * buttons that would leave the path. IntroEnded starts an async chain: UpdateSO, then
 * OnPlayerUpdated sets the parchments and commits, then OnPlayerCommited hides the parchment
 * animation and shows the Tower step. The outro deactivates the tutorial and loads Phase0 to start
 * a fight.
 */
using UnityEngine;
using System;

public class TutorialJinraiMenu : TutorialObject {

    [Header("Parchments Animation")]
    public RectTransform parchmentsAnimation;

    /// <summary>
    /// Calls the base Start before reading thisTransform.
    /// </summary>
    protected void Start()
    {
        base.Start();
        // The animation's offsets are the negation of thisTransform's. For example, a
        // thisTransform offsetMax of (-20, -10) gives the animation (20, 10).
        parchmentsAnimation.offsetMax = -thisTransform.offsetMax;
        parchmentsAnimation.offsetMin = -thisTransform.offsetMin;
        parchmentsAnimation.gameObject.SetActive( false );

        RessourcesMgr.SelectResource( RessourcesDisplay.RessourceType.JinraiParchment );
    }

    /// <summary>
    /// Question values.
    /// </summary>
    /// <returns><c>true</c>, if question was yesed, <c>false</c> otherwise.</returns>
    /// <param name="question">Question.</param>
    public override bool YesNoQuestion( string question )
    {
        // All six listed questions fall through to true. Anything else, including null, reaches
        // the final false.
        switch( question )
        {
            case "ShowOnlyDefaultJinrais" :
            case "BlockIslandsInteractibility" :
            case "BlockIslandMovement" :
                
            case "IsJinraiPurchaseCloseDisable" :
                
            case "BlockJinraiImprove" :
                    
            case "BlockLayoutDisplayer" :

                return true;
        }

        return false;
    }

    /// <summary>
    /// Events to activate a step.
    /// </summary>
    /// <param name="message"></param>
    public override void NextStep( string message )
    {
        switch( message )
        {
            // Only shows the animation. It is hidden again in OnPlayerCommited once the parchments
            // are committed.
            case "WillGiveParchments" :
                parchmentsAnimation.gameObject.SetActive( true );
                break;

            case "IntroEnded" :
                // Deactive all buttons and active tower.
                MainMenuMgr.SetInteractableAllButtons( false );
                MainMenuMgr.SetInteractableButton( "Tower", true );

                // Update player
                if( GameManager.instance != null && GameManager.instance.playerProfil != null )
                {
                    GameManager.instance.playerProfil.UpdateSO( null, OnPlayerUpdated );
                }

                break;
            
            case "OnTowerClick" : 
                // Reactive unlimited buttons
                // The player is unlimited to spirit menu.
                MainMenuMgr.SetInteractableAllButtons( true );
                // The main menu is unlocked again, but the spirit list's back button is disabled
                // before the ShowSpirit step.
                SpiritSelectorManager.SetInteractableListBackButton( false );

                // Show spirit tutorial
                this.SetStep( infos.GetIDFromStep("ShowSpirit"), true );
                break;
            
            case "OnSpiritClick" :
                // Disable spirit menu buttons
                SpiritSelectorManager.SetInteractableDetailBackButton( false );
                SpiritSelectorManager.SetInteractableDetailWeaponButton( false );
                SpiritSelectorManager.SetInteractableDetailShieldButton( false );

                // Show Jinrai slots.
                this.SetStep( infos.GetIDFromStep("ShowJinraiSlot"), true );
                break;

            case "OnJinraiSlotClick" :
                // Disable jinrai menu buttons
                JinraiSelectorManager.SetInteractablecloseButton( false );
                JinraiSelectorManager.SetInteractableTabButtons( false );

                // Show unlock jinrai.
                this.SetStep( infos.GetIDFromStep("ShowUnlock"), true );
                break;

            case "OnJinraiUnlockClick" :
                // Let player as been jinrai unlock menu.
                SetStep( infos.GetIDFromStep("IdleState"), true );
                break;

            // The tutorial is marked finished at purchase, before the equip and outro steps. A
            // tutorialId of 0 or a missing trigger store skips the marking.
            case "OnJinraiPurchased" :
                // Show slots
                this.SetStep( infos.GetIDFromStep("ShowEquip"), true );

                // Update tutorial trigger
                if( GameManager.instance != null && GameManager.instance.tutorialTriggers != null && tutorialId != 0)
                {
                    GameManager.instance.tutorialTriggers.SetFinished( tutorialId, true );
                }

                break;

            case "OnJinraiEquiped" :
                // Show outro.
                this.SetStep( infos.GetIDFromStep("Outro"), true );
                break;

            // Deactivates before the scene switch. The opponent search runs from the loader's
            // callback once Phase0Manager.instance is read there.
            case "OutroEnded" :
                // Deactive tutorial object.
                Deactive();

                  // Switch scene to fight next tutorial.
                SmoothSceneLoader.SwitchToScene( "Phase0", o => Phase0Manager.instance.StartSearchOpponent(-1, -1));
                break;

            // Unknown messages are ignored.
            default : 
                break;
        }
    }

    /// <summary>
    /// Raises the player updated event.
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="error">Error.</param>
    /// <param name="userData">User data.</param>
    private void OnPlayerUpdated(object obj, Exception error, object userData)
    {
        // On failure, the popup receives a lambda that calls UpdateSO again with this same
        // handler, so the chain can restart from the refresh.
        if ( error != null )
        {
            Debug.LogError("TutorialJinraiMenu::OnPlayerUpdated : " + error.Message + "\n" + error.StackTrace );
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"), TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"), string.Empty, () => GameManager.instance.playerProfil.UpdateSO( null, OnPlayerUpdated ));
            return;
        }

        if( GameManager.instance == null )
        {
            Debug.LogError("TutorialJinraiMenu::OnPlayerUpdated : GameManager is null" );
            return;
        }

        PlayerProfil playerProfil = GameManager.instance.playerProfil;
        if( playerProfil == null )
        {
            Debug.LogError("TutorialJinraiMenu::OnPlayerUpdated : PlayerProfil is null" );
            return;
        }


        // Sets the count to exactly 40 rather than adding to it. Then it commits only the
        // JinraiParchment tag, with the extra true passed through as it stands.
        playerProfil.JinraiParchment = 40;

        playerProfil.Commit( new object[2]{ new UpdateTag[1]{ UpdateTag.JinraiParchment }, true }, OnPlayerCommited );
    }

    /// <summary>
    /// Raises the player commited event.
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="error">Error.</param>
    /// <param name="userData">User data.</param>
    private void OnPlayerCommited(object obj, Exception error, object userData)
    {
        // Only a successful commit hides the parchment animation and moves to ShowTower. On error
        // the animation stays visible.
        if( error != null )
        {
            Debug.LogError("TutorialJinraiMenu::OnPlayerCommited : " + error.Message + "\n" + error.StackTrace );
            // A failed commit restarts from UpdateSO, not from Commit, so the profile is refreshed
            // and set to 40 again before the next commit.
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"), TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"), string.Empty, () => GameManager.instance.playerProfil.UpdateSO( null, OnPlayerUpdated ));
            return;
        }

        // Hide animation object
        parchmentsAnimation.gameObject.SetActive( false );

        // Step go to tower
        this.SetStep( infos.GetIDFromStep("ShowTower"), true );

    }
}
