using UnityEngine;

/// <summary> 
/// This script is used for the Blur Scene
/// to change the blur value.
/// </summary>
public class BlurControl : MonoBehaviour
{
    //current blur size value
    private float value;


    // Use this for initialization
    void Start()
    {
        //set the default size
        value = 0;
        // Pushes the starting value of 0 to the material so the plane begins unblurred, whatever
        // the material held before.
        this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
    }

    // Update is called once per frame
    void Update()
    {
        //if up-key is pressed
        //increase blur value and send to shader
        if (Input.GetButton("Up"))
        {
            // Time.deltaTime makes the rate one unit per second held, whatever the frame rate; it
            // stops at 20.
            value += Time.deltaTime;
            if (value > 20f) value = 20f;
            this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
        }

        //if down-key is pressed
        //decrease blur value and send to shader
        else if (Input.GetButton("Down"))
        {
            value -= Time.deltaTime;
            value = value % 20f;
            // Holding Down lowers the value at the same rate and stops at 0, so the shader never
            // receives a negative size.
            if (value < 0f) value = 0f;

            this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
        }
    }

    //print out informations
    void OnGUI()
    {
        GUI.TextArea(new Rect(10, 10, 200, 50), "Press the 'Up' and 'Down' arrows \nto interact with the blur plane\nCurrent value: " + value);
    }
}
