using UnityEngine;
using System;

public class TutorialForge : TutorialObject 
{

    /// <summary>
    /// The gems.
    /// </summary>
    public GameObject gems;

    /// <summary>
    /// Question values.
    /// </summary>
    /// <returns><c>true</c>, if question was yesed, <c>false</c> otherwise.</returns>
    /// <param name="question">Question.</param>
    public override bool YesNoQuestion(string question)
    {
        switch (question)
        {
            case "Forge":
                return true;

            case "BlocTab" :
                return true;
            
            default:
                return false;
        }    
    }

    /// <summary>
    /// Events for activate a step.
    /// </summary>
    /// <param name="message"></param>
    public override void NextStep(string message)
    {
        switch(message)
        {
            case "GotoChooseMaterial":
            case "MaterialChoosen":
            case "ForgeClick":
                // These steps just advance to the next step in sequence.
                base.NextStep(null);
                break;

            case "GiveGems" :
               // The gem reward is granted only in the callback, after the profile update
               // succeeds.
               GameManager.instance.playerProfil.UpdateSO(null, UpdateUserCallback);
                break;

            case "AccelerateTime":
            case "Retrieve":
            case "IdleState" :
                // Each of these messages jumps to the step with the same name.
                SetStep( infos.GetIDFromStep(message) );
                break;

            case "OnArmoryClose" :
                break;

            case "TutorialEnded":
                Deactive();
                break;
        }
    }

    /// <summary>
    /// Updates the user callback.
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="error">Error.</param>
    /// <param name="userState">User state.</param>
    private void UpdateUserCallback(object obj, Exception error, object userState)
    {
        // Check error
        if (error == null)
        {
            // Active gems
            gems.SetActive(true);

            // Increment gems number of player locally
            GameManager.instance.playerProfil.user.gems = GameManager.instance.playerProfil.user.gems + 10;

            // Update tutorial trigger
            GameManager.instance.tutorialTriggers.SetFinished(this.tutorialId, true);

            // Commit gems
            GameManager.instance.playerProfil.Commit( new object[1] { new UpdateTag[1] { UpdateTag.Gems } });

            // Invoke runs on scaled time, so time must be at normal speed here. At a scale of 0,
            // HideGem would never fire.
            Time.timeScale = 1f;

            // After 2.5 s the gems hide and the tutorial moves to the "AccelerateTime" step.
            Invoke("HideGem", 2.5f);

        }
        else
        {
            // Go back to main menu
            MenusNavigator.ChangeStateStatic(MenuHolder.Menus.MainMenu);

            // Show popup to inform player
            PopUpManager.Instance.Show(
                PopUpManager.PopUpType.Information, 
                TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"), 
                TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"));
        }
    }

    /// <summary>
    /// Hides the gem.
    /// </summary>
    private void HideGem()
    {
        gems.GetComponent<Animator>().SetTrigger("Hide");

        this.NextStep("AccelerateTime");
    }

    /// <summary>
    /// Gets a tutorial specific value.
    /// </summary>
    /// <returns>The value.</returns>
    /// <param name="name">Name.</param>
    public override object GetValue(string name)
    {
        if ( name == "GetAI")
        {
            return 4;
        }

        return null;
    }
}
