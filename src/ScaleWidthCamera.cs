/*
 * Keeps targetWidth pixels across any aspect: 640 wide on 1280x720 gives height 360 and
 * orthographic size 1.8.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScaleWidthCamera : MonoBehaviour
{
    public int targetWidth = 640;
    public float pixelsToUnits = 100f;

    void Update()
    {
        int targetHeight = Mathf.RoundToInt((float)targetWidth / (float)Screen.width * Screen.height);
        this.GetComponent<Camera>().orthographicSize = targetHeight / pixelsToUnits / 2f;
    }
}
