using UnityEngine;
using ValueChangerTool;

/// <summary>
/// Value changer component.
/// </summary>
public class ValueChangerComponent : MonoBehaviour 
{
  public enum ValueChangerType {TimeScale, AnimatorSpeed};

  public ValueChangerType valueType;

  private ValueBase _value;

  // Use this for initialization
  private void Start () 
  {
    // The value is created only in Start. AnimatorSpeed drives the "AnimationSpeedValue" float
    // parameter of the Animator on this object.
    switch (valueType) 
    {
      case ValueChangerType.TimeScale:
        _value = new TimeScaleValue();
        break;

      case ValueChangerType.AnimatorSpeed:
        _value = new AnimatorSpeedValue(GetComponent<Animator>(), "AnimationSpeedValue");
        break;
    }

  }

  /// <summary>
  /// Sets the value.
  /// </summary>
  /// <param name="value">Value.</param>
  public void SetValue(float value)
  {
    // Null until Start, so calls made before Start are dropped.
    if(_value != null)
          _value.Value = value;
  }

}
