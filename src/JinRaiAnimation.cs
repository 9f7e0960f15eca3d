/*
 * Plays a one-shot special-move animation. Build fills in the controller, spirit image and move
 * name, mirrors the object for Player2 and triggers the animation. RaiseAniamtionFinished notifies
 * subscribers and then destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class JinRaiAnimation : MonoBehaviour 
{
    public Image spiritSkin;
    public Text jinRaiName;
	public Animator anim;
    public Animator speedLines;
    

    public event AnimationEventHandler OnAnimationFinished;
    public void Build(Player player, RuntimeAnimatorController animCtrl, Sprite skinEsprit, string jinRaiName)
    {


        // A failure while filling in the elements is only logged, so the Start trigger below still
        // fires.
        try
        {
            speedLines.runtimeAnimatorController = animCtrl;
            spiritSkin.sprite = skinEsprit;
            skinEsprit = null;
            this.jinRaiName.text = jinRaiName;

            if (player == Player.Player2)
            {
                // Negating the x scale mirrors the whole animation for the second player.
                transform.localScale = new Vector3(transform.localScale.x * -1f, transform.localScale.y, transform.localScale.z);
            }
            
        }
        catch (System.Exception)
        {
            Debug.Log("NEED TO REPLACE ELEMENT " + gameObject.name);
        }

        anim.SetTrigger("Start");
    }

    public void RaiseAniamtionFinished()
    {
        if (OnAnimationFinished != null)
        {
            // Handlers receive null as their argument.
            OnAnimationFinished(null);
        }
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        anim.runtimeAnimatorController = null;
        speedLines.runtimeAnimatorController = null;
    }
}
