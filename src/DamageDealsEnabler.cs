/*
 * Once the delay has passed after enabling, subscribes to the opponent's damageDeals event. On the
 * first event it unsubscribes and calls Disable.
 */
using UnityEngine;

public class DamageDealsEnabler : Enabler
{
	public Fighterz opponent;
	public float delay;

	private void OnEnable()
	{
		Invoke("DisableOnDamageDeals", this.delay);
	}

	private void DisableOnDamageDeals()
	{
		if (opponent != null)
		{
			opponent.damageDeals += OnDamageDeals;
		}
	}

	private void OnDamageDeals()
	{
		opponent.damageDeals -= OnDamageDeals;
		// With opponent cleared, a later delayed subscription does nothing until a new opponent is
		// assigned.
		opponent = null;
		this.Disable();
	}
}
