/*
 * Holds references for a feeding panel and publishes itself as a static instance in Awake, so
 * other panels can check whether a Feeder exists. In Start it calls CalculateSoul when
 * SpiritSelector already has a spirit selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class Feeder : MonoBehaviour
{
    public static Feeder instance;

    public Text dustText;
    public Text labelBtn;
    public Button thisBtn;
    public Image dust;
    public GameObject dustPref;

    public AnimTextValueChange dustBar;
    public AnimTextValueChange GemsBar;
    public AnimOnChange lvlValue;

    void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Start reads SpiritSelector.instance directly, so that object must exist before this
        // panel starts.
        if (SpiritSelector.instance.currentSpiritItem != null)
        {
            CalculateSoul();
        }

    }

    public void Feed()
    {
    }

    private void popUp_OnExhange(bool success, int gemsCount)
    {
        if (success)
        {
        }
    }

    public void CalculateSoul()
    {

    }
}
