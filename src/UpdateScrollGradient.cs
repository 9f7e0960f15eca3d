/*
 * Fades the top and bottom edge images of a scroll view from the scrollbar's size and value each
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateScrollGradient : MonoBehaviour
{

    public Scrollbar scrollbar;
    public Image fadeUp;
    public Image fadeDown;

    // Use this for initialization

    void Start()
    {

    }

    void Update()
    {
        UpdateScrollFade();
    }

    private void UpdateScrollFade()
    {
        Color color = Color.white;
        // A size above 0.99 means the content nearly fits the view, so both fades become fully
        // transparent.
        if (scrollbar.size > 0.99f)
        {
            color.a = 0;
            fadeUp.color = color;
            fadeDown.color = color;
        }
        else
        {
            // Value is scaled by 1.5. At value 0.2, fadeUp gets alpha 0.7 and fadeDown 0.3. From
            // about 0.67 upward, fadeUp is 0 and fadeDown is 1.
            float alpha = Mathf.Clamp01(1 - scrollbar.value * 1.5f);
            color.a = alpha;
            fadeUp.color = color;

            alpha = Mathf.Clamp01(scrollbar.value * 1.5f);
            color.a = alpha;
            fadeDown.color = color;
        }
    }

}
