	/*
	 * Runs a bonus choice under a countdown. Open builds the selection and starts the timer at
	 * timerStart. When the timer reaches zero, Update sends the player's passive id through
	 * PhotonGameNetwork and waits. Once OnOpponentPassiveIDReceived has also fired, the next
	 * Update clears both flags and invokes callback. Cancel stops the countdown and hides the
	 * panel.
	 */
	using UnityEngine;
	using UnityEngine.UI;





	public class Phase4Bonus : MonoBehaviour
	{
		public PhasePre0BonusSelection bonusSelection;
		public float timerStart = 10.0f;
		public Text timerText;

		bool _hasBeenOpened;
		float _timer;

		public delegate void OnBonusEnd();
		public OnBonusEnd callback;

		public void Open()
		{
			bonusSelection.CreatePanel();
			_hasBeenOpened = true;
			_timer = timerStart;
			timerText.text = "" + Mathf.CeilToInt(_timer);
			gameObject.SetActive(true);
            receivedOpponent = false;
            sendSelf = false;

        }

        bool receivedOpponent = false;
        bool sendSelf = false;

        void Update()
		{
            // This is checked before the opened test so that the exchange still completes after
            // the countdown has set _hasBeenOpened to false.
            if(receivedOpponent && sendSelf)
            {
                OnBothAreReady();
            }

            if(!_hasBeenOpened)
			{
				return;
			}

			_timer -= Time.deltaTime;

			timerText.text = "" + Mathf.CeilToInt(_timer);

			if(_timer <= 0)
			{
				_hasBeenOpened = false;
				timerText.text = "Waiting for oppenent choice.";
                PhotonGameNetwork.instance.SendBonusPassiveID(GameManager.instance.playerProfil.user.passiveId, false);
                sendSelf = true;
			}
		}

		public void OnOpponentPassiveIDReceived()
		{
            receivedOpponent = true;
		}

		private void OnBothAreReady()
		{
            sendSelf = false;
            receivedOpponent = false;

            if (callback != null)
            {
                callback();
            }
        }

		public void Cancel()
		{
			_hasBeenOpened = false;
			timerText.text = "Opponent Disconnected.";
			gameObject.SetActive(false);
		}
	}
