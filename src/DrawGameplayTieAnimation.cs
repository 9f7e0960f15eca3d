/*
 * Links the tie intro animation to the manager: shows the action object on request, hides it on
 * start and disable, and passes the animation's end to OnEndDrawAnim.
 */
using UnityEngine;

public class DrawGameplayTieAnimation : MonoBehaviour
{
	public DrawGameplayManager manager;
	public GameObject action;
	
	void Start()
	{
		if (action != null)
            action.SetActive(false);
	}

    void OnDisable()
    {
        if (action != null)
            action.SetActive(false);
    }

    public void StartActionAnim()
    {
        if (action != null)
            action.SetActive(true);
    }

    public void OnEndAnimation()
    {
        if (manager != null)
            manager.OnEndDrawAnim();
    }
}
