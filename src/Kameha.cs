/*
 * On Start, fires its own Start animation trigger and sets the child canvas to render in screen
 * space through the first child camera of the FightCAM-tagged object. AnimCam then fires that
 * camera's shake trigger, and SetSortingLayer sets the canvas order.
 */
using UnityEngine;

public class Kameha : MonoBehaviour
{
	private Animator _animCam;
	private Canvas canvas;

	private void Start()
	{
		_animCam = GameObject.FindWithTag("FightCAM").GetComponent<Animator>();
		gameObject.GetComponent<Animator>().SetTrigger("Start");
		canvas = gameObject.GetComponentInChildren<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceCamera;
		canvas.worldCamera = _animCam.transform.GetChild(0).GetComponent<Camera>();
	}

	private void Update()
    {
    }

    public void AnimCam()
	{
		_animCam.SetTrigger("ShakeRND");
	}

	/// <summary>
	/// The canvas field is assigned in Start, so calling this before Start throws.
	/// </summary>
	public void SetSortingLayer(int order)
	{
		canvas.sortingOrder = order;
	}
}
