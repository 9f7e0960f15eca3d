/*
 * On start, turns off multi-touch input and then calls BuildCarousel.
 */
using UnityEngine;

public class PercheminDesigner : MonoBehaviour
{
	// Use this for initialization
    void Start()
    {
        Input.multiTouchEnabled = false;

        this.BuildCarousel();
	}

    private void BuildCarousel()
    {

    }
}
