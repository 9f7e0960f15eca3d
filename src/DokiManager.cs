/*
 * Tracks one fighter's doki pool and mirrors each change onto the fighter's bar animator when one
 * is present. The pool is clamped between zero and a maximum taken from the stats manager. Every
 * write goes through the CurrentDokiPoints setter, which clamps, logs for Player1, and starts a
 * plus or minus bar coroutine sized by the difference. Regeneration, direct setting, jinrai
 * launches and plain spending all change doki through that setter. Launches also raise
 * jinraiLaunched with the jinrai's type id.
 */
using System;
using UnityEngine;

	public class DokiManager {
		public event Action<int> jinraiLaunched;
		protected Fighter _player;
		protected int _dokiMax;
		protected int _dokiRegen;
		private int _currentDokiPoints;

		public DokiManager(Fighter playerM, int dokiPercentStartPoints){
			_player = playerM;

			_dokiMax = GameManager.instance.statsManager.GetFinalDokiLevel (_player.Player);
			if (_player.barAnimator) {
				_player.barAnimator.InitMaxDoki (_dokiMax);
			}

			// Starting at the max makes the next assignment count as a decrease of max minus
			// target, so SetLessDoki runs: max 200 at 50 percent gives 100 and animates a drop of
			// 100.
			_currentDokiPoints = _dokiMax;

			CurrentDokiPoints = Mathf.RoundToInt ((float)dokiPercentStartPoints * (float)_dokiMax / 100.0f);
		}

		protected int CurrentDokiPoints{
			get{ 
				return _currentDokiPoints; 
			}
			set{
				if (value < 0) {
					value = 0;
				}
				if (value > _dokiMax) {
					value = _dokiMax;
				}

				// The animated amount is the clamped difference: from 90 with max 100, adding 30
				// clamps to 100 and animates only 10.
				bool dokiIncrease = _currentDokiPoints < value;
				int increaseAmount = Mathf.Abs(_currentDokiPoints - value);

				if (_player.Player == Player.Player1) {
					Debug.Log ("Doki dif : " + increaseAmount + " start " + _currentDokiPoints + " value " + value + " adding? " + dokiIncrease);
				}
				
				_currentDokiPoints = value;
				if (_player.barAnimator) {
					if (dokiIncrease) {
						_player.barAnimator.StartCoroutine(_player.barAnimator.SetPlusDoki (increaseAmount));
					} else {
						_player.barAnimator.StartCoroutine(_player.barAnimator.SetLessDoki (increaseAmount));
					}
				}
			}
		}


		public int DokiPoint{
			get{ return _currentDokiPoints; }
		}

		public int DokiMax{
			get{ return _dokiMax; }
		}

		public float DokiPercent{
			get{ return DokiPoint / (float)DokiMax; }
		}

		public void InitDokiRound(){
			if (_player.barAnimator) {
				_player.barAnimator.InitMaxDoki (_dokiMax);

				// Fill Doki in Animation
				_player.barAnimator.StartCoroutine(_player.barAnimator.SetLessDoki (_dokiMax - _currentDokiPoints, false));
			}
		}

		public void RegenDoki(float successRate, Vector3 rectT, float modifier = 1){
			// Calculate finalDokiPoint
			int finalDokiPoint = Mathf.CeilToInt(Mathf.Lerp(0, GameManager.instance.statsManager.GetFinalDokiGen(_player.Player) * modifier, successRate));

				CurrentDokiPoints += finalDokiPoint;
		}

		public void SetCurrentDoki(int dokiPoint){
			Debug.Log ("Doki Setted : " + dokiPoint);
			CurrentDokiPoints = dokiPoint;
		}

		public void LaunchJinRai(UserJinRai userJinrai){
			if (userJinrai != null) {
				JinRai jinrai = GameManager.instance.JinraisItems.GetFromId(userJinrai.jinRaiId);

				if (jinrai != null) {
					// The cost is the base cost times the type-specific modifier, rounded. Because
					// the setter clamps at zero, the launch still goes through when doki is short.
					CurrentDokiPoints -= Mathf.RoundToInt(jinrai.dokiCost * GameManager.instance.statsManager.GetModifiedDokiCost(_player.Player, jinrai.typeId));
					Debug.Log("DokiManager::LaunchJinrai : Remove " + (jinrai.dokiCost * GameManager.instance.statsManager.GetModifiedDokiCost(_player.Player, jinrai.typeId)) + " doki" +
						"\nDoki Cost = " + jinrai.dokiCost + 
						"\nDoki Modifier = " + GameManager.instance.statsManager.GetModifiedDokiCost(_player.Player, jinrai.typeId));
					
					if (jinraiLaunched != null) {
						jinraiLaunched(jinrai.typeId);
					}

				} else {
					Debug.LogError("Launch Jinrai failed (DokiManager).\n Jinrai not found ... (Userjinrai : " + userJinrai.Name + " ID : " + userJinrai.jinRaiId + ")");
				}
			} else {
				Debug.LogError("Launch Jinrai failed (DokiManager).\n User jinrai null...");
			}
		}

		public void SetMaxDoki(int dokiMax){
			// Keeps the fill ratio across the resize: 50 of 100 resized to 160 becomes 80.
			float currentPercent = (float)(_currentDokiPoints) / (float)_dokiMax;
			_dokiMax = dokiMax;
			if (_player.barAnimator) {
				_player.barAnimator.InitMaxDoki (_dokiMax, false);
			}
			CurrentDokiPoints = Mathf.RoundToInt(currentPercent * _dokiMax);
		}

		public void UseDoki(int dokiPoints){
			CurrentDokiPoints -= dokiPoints;
		}

	}
