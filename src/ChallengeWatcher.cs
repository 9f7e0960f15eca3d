/*
 * Holds serialized watcher settings and builds a BKWatcher.Watcher from its type name and
 * attributes, with a callback run when its conditions complete.
 */
using UnityEngine;

[System.Serializable]
public class ChallengeWatcher : BaseC
{
	public string watcherType;
	public string[] watcherAttributes;
	public BKWatcher.Watcher.WatchLocation watchingLocation;

	public BKWatcher.Watcher GetWatcher(System.Action OnConditionsComplete)
	{
		return BKWatcher.Watcher.GetWatcher(OnConditionsComplete, watcherType, watcherAttributes);
	}
}
