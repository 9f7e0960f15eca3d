using UnityEngine;
using System.Collections;


namespace ValueChangerTool
{
	/// <summary>
	/// Value changer tool.
	/// </summary>
	public class ValueChanger 
	{

    /// <summary>
    /// The _parent script.
    /// </summary>
    private MonoBehaviour _parentScript;

    /// <summary>
    /// The _last changed timescale.
    /// </summary>
    private float _lastChangedTimeScale = -1f;

    /// <summary>
    /// The _last timescale.
    /// </summary>
    private float _lastTimeScale = -1f;

    private ValueBase valueType;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="callingScript"></param>
    public ValueChanger(MonoBehaviour callingScript, ValueBase value)
    {
      valueType = value;
      _parentScript = callingScript;

      // -1 is the "nothing saved" marker for both fields. TimeScaleEnable and both restore methods
      // test for it, so a real value of -1 cannot be saved.
      _lastTimeScale = -1;
      _lastChangedTimeScale = -1;
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="ValueChangerTool.ValueChanger"/> timescale enable.
    /// </summary>
    /// <value><c>true</c> if timescale enable; otherwise, <c>false</c>.</value>
    public bool TimeScaleEnable
    {
      get{return (_lastTimeScale != -1f);}
    }

    /// <summary>
    /// Changes the timescale.
    /// </summary>
    /// <param name="timeScale">Timescale.</param>
    public void ChangeTimeScale(float timeScale, float duration = 0)
    {
      // A non-zero duration runs as a coroutine on the parent script: the change applies at once
      // and is restored after that many real seconds.
      if(duration != 0)
      {
        _parentScript.StartCoroutine(ChangeTimeScaleForTime(timeScale, duration));
      }
      else
      {
        // Each immediate change overwrites the saved value, so 1 → 0.5 → 0.2 restores to 0.5, not
        // 1.
        _lastTimeScale = valueType.Value;

        valueType.Value = timeScale;
      }
    }

    /// <summary>
    /// Restore last timescale value save in the ValueChanger object
    /// </summary>
    public void RestoreTimeScale()
    {        
      // Restore is one-shot; it clears the saved value, so a second call does nothing.
      if (_lastTimeScale != -1f)
      {
        valueType.Value = _lastTimeScale;

        _lastTimeScale = -1f;
      }
    }

    /// <summary>
    /// Restore last timescale value save in the ValueChanger object with a smooth transition
    /// </summary>
    public void RestoreSmoothTimeScale(float duration)
    {        
      // Skipped while a smooth restore is running or when nothing is saved.
      if (_lastChangedTimeScale == -1f && _lastTimeScale != -1f)
      {
        _parentScript.StartCoroutine(RestoreTimeScaleOverTime(duration));
      }
    }

    /// <summary>
    /// Restore last timescale on time
    /// </summary>
    /// <returns>The time scale over time.</returns>
    /// <param name="duration">Duration.</param>
    private IEnumerator RestoreTimeScaleOverTime(float duration)
    {
      _lastChangedTimeScale = valueType.Value;

      // Uses real time, so the transition still progresses at a timescale of 0. With a 2 s
      // duration going from 0.2 to 1, the value is 0.6 after 1 s.
      float startTime = Time.realtimeSinceStartup;
      float pauseEndTime = startTime + duration;
      float percent = 0;

      while(Time.realtimeSinceStartup < pauseEndTime )
      {
        percent = (Time.realtimeSinceStartup - startTime) / (pauseEndTime - startTime);

        valueType.Value = Mathf.Lerp(_lastChangedTimeScale, _lastTimeScale, percent);

        yield return 0;
      }

      // Snaps to the exact saved value, since the last loop step stops short of percent 1.
      RestoreTimeScale();

      _lastChangedTimeScale = -1f;
    }

    /// <summary>
    /// Changes the time scale for time.
    /// </summary>
    /// <returns>The time scale for time.</returns>
    /// <param name="timeScale">Time scale.</param>
    /// <param name="duration">Duration.</param>
    private IEnumerator ChangeTimeScaleForTime(float timeScale, float duration)
    {
      ChangeTimeScale(timeScale, 0);

      // Real time keeps the wait from stalling when the timescale is 0.
      float pauseEndTime = Time.realtimeSinceStartup + duration;

      while (Time.realtimeSinceStartup < pauseEndTime )
      {
        yield return 0;
      }

      RestoreTimeScale();
    }
	}

	/// <summary>
	/// Base of a value that can be changed.
	/// </summary>
	public abstract class ValueBase
	{
    public abstract float Value { get; set; }
	}

	/// <summary>
	/// Value bound to the global timescale.
	/// </summary>
	public class TimeScaleValue : ValueBase
	{
    public override float Value
    {
      get { return Time.timeScale; }
      set { Time.timeScale = value; }
    }
	}

	/// <summary>
	/// Value bound to a float parameter of an animator.
	/// </summary>
	public class AnimatorSpeedValue : ValueBase
	{
    private Animator animator;
    private string speedParameterName;

    public AnimatorSpeedValue(Animator animator, string speedParameterName)
    {
      this.animator = animator;
      this.speedParameterName = speedParameterName;
    }

    public override float Value
    {
      get { return animator.GetFloat(speedParameterName); }
      set { animator.SetFloat(speedParameterName, value); }
    }
	}
}
