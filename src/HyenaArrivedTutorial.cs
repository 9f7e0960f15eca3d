/*
 * Tutorial step handler that answers yes only to NeedSpecificAI. When its dialogue finishes, it
 * deactivates itself and, if the active scene is not Phase0, loads Phase0 and starts an opponent
 * search there.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HyenaArrivedTutorial : TutorialObject {


    /// <summary>
    /// Question values.
    /// </summary>
    /// <returns><c>true</c>, if question was yesed, <c>false</c> otherwise.</returns>
    /// <param name="question">Question.</param>
    public override bool YesNoQuestion(string question)
    {
        switch( question )
        {
            case "NeedSpecificAI":
                return true;
            
            default:
                return false;
        }
    }


    public override void NextStep(string message)
    {
        switch( message )
        {
            case "OnDialogueFinsished":
                   
                this.Deactive();

                // If scene is not phase0, switch
                if(SceneManager.GetActiveScene().name != "Phase0")
                {
                    // The lambda reads Phase0Manager.instance only when SmoothSceneLoader invokes
                    // it, not at this point. When the scene already is Phase0, no search is
                    // started from here.
                    SmoothSceneLoader.SwitchToScene( "Phase0", o => Phase0Manager.instance.StartSearchOpponent(-1, -1));
                }
                break;
        }    
    }

}
