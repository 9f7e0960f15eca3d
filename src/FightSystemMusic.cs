/*
 * Keeps one music object alive across scenes and switches between phase tracks only on a bar
 * boundary. Play records the requested snapshot and arms a flag. On each on-beat frame, Update
 * advances a 4-beat, 8-measure counter. When the counter sits at beat 1 of measure 1 and the flag
 * is armed, it starts the matching source, moves the mixer to the snapshot of the same name, and
 * stops every other source.
 */
using UnityEngine;
using UnityEngine.Audio;

public class FightSystemMusic : MonoBehaviour 
{
	public enum SnapShot
	{
		Phase1,
		Phase2,
		Phase3,
		IntroPhase1,
		IntroPhase2,
		IntroPhase3
	}
	public AudioSource[] audioSources;
	public static FightSystemMusic instance;
	public AudioMixer mixer;
	public BeatObserver _beatObserver;
	public int beat;
	public int measure = 1;

	private bool _canPlay;
	private SnapShot _snapshot;

	void Awake()
	{
		if (instance == null)
		{
			DontDestroyOnLoad(gameObject);
			tag = "Destroy-Zone";
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void Update()
	{
		if ((_beatObserver.beatMask & SynchronizerData.BeatType.OnBeat) == SynchronizerData.BeatType.OnBeat)
		{
			if (beat == 1 && measure == 1 && _canPlay)
			{
				// The snapshot's enum value is used as the array index, so audioSources must be
				// ordered like SnapShot and the mixer must hold snapshots with the same names.
				audioSources[(int)_snapshot].Play();
				AudioMixerSnapshot snap = mixer.FindSnapshot(_snapshot.ToString());
				snap.TransitionTo(0.0f);
				_canPlay = false;

				for (int i = 0; i < audioSources.Length; i++)
				{
					if (i != (int)_snapshot )
					{
						audioSources[i].Stop();
					}
				}

				_canPlay = false;
			}
			if (beat < 4)
			{
				beat++;
			}
			else
			{
				beat = 1;
				if (measure < 8)
				{
					measure++;
				}
				else
				{
					measure = 1;
				}
			}
		}
	}

	public void
		Play(SnapShot snapshot)
	{
		_snapshot = snapshot;
		_canPlay = true;
	}
}
