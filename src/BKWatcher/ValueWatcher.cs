using UnityEngine;
using System;
using BKComparison;

namespace BKWatcher
{
	/// <summary>
	/// Achievement value watcher.
	/// Watch all occasions to unlock an achievement determined by an original value.
	/// This class is abstract, it should be derive to be instanciated.
	/// </summary>
	public abstract class ValueWatcher : Watcher
	{
		protected float _triggerValue;
		protected BKComparison.ComparativeKey _triggerComparativeKey;

		/// <summary>
		/// Constructos for the value watcher
		/// </summary>
		/// <param name="attributes">Can contain the trigger value or/and the comparison key for the watcher.</param>
		public ValueWatcher( string[] attributes, Action onConditionComplete) : base(onConditionComplete)
		{
			// attributes[0] is the trigger value and attributes[1] the comparison key name. A
			// parse failure or a too-short array is only logged, so the watcher is still built
			// with whatever defaults remain at that point.
			try
			{	
				// Try to convert trigger value and comparison key
				_triggerComparativeKey = (BKComparison.ComparativeKey)((int) Enum.Parse(typeof(BKComparison.ComparativeKey), attributes[1]));
				// Parsed as an int even though it is stored as a float, so text such as "2.5"
				// throws and leaves the trigger value at 0.
				_triggerValue = int.Parse( attributes[0] );
			}
			catch(Exception ex)
			{
				Debug.LogError("AchievementValueWatcher:Constructor: " + ex.Message + "\n" + ex.StackTrace );
			}
		}

		/// <summary>
		/// Gets the watching value.
		/// Only way to get the value.
		/// </summary>
		/// <value>The watching value.</value>
		protected abstract float WatchingValue { get; }

		/// <summary>
		/// Checks if the conditions is fullfilled with a comparison between watching value and trigger value.
		/// </summary>
		/// <returns>The conditions.</returns>
		protected override bool CheckConditions()
		{
			// Use the comparison tool with the comparison key to check conditions
			return BKComparison.ComparisonTool.CheckFloatComparativeKey(_triggerComparativeKey, WatchingValue, _triggerValue);
		}
	}
}
