/*
 * Shows either the Phase 4 canvas or the gambling machine, re-evaluated every frame, even in the
 * editor. OnClick and OnBackClick flip isInP4, set animate and fire an animator trigger. While
 * animate is set, Update copies machineActive, alpha and machineBlockRaycast onto the machine and
 * canvas. When an animation-end handler clears animate, Update shows exactly one of the two
 * according to isInP4. Ending the back animation starts the reward gambling check.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class Phase4GamblingMachine : MonoBehaviour
{
    public Animator machineAnimator;
    public CanvasGroup canvasP4Group;
    public GameObject machineObject;
    public bool machineActive;
    public bool animate;
    public bool isInP4 = true;
    public float alpha = 1.0f;
    public bool machineBlockRaycast = true;

    public RewardAnimator rewardAnimator;

    void Update()
    {
        if (!animate)
        {
            canvasP4Group.alpha = isInP4 ? 1.0f : 0.0f;
            canvasP4Group.blocksRaycasts = isInP4;

            // Comparing with activeInHierarchy first avoids calling SetActive every frame; because
            // that property is also false under an inactive parent, SetActive(true) would then be
            // repeated each frame.
            if (machineObject.activeInHierarchy != !isInP4)
                machineObject.SetActive(!isInP4);
        }
        else
        {
            if (machineObject.activeInHierarchy != machineActive)
                machineObject.SetActive(machineActive);
            
            canvasP4Group.blocksRaycasts = machineBlockRaycast;
            canvasP4Group.alpha = alpha;
        }     
    }

    public void OnBackAnimationEnded()
    {
        animate = false;

        StartCoroutine(rewardAnimator.CheckGambling());
    }

    public void OnClickAnimationEnded()
    {
        animate = false;

        TutorialManager.TutorialNextStep("OnGamblingMachineEnter");
    }

    public void OnClick()
    {
        // A tutorial check can block the click outright, leaving isInP4, animate and the animator
        // untouched.
        if (TutorialManager.TutorialQuestion("BlockMachine")) return;

        isInP4 = false;
        animate = true;

        machineAnimator.SetTrigger("OnClick");

        TutorialManager.TutorialNextStep("OnGamblingMachineClick");
    }

    public void OnBackClick()
    {
        isInP4 = true;
        animate = true;
        
        machineAnimator.SetTrigger("BackToP4");
        SoundManager.PlayMusic(SoundManager.MusicSound.Phase4, true, true);    
    }

    public void OnGamblingMachineAppear()
    {
        TutorialManager.TutorialNextStep("OnGamblingAppear");
    }
    
}
