/*
 * Holds the tutorial triggers in one list and answers queries about them by id or name, always
 * through List.Find, so the first match wins. Finished and current flags are set and cleared here.
 * SetFinished can also record the id in the player's doneTutorials array and commit the profile.
 * TutorialAsker and Terms read availability, terms and finished state through these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tutorial so
/// </summary>
public class TutorialTriggers : MultiItemSO
{
    public List<TutorialTrigger> list = new List<TutorialTrigger>();

    public override void Add(BaseC item)
    {
        // Overwrites the incoming item's id with the value from GetUnicId before storing; the cast
        // throws if the item is not a TutorialTrigger.
        item.id = GetUnicId(list);
        list.Add((TutorialTrigger)item);
    }

    public override void Remove(BaseC item)
    {
        // List.Remove leaves the list unchanged when the item is absent.
        list.Remove((TutorialTrigger)item);
    }

    /// <summary>
    /// Is the tutorial Finished
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Boolean IsTutorialfinished(int id)
    {
        // Find returns null for an unknown id, so callers must pass an existing id; the same holds
        // for IsTutorialCurrent, SetFinished and SetCurrent.
        return list.Find(t => t.id == id).Finished;
    }

    /// <summary>
    /// Is the tutorial current
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Boolean IsTutorialCurrent(int id)
    {
        return list.Find(t => t.id == id).current;
    }

    /// <summary>
    /// Is the tutorial available
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Boolean IsTutorialAvailable(int id)
    {
        // Available means the id exists and the trigger is neither finished nor current; anything
        // else gives false.
        TutorialTrigger ret = list.Find(t => t.id == id && !t.Finished && !t.current);
        if (ret != null)
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main Menu" && ret.canRestartOnMap)
                return true;
        return ret != null;
    }

    /// <summary>
    /// Check the tautorial terms
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Boolean CheckTerms(int id)
    {
        TutorialTrigger tt = GetFromId(id);
        // Expects an existing id, since the trigger is used without a null check.
        return tt.CheckTerms();
    }

    public void SetFinished(int id, Boolean sendToServer = true)
    {
        list.Find(t => t.id == id).Finished = true;
        // The id is appended by copying the array to a list and back. Duplicates are not filtered,
        // so finishing the same id twice stores it twice, with one Commit each time.
        if (sendToServer)
        {
            List<int> doneTutorials = GameManager.instance.playerProfil.user.doneTutorials.ToList();
            doneTutorials.Add(id);
            GameManager.instance.playerProfil.user.doneTutorials = doneTutorials.ToArray();
            GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[1], false });
        }
    }

    public void SetCurrent(int id, Boolean isCurrent = true)
    {
        list.Find(t => t.id == id).current = isCurrent;
    }

    public void SetFinished(int[] id)
    {
        // Uses the default sendToServer of true, so each id commits separately: three ids cause
        // three Commit calls.
        for (int i = 0; i < id.Length; ++i) SetFinished(id[i]);
    }

    /// <summary>
    /// With currentOnly true only current flags are cleared; false also clears finished. The
    /// profile's doneTutorials array is not touched.
    /// </summary>
    public void Reset(Boolean currentOnly)
    {
        for(int i = 0; i < list.Count; ++i)
        {
            if (!currentOnly)
                list[i].Finished = false;
            list[i].current = false;
        }
    }

    public TutorialTrigger GetFromId(int id)
    {
        return list.Find(t => t.id == id);
    }

    public Boolean IsFinshied(string name)
    {
        TutorialTrigger trigger = list.Find(t => t.name == name);
        // A missing name gives false instead of failing the way IsTutorialfinished does.
        if (trigger != null)
            return trigger.Finished;
        return false;
    }

    public TutorialTrigger GetFromName(string name)
    {
        // Returns null when no trigger has that name.
        return list.Find(t => t.name == name);
    }
}
