// Missing game type, written from its callers: the player's energy (kept in the profile, user.energy): spending, gifts, and the
// regeneration of one energy every RecoverTime seconds up to MaxEnergy, online (UpdateTimePassed) and while away (Recover).
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class EnergyTracker
{
	private const string LastRecoverKey = "EnergyLastRecover";

	public int MaxEnergy = 5;
	// Seconds to regain one energy.
	public float RecoverTime = 600f;

	public event Action energyChanged;

	// Seconds counted towards the next energy.
	private float _passed;

	public int Energy
	{
		get { return Profil != null ? Profil.user.energy : 0; }
	}

	public bool isMaxEnergy
	{
		get { return Energy >= MaxEnergy; }
	}

	private static PlayerProfil Profil
	{
		get { return GameManager.instance != null && GameManager.instance.playerProfil != null && GameManager.instance.playerProfil.user != null ? GameManager.instance.playerProfil : null; }
	}

	private static bool ProfilLoaded
	{
		get { return Profil != null && Profil.user.userId > 0; }
	}

	/// Adds what was regained while the game was away, once the player's profile is loaded.
	public void Recover()
	{
		if (!ProfilLoaded)
		{
			if (EnergyMgr.instance != null)
				EnergyMgr.instance.StartCoroutine(RecoverWhenLoaded());
			return;
		}

		DateTime now = DateTime.UtcNow;
		DateTime last = now;
		string saved = PlayerPrefs.GetString(LastRecoverKey, string.Empty);
		long ticks;
		if (long.TryParse(saved, out ticks) && ticks <= now.Ticks)
			last = new DateTime(ticks, DateTimeKind.Utc);

		float away = (float)(now - last).TotalSeconds;
		_passed = 0f;
		if (isMaxEnergy)
		{
			SaveRecoverDate();
			RaiseChanged();
			return;
		}

		_passed = away;
		UpdateTimePassed(ref _passed);
		SaveRecoverDate();
		RaiseChanged();
	}

	private IEnumerator RecoverWhenLoaded()
	{
		while (!ProfilLoaded)
			yield return null;
		Recover();
	}

	/// Turns whole RecoverTimes of the counted time into energy; keeps the rest.
	public void UpdateTimePassed(ref float timePassed)
	{
		if (RecoverTime <= 0f || timePassed < RecoverTime || isMaxEnergy)
		{
			_passed = isMaxEnergy ? 0f : timePassed;
			return;
		}

		int regained = (int)(timePassed / RecoverTime);
		timePassed -= regained * RecoverTime;
		_passed = timePassed;
		AddEnergy(regained);
	}

	public float GetRecoverPassedTime()
	{
		return _passed;
	}

	/// Adds energy (regeneration, gifts, refills), up to MaxEnergy, and commits it.
	public void AddEnergy(int energy, Action<object, Exception, object> callback = null)
	{
		if (Profil == null)
		{
			if (callback != null) callback(null, new Exception("No player profile."), null);
			return;
		}

		Profil.user.energy = Mathf.Min(Energy + energy, Mathf.Max(Energy, MaxEnergy));
		if (isMaxEnergy) _passed = 0f;
		SaveRecoverDate();
		Profil.Commit(new object[] { new UpdateTag[] { UpdateTag.Energy } }, callback);
		RaiseChanged();
	}

	/// Spends energy if there is enough; the callback tells whether it was spent.
	public void SpendEnergy(int energy, Action<bool> callback)
	{
		if (Profil == null || Energy < energy)
		{
			if (callback != null) callback(false);
			return;
		}

		// Regeneration starts when the energy falls below the maximum.
		if (isMaxEnergy) _passed = 0f;
		Profil.user.energy -= energy;
		SaveRecoverDate();
		RaiseChanged();

		Profil.Commit(new object[] { new UpdateTag[] { UpdateTag.Energy } }, delegate (object obj, Exception error, object userState)
		{
			if (error != null)
			{
				Profil.user.energy += energy;
				RaiseChanged();
			}
			if (callback != null) callback(error == null);
		});
	}

	private void SaveRecoverDate()
	{
		PlayerPrefs.SetString(LastRecoverKey, (DateTime.UtcNow.Ticks - (long)(_passed * TimeSpan.TicksPerSecond)).ToString());
		PlayerPrefs.Save();
	}

	private void RaiseChanged()
	{
		if (energyChanged != null) energyChanged();
	}
}
