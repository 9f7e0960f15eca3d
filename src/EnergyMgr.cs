/*
 * Singleton that wraps a serialized energy tracker, exposes its state to the UI and forwards add
 * and spend requests to it. Start subscribes UpdateTimer to the tracker's energyChanged event and
 * then calls Recover; each time UpdateTimer runs it copies the tracker's elapsed recovery time
 * into _currentRecoverTime and marks the manager Ready. From then on, Update adds frame time to
 * that counter whenever energy is not full and hands it to the tracker by reference.
 * CheckMaxEnergy is the static gate callers use before spending, and it opens a refill popup when
 * energy is empty.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnergyMgr : MonoBehaviour
{
    public static EnergyMgr instance;

    [SerializeField] private EnergyTrackerSet energyTraker;

    private float _currentRecoverTime;
    private bool _init;

    public bool Ready { get { return _init; } }
    public bool Full { get { return energyTraker.tracker.isMaxEnergy; } }
    public bool Empty { get { return (energyTraker.tracker.Energy == 0); } }
    /// <summary>
    /// Seconds left until the next recovery step. For example, a tracker RecoverTime of 300 with
    /// 120 seconds elapsed gives 180. Before the first UpdateTimer call the counter is -1, so 300
    /// would give 301.
    /// </summary>
    public float RecoverTime { get { return energyTraker.tracker.RecoverTime - _currentRecoverTime; } }
    public int MaxEnergy { get { return energyTraker.tracker.MaxEnergy; } }

    /// <summary>
    /// Returns true only when an instance exists and energy is not zero. When energy is empty the
    /// result stays false whether or not the popup opens; with popUpEnable false nothing is shown
    /// at all.
    /// </summary>
    public static bool CheckMaxEnergy(bool popUpEnable = true, PopUpEnergy.OnEnergyRefill callbackRefill = null, bool allowGoToShop = true, Action closeCallback = null)
    {
        bool res = false;

        if (instance != null)
        {
            if (instance.Empty && popUpEnable)
            {
                if( PopUpManager.Instance != null )
                {
                    PopUpEnergy popup = PopUpManager.Instance.Show(PopUpManager.PopUpType.EnergyEmpty, TranslationManager.GetTranslationStatic("MoreEnergyMessage", "Arena"), TranslationManager.GetTranslationStatic("MoreEnergyTitle", "Arena")) as PopUpEnergy;
                    popup.OnEnergyRefillImpl = callbackRefill;
                    popup.allowGoToShop = allowGoToShop;
                    popup.SetCloseCallBack(closeCallback);
                }
                else
                {
                    Debug.LogError("PopUpManager not found...");
                }
            }
            else if (!instance.Empty)
            {
                res = true;
            }
        }
        else
        {
            Debug.LogError("EnergyMgr not found ...");
        }

        return res;
    }


    void Awake()
    {
        // The first instance is kept across scene loads; any later one destroys its own
        // GameObject. OnDestroy's instance == this check keeps that duplicate from clearing the
        // kept singleton.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            tag = "Destroy-Zone";
        }
        else
        {
            Destroy(gameObject);
        }

        _init = false;
        _currentRecoverTime = -1;
    }

    void Start()
    {
        // Subscribing before Recover means any energyChanged event raised during Recover already
        // reaches UpdateTimer.
        energyTraker.tracker.energyChanged += UpdateTimer; 
        energyTraker.tracker.Recover();
    }

    void Update()
    {
        // Nothing accumulates until UpdateTimer has set _init. The counter goes by reference so
        // the tracker can change it.
        if (!energyTraker.tracker.isMaxEnergy && _init)
        {
            _currentRecoverTime += Time.deltaTime;
            energyTraker.tracker.UpdateTimePassed(ref _currentRecoverTime);
        }
    }

    public void SubscribeEnergyChanged(Action action)
    {
        energyTraker.tracker.energyChanged += action;
    }

    private void UpdateTimer()
    {
        // Resyncs the local counter with the tracker on every energy change, so the countdown
        // restarts from the tracker's value.
        _currentRecoverTime = energyTraker.tracker.GetRecoverPassedTime();
        _init = true;
    }

    public string GetEnergyTxt()
    {
        // Shows "Updating..." until the first energy change has set Ready.
        return Ready ? energyTraker.tracker.Energy + " / " + energyTraker.tracker.MaxEnergy : "Updating...";
    }

    /// <summary>
    /// This function will fill the energies of the player.
    /// </summary>
    /// <param name="energy">The amount of energy will be add.</param>
    public void AddEnergy(int energy, Action<object, Exception, object> callBack = null)
    {
        energyTraker.tracker.AddEnergy(energy, callBack);
    }

    public void FillEnergy()
    {
        // Adds a whole MaxEnergy on top of the current amount; any capping is left to the tracker.
        energyTraker.tracker.AddEnergy(energyTraker.tracker.MaxEnergy);
    }

    /// <summary>
    /// Call to ask a spend. Request will be fail if the player hasn't enough energy.
    /// CurrentEnergy will be decreased.
    /// </summary>
    public void SpendEnergy(int energy, Action<bool> callBack)
    {
        energyTraker.tracker.SpendEnergy(energy, callBack);
    }

    public void SpendEnergy(int energy)
    {
        energyTraker.tracker.SpendEnergy(energy, null);
    }

    public int GetEnergyAmount()
    {
        return energyTraker.tracker.Energy;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public void UpdateEnergyTracker()
    {
        energyTraker.tracker.Recover();
    }
}
