/*
 * Switches a tap marker between its idle and pressed look by toggling and tinting three sprites:
 * Reset shows the white arrow and normal circle and hides the pressed circle, and OnTap does the
 * reverse.
 */
using UnityEngine;

public class DrawGameplayTabObject : DrawGameplayObject
{
    public SpriteRenderer arrow;
    public SpriteRenderer circleNormal;
    public SpriteRenderer circlePressed;

    public void Reset()
    {
        arrow.enabled = true;
        arrow.color = Color.white;
        circleNormal.enabled = true;
        circleNormal.color = Color.white;
        circleNormal.transform.localScale = Vector3.one;
        circlePressed.enabled = false;
    }

    public void OnTap()
    {
        arrow.enabled = false;
        arrow.color = new Color(1, 1, 1, 0);
        arrow.transform.localPosition = Vector3.zero;
        circleNormal.enabled = false;
        circleNormal.color = new Color(1, 1, 1, 0);
        circleNormal.transform.localScale = Vector3.zero;
        circlePressed.enabled = true;
    }
}
