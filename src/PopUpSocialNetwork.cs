/*
 * Shows whether Facebook and Google Play accounts are linked and lets the player link or unlink
 * Facebook. DisplayState sets each button's sprite, label and status colour from FB.IsLoggedIn and
 * GplayManager's authenticated flag. It runs on Start and as the completion callback of each
 * Facebook request. OnFaceboookClick either logs out and clears the stored Facebook id after a
 * profile refresh, or logs in, first initialising the SDK if needed. The shouldWait flag, set
 * before each request, makes the next redraw wait for the end of a frame before reading login
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class PopUpSocialNetwork : PopUp
{
    public Text title;

    public Text facebookText;
    public Text facebookState;

    public Text googleText;
    public Text googleState;

    public Text facebookBtnTxt;
    public Text gplayBtnTxt;

    /// <summary>
    /// Index 0 is used for an unlinked button, 1 for a linked one.
    /// </summary>
    public Sprite[] buttonState;
    public Button facebtn;
    public Button gplayBtn;

    /// <summary>
    /// Index 0 colours an active state, 1 an inactive one.
    /// </summary>
    public Color[] colorStates;
    private bool shouldWait;

    public void Hide()
    {
        GetComponent<Animator>().SetTrigger("Hide");
    }

    void Start()
    {
        CheckState();
    }

    private void CheckState()
    {
        StartCoroutine(DisplayState());
    }

    IEnumerator DisplayState()
    {
        // After a request, the update waits for the end of the frame before reading login state;
        // the flag is then cleared so later redraws run at once.
        if (shouldWait)
        {
            yield return new WaitForEndOfFrame();
        }

        shouldWait = false;
        //update display state

        facebtn.interactable = true;
        // Both buttons are re-enabled on every redraw, which undoes the disable set in
        // OnFaceboookClick.
        gplayBtn.interactable = true;

        if (Facebook.Unity.FB.IsLoggedIn)
        {
            facebookBtnTxt.text = TranslationManager.GetTranslationStatic("Unlink", "Common");
            facebtn.image.sprite = buttonState[1];
            facebookState.text = TranslationManager.GetTranslationStatic("Active", "Profil");

            facebookState.color = colorStates[0];
        }
        else
        {
            facebtn.image.sprite = buttonState[0];
            facebookBtnTxt.text = TranslationManager.GetTranslationStatic("Link", "Common");
            facebookState.text = TranslationManager.GetTranslationStatic("NotActive", "Profil");
            facebookState.color = colorStates[1];
        }

        if (GplayManager.instance.authenticated)
        {
            gplayBtn.image.sprite = buttonState[1];
            gplayBtnTxt.text = TranslationManager.GetTranslationStatic("Unlink", "Common");
            googleState.color = colorStates[0];
            googleState.text = TranslationManager.GetTranslationStatic("Active", "Profil");
        }
        else
        {
            gplayBtn.image.sprite = buttonState[0];
            gplayBtnTxt.text = TranslationManager.GetTranslationStatic("Link", "Common");
            googleState.color = colorStates[1];
            googleState.text = TranslationManager.GetTranslationStatic("NotActive", "Profil");
        }
        yield return null;
    }


    public void OnFaceboookClick()
    {
        // Stays disabled until DisplayState runs again from the request callback.
        facebtn.interactable = false;
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            shouldWait = true;
            FacebookLogout l = new FacebookLogout(null);
            // CheckState is the completion callback, so the panel redraws when the logout request
            // finishes.
            l.HandleRequest(null, CheckState);
            // Separately from logout, the profile is refreshed and, if that succeeds, its Facebook
            // id is emptied and committed.
            GameManager.instance.playerProfil.UpdateSO(args: null, callback: delegate (object o, Exception error, object userState)
            {
                if(error == null)
                {
                    GameManager.instance.playerProfil.user.fbId = string.Empty;
                    GameManager.instance.playerProfil.Commit(args: null);
                }
            }, startTime: null, forceUpdate: true);
        }
        else
        {
            shouldWait = true;
            FacebookInit i = null;
            FacebookLoginRead rd = new FacebookLoginRead(null);

            // If the SDK is not initialised, FacebookInit handles the request first, with the
            // login read as its successor so login follows initialisation.
            if (!Facebook.Unity.FB.IsInitialized)
            {

                i = new FacebookInit(null);
                i.SetSuccessor(rd);
                i.HandleRequest(null, CheckState);
            }
            else
            {
                // With the SDK initialised, the login read runs alone with no successor.
                rd.SetSuccessor(null);
                rd.HandleRequest(null, CheckState);
            }
        }
    }

    static System.Action<object, Exception, object> awn;

    public void OnGoogleClick()
    {

    }
}
