	/*
	 * Keeps one shared multiplier, starting at 1, that IncreaseMultiplicator raises up to
	 * maxMultiplicator and timestamps. Once maxDelay seconds pass without an increase, reading
	 * Multiplicator resets it to 1.
	 */
	using UnityEngine;

	public class P4AdTimer
	{
		public static float maxDelay;

		static float _lastRefreshTime;
		static uint _multiplicator = 1;
		public static uint maxMultiplicator = 4;

		public static int Multiplicator
		{
			get
			{
				Refresh();
				return (int)_multiplicator;
			}
		}

		public static void Init(float _maxDelay, uint _maxMultiplicator)
		{
			maxDelay = _maxDelay;

			if(_lastRefreshTime <= 0)
			{
				_lastRefreshTime = Time.time;
			}
		}

		public static void Refresh()
		{
			float timeFound = Time.time;

			float deltaTime = timeFound - _lastRefreshTime;

			if(deltaTime >= maxDelay)
			{
				_multiplicator = 1;
			}
		}

		public static void IncreaseMultiplicator(uint _times = 1)
		{
			_lastRefreshTime = Time.time;

			_multiplicator += _times;
			if(_multiplicator > maxMultiplicator)
			{
				_multiplicator = maxMultiplicator;
			}
		}

		public static float GetRemainingTime()
		{
			// This goes negative once the delay has run out. For example, with maxDelay 30 and 40
			// seconds since the last increase, it returns -10.
			return maxDelay - (Time.time - _lastRefreshTime);
		}
	}
