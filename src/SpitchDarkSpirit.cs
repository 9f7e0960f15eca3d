using UnityEngine;

/// <summary>
/// Spitch dark spirit.
/// </summary>
public class SpitchDarkSpirit : TutorialObject 
{
	// Use this for initialization
	void Start () {
	
        base.Start();
	}

    /// <summary>
    /// Events to activate a step.
    /// </summary>
    /// <param name="message"></param>
    public override void NextStep(string message)
    {
        switch (message)
        {
            // Every other message is ignored, so this tutorial ends only on this one.
            case "SenseiSpitchEnded":
                Deactive();
                break;
        }
    }
}
