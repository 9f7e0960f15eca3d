/*
 * Measures time from construction against Time.time. timesup latches true once maxDelay seconds
 * have passed, but it updates only when Refresh or GetRemainingTime runs.
 */
using UnityEngine;

public class Countdown
{
	public float maxDelay;

	public float _lastRefreshTime;
	
	//Public
	public bool timesup;
	
	public Countdown(float _maxDelay)
	{
		maxDelay = _maxDelay;
		if(_lastRefreshTime <= 0f)
			_lastRefreshTime = Time.time;
	}
	
	
	public void Refresh()
	{
		float now = Time.time;
		float elapsedTime = now - _lastRefreshTime;
		if (elapsedTime >= maxDelay)
		{
			timesup = true;
		}
	}
	
	public float GetRemainingTime()
	{
		Refresh ();
		// The result goes negative after expiry: with maxDelay 30, a read at 32 s returns -2.
		return maxDelay - (Time.time - _lastRefreshTime);
	}
}
