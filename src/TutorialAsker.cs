/*
 * Static helpers that start tutorials by instantiating a trigger's Tutorial prefab and writing the
 * trigger id onto its TutorialObject component. All state lives in
 * GameManager.instance.tutorialTriggers; these methods only read it and create objects. Launches
 * either target one trigger, by enum name or id, or scan the whole list for the first eligible
 * trigger, optionally after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Tool to start a tutorial
/// </summary>
public static class TutorialAsker {
    /// <summary>
    /// Each member is turned into a string with ToString and looked up by trigger name, so a name
    /// must match a TutorialTrigger name exactly.
    /// </summary>
    public enum Triggers { SpiritSelect }

    /// Launch the tutorial of the trigger of that name
    public static void LaunchTutorial(Triggers trigger) {
        TutorialTrigger tt = GameManager.instance.tutorialTriggers.GetFromName(trigger.ToString());
        // An unknown name does nothing; a found trigger goes through the id overload, which checks
        // availability but not terms.
        if (tt != null) LaunchTutorial(tt.id);
    }

    /// <summary>
    /// Launch the current tutorial
    /// </summary>
    public static void LaunchTutorial() {
        // Scans in list order and starts at most one tutorial: the first that is available and
        // whose terms all pass. The break stops any further launch.
        foreach (TutorialTrigger tt in GameManager.instance.tutorialTriggers.list) {
            if (GameManager.instance.tutorialTriggers.IsTutorialAvailable(tt.id)) {
                if (GameManager.instance.tutorialTriggers.CheckTerms(tt.id)) {
                    GameObject tutoObject = GameObject.Instantiate(GameManager.instance.tutorialTriggers.GetFromId(tt.id).Tutorial);
                    tutoObject.GetComponent<TutorialObject>().tutorialId = tt.id;
                    break;
                }
            }
        }
    }

    public static void LaunchTutorialDelay(float delay) {
        // A static class cannot host a coroutine, so GameManager runs it; the scan uses the
        // trigger state at the time the delay ends, not when this is called.
        GameManager.instance.StartCoroutine(LaunchDelay(delay));
    }

    private static IEnumerator LaunchDelay(float delay) {
        yield return new WaitForSeconds(delay);
        LaunchTutorial();
    }

    /// <summary>
    /// Launch a tutorial with it's ID
    /// </summary>
    /// <param name="tutorialID"></param>
    public static void LaunchTutorial(int tutorialID) {
        // Unlike the parameterless overload, terms are not checked here, only that the trigger
        // exists and is neither finished nor current.
        if (GameManager.instance.tutorialTriggers.IsTutorialAvailable(tutorialID))
        {
            GameObject tutoObject = GameObject.Instantiate(GameManager.instance.tutorialTriggers.GetFromId(tutorialID).Tutorial);
            tutoObject.GetComponent<TutorialObject>().tutorialId = tutorialID;
        }
    }

    public static bool IsTutorialFinish(int ID)
    {
        // Expects an id present in the list, since the lookup behind it dereferences the Find
        // result.
        return GameManager.instance.tutorialTriggers.IsTutorialfinished(ID);
    }

    public static bool IsLastTutorialFinish()
    {
        // A null or empty list counts as all finished.
        if (GameManager.instance.tutorialTriggers.list == null) return true;
        if (GameManager.instance.tutorialTriggers.list.Count <= 0) return true;
        // Only the trigger returned by GetLast is consulted, so earlier triggers can still be
        // unfinished.
        return GameManager.instance.tutorialTriggers.list.GetLast().Finished;
    }
}
