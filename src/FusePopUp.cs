/*
 * Drives a fuse popup's XP bars and dust labels. Display resets the preview bar to empty and the
 * dust text to zero, and SetDust stays subscribed to the static IncrementOnPress.OnIncrement event
 * while this object is alive.
 */
using UnityEngine;
using UnityEngine.UI;

public class FusePopUp : MonoBehaviour
{
    public Image xpBar;
    public Image nextXpBar;
    public Text xpPercent;
    public Text dustValue;
    public Text level;
    public Text totalDust;

    public Button fuse;
    public Button lvlUP;

    private void Awake()
    {
        IncrementOnPress.OnIncrement += new IncrementOnPress.Incrementhandler(SetDust);
    }

    public void Display()
    {
        nextXpBar.fillAmount = 0f;
        dustValue.text = "0";
    }

    public void SetDust()
    {

    }

    public void LevelUP()
    {
    }

    public void SetDustForLvlUp()
    {
    }

    private void SetLevel()
    {
    }

    private void OnDestroy()
    {
        // Removing a new delegate built from the same method still removes the Awake subscription,
        // because delegate removal matches by target and method. Without this, the static event
        // would keep referencing the destroyed component.
        IncrementOnPress.OnIncrement -= new IncrementOnPress.Incrementhandler(SetDust);
    }

}
