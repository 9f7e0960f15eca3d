using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Terms for a tutorial
/// </summary>
public class TutorialTerms : MonoBehaviour
{
    /// <summary>
    /// Holds only the id of the tutorial these terms belong to.
    /// </summary>
    public int tutorialId;
}
