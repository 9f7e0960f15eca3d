/*
 * Counts the hits of a chained attack and deals a hit to the target's opponent on each impact,
 * with an optional shock particle and camera shake. InitCycles sets the expected hit count first,
 * and animation events reach Impact through EventImplementation. The final hit clears the
 * opponent's Chain animator flag and passes true as the last ParticleDamage argument.
 */
using UnityEngine;

public class CorpToCorp : FXTarget, IEventCaller
{
	public Player player;
	public GameObject particleShock;
	public bool shakeToImpact = true;

	private int _totalCycles;
	/// <summary>
	/// This field is static, so every instance shares one count; InitCycles with reset false keeps
	/// counting on from earlier hits.
	/// </summary>
	private static int _cycles;

	public void InitCycles(int cycles, bool reset)
	{
		_totalCycles = cycles;
		if (reset)
		{
			_cycles = 0;
		}
	}

	private void StopChain()
	{
		target.opponent.animator.SetBool("Chain", false);
	}

	public void Impact()
	{
		if (particleShock != null)
		{
			GameObject particle = Instantiate(particleShock, base.transform.position, Quaternion.identity) as GameObject;
			// Odd player values mirror the particle on X.
			if ((int)player % 2 == 1)
			{
				particle.transform.localScale = new Vector3(-particle.transform.localScale.x, particle.transform.localScale.y, particle.transform.localScale.z);
			}
		}
		_cycles++;
		if (shakeToImpact)
		{
			target.SimpleCameraShake();
		}
		// Example with 3 cycles: hits one and two take the else branch and hit three stops the
		// chain. A fourth event still passes the guard below, so it spawns the particle and shake
		// but deals no damage.
		if (_totalCycles == _cycles)
		{
			StopChain();
			target.ParticleDamage(target.opponent.gameObject, true, true);
		}
		else if (_cycles < _totalCycles)
		{
			target.ParticleDamage(target.opponent.gameObject, true, false);
		}
	}

	public void EventImplementation(string argument = null)
	{
		if (_cycles <= _totalCycles)
		{
			Impact();
		}
	}
}
