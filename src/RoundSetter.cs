/*
 * Tracks the hit slots and rounds of a fight and updates the round text and the slot images. Each
 * SlotEnded advances the slot; once SlotRoundsNumber slots have passed, the round counter rises.
 * The timer Animator then either switches rounds, or the round limit is flagged and announced.
 * DisplayNewRound refreshes the text and slots, and DisplayEnded resets the slot counter and
 * raises roundEnded.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RoundSetter : MonoBehaviour
{
	public static RoundSetter instance;

	public Animator timerAnimator;
	public Text roundTxt;
	public Image[] roundSlots;
	private bool _roundLimitReached;

	//Common variable
	public static int SlotRoundsNumber;
	public static int MaxRounds;
	float roundStep;

	public event Action roundEnded;
	public event Action roundLimitReach;
	public event Action<int> slotEnded;

	short _currentSlot;

	public short CurrentSlot
	{
		get { return _currentSlot; }
	}

	short _currentRound;

	public short CurrentRound
	{
		get { return _currentRound; }
	}

	public bool RoundLimitReached
	{
		get { return _roundLimitReached; }
	}

	float _fillingTime;

	void Awake()
	{
		instance = this;
		_roundLimitReached = false;
	}

	// Use this for initialization
	void Start()
	{

		if (GameMode.FightMode == GameMode.Mode.BossEvent)
		{
			roundTxt.enabled = false;
		}

		SlotRoundsNumber = (int)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.roundSlots.ToString());
		MaxRounds = (int)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.maxRounds.ToString());
		SetRoundStep(0);

		roundStep = 1f / SlotRoundsNumber;

		// Starts at -1, so the first SlotEnded of each round only brings it to 0 and raises no
		// slot event.
		_currentSlot = -1;
		_currentRound = 1;


	}

	void OnDestroy()
	{
		instance = null;
		timerAnimator = null;
		roundTxt = null;
		roundSlots = null;
		// Static values outlive this object, so they are put back to 0 and 2 here.
		SlotRoundsNumber = 0;
		MaxRounds = 2;

		roundEnded = null;
		roundLimitReach = null;
		slotEnded = null;
	}

	public void SlotEnded()
	{
		_currentSlot++;
		if (_currentSlot > 0)
		{
			SetRoundStep(_currentSlot);
		}

		Debug.Log("Slot ended : " + _currentSlot);

		if (slotEnded != null && _currentSlot > 0)
		{
			// Global hit index counted from 0. With 3 slots per round, round 2 slot 1 gives
			// (2-1)*3+1-1 = 3.
			slotEnded((_currentRound - 1) * SlotRoundsNumber + _currentSlot - 1);
		}

		if (_currentSlot >= SlotRoundsNumber)
		{
			RoundEnded();
		}
		TutorialManager.TutorialNextStep("HitEnded");
	}

	void SetRoundStep(int step)
	{
		// Shows slot images 0 through step, so step 0 lights only the first image.
		for (int i = 0; i < roundSlots.Length; i++)
		{
			roundSlots[i].enabled = (i <= step);

		}
	}

	void RoundEnded()
	{
		_currentRound++;


		// With MaxRounds 3, ending round 3 raises the counter to 4 and reaches the limit, unless
		// the tutorial asks for infinite rounds or the mode is BossEvent.
		if (_currentRound < MaxRounds + 1 || TutorialManager.TutorialQuestion("InfiniteRounds") || GameMode.FightMode == GameMode.Mode.BossEvent)
		{

			timerAnimator.SetTrigger("SwitchRound");
		}
		else
		{
			SoundManager.PlayFX(SoundManager.FXSound.GongEnd, false, false, false);
			_roundLimitReached = true;
			if (roundLimitReach != null)
			{
				roundLimitReach();
			}
		}
	}

	public void DisplayNewRound()
	{
		roundTxt.text = _currentRound.ToString();
		SetRoundStep(0);
	}

	public void DisplayEnded()
	{
		_currentSlot = -1;
		if (roundEnded != null)
		{
			roundEnded();
		}
	}

}
