using System;
using UnityEngine;
using UnityEngine.UI;

public class EnergyDisplayer : MonoBehaviour
{
    public Text energyTxt;
    public Text timerTxt;

    void Start()
    {
        timerTxt.text = string.Empty;

        if (EnergyMgr.instance != null)
        {
            EnergyMgr.instance.SubscribeEnergyChanged(GetEnergyTxt);
            GetEnergyTxt();
        }
        else
        {
            energyTxt.text = $"Not linked";
        }

        // Polls once per second from the first frame. The countdown is redrawn here, while the
        // energy text is pushed by the manager's change event.
        InvokeRepeating("DisplayEnergy", 0f, 1f);
    }

    private void DisplayEnergy()
    {
        if (EnergyMgr.instance != null && timerTxt != null && !EnergyMgr.instance.Full)
        {
            // RecoverTime is cut to whole seconds and hours are dropped, so 3725 s (1 h 2 min 5 s)
            // shows as "02 : 05".
            TimeSpan t = new TimeSpan(0, 0, (int)EnergyMgr.instance.RecoverTime);
            timerTxt.text = String.Format("{0:00} : {1:00}", t.Minutes, t.Seconds);
        } 
        else
        {
            timerTxt.text = string.Empty;
        }
    }

    private void GetEnergyTxt()
    {
        if (energyTxt != null)
        {
            energyTxt.text = EnergyMgr.instance.GetEnergyTxt();
        }
    }

    /// <summary>
    /// Call to ask a spend. Request will be fail if the player hasn't enough energy.
    /// CurrentEnergy will be decreased automatically.
    /// </summary>
    public void AskSpendEnergy()
    {
        // False when the manager is missing or energy is zero, which may open the empty-energy
        // pop-up. Only one unit is spent.
        if (EnergyMgr.CheckMaxEnergy())
        {
            EnergyMgr.instance.SpendEnergy(1);
        }
    }

    /// <summary>
    /// This function will fill the energies of the player.
    /// </summary>
    /// <param name="energy">The amount of energy will be add.</param>
    public void AskFillEnergy(int energy)
    {
        if (EnergyMgr.instance != null)
            EnergyMgr.instance.AddEnergy(energy);
    }

}
