using UnityEngine;
using System;

namespace BKWatcher
{
	/// <summary>
	/// Base class for an watcher to watch conditions.
	/// The Unlocked event to attach to a callback.
	/// It should be instanciate throught a manager class.
	/// This class is abstract, it should be derive to be instanciated.
	/// </summary>
	public abstract class Watcher
	{
		public enum WatchLocation
		{
			MainMenu,
			SystemFight,
			Phase4,
			None
		}

		public enum Tag
		{
			Level,
			Games,
			Rank,
			Spirits,
			Forge,
			Weapons,
			Shields
		}

		/// <summary>
		/// Subscribes the watching value.
		/// </summary>
		protected abstract void SubscribeWatchingValue(Action checkAchievement);

		/// <summary>
		/// Checks if all the necesserray values to unlock this achievement are fullfilled.
		/// </summary>
		/// <returns>The conditions.</returns>
		protected abstract bool CheckConditions();

		/// <summary>
		/// Unsubscribes the watching value.
		/// </summary>
		/// <param name="checkAchievement">Check achievement.</param>
		protected abstract void UnsubscribeWatchingValue( Action checkAchievement );
		
		/// <summary>
		/// Procedure to envoke when the watcher is unlocked.
		/// </summary>
		private event Action ConditionsComplete;

		/// <summary>
		/// A null callback is ignored, so a watcher can be built without one and subscribed later.
		/// </summary>
		public Watcher( Action onConditionComplete )
		{
			this.SubscribeConditionComplete(onConditionComplete);
		}

		/// <summary>
		/// Subscribes the condition complete.
		/// </summary>
		/// <param name="onConditionComplete">On condition complete.</param>
		public void SubscribeConditionComplete( Action onConditionComplete)
		{
			if (onConditionComplete != null) 
			{
				this.ConditionsComplete += onConditionComplete;
			}
		}

		/// <summary>
		/// Starts the watching.
		/// </summary>
		public virtual void StartWatching()
		{
			// Subscribing first and then checking once means the callback fires at once if the
			// condition already holds, and also fires on later changes.
			this.SubscribeWatchingValue( this.CheckAchievementConditions );

			this.CheckAchievementConditions();
		}

		/// <summary>
		/// Nothing here unsubscribes after success, so every notification that finds the conditions
		/// true invokes the callbacks again.
		/// </summary>
		protected virtual void CheckAchievementConditions()
		{
			// Check conditions
			if (this.CheckConditions() && this.ConditionsComplete != null) 
			{
				// Envoke procedure
				this.ConditionsComplete();
			}
		}

		/// <summary>
		/// Ends the watching.
		/// </summary>
		public virtual void EndWatching()
		{	
			// Unsubcribe
			this.UnsubscribeWatchingValue(this.CheckAchievementConditions);
		}

		/// <summary>
		/// Returns null without trying to create anything when no callback is given. The type name
		/// must be resolvable by Type.GetType, and the type needs a public (string[], Action)
		/// constructor. Any failure, including an unknown name, is logged and gives null.
		/// </summary>
		public static Watcher GetWatcher( Action onConditionComplete, string watcherStringType, string[] attributes )
		{
			// Check if a callback exist to procedure
			Watcher instance = null;

			if (onConditionComplete != null) 
			{
				// Type catching
				try
				{
					// Get type of the watcher to initialize
					Type instanceType = Type.GetType(watcherStringType);

					// The argument order must match the derived constructor (attributes,
					// callback).
					instance = (Watcher)Activator.CreateInstance( instanceType, new object[2] { attributes, onConditionComplete} );
				}
				catch(Exception ex)
				{
					instance = null;
					Debug.LogError("Can't get watcher : " + ex.Message + "\n" + ex.StackTrace);
				}
			}

			return instance;
		}
	}
}
