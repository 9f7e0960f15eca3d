// Missing game type, written from its callers: a bar that fills from the last value to the current one within [min, max], then tells it is done.
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
	public Image fill;
	public float duration = 1f;

	public event Action OnFinish;

	private ProgressValue _value;
	private float _time = -1f;

	public void Init(ProgressValue value)
	{
		_value = value;
		_time = 0f;
		fill.fillAmount = Ratio(value.last);
	}

	private float Ratio(int v)
	{
		return _value.max > _value.min ? (float)(v - _value.min) / (_value.max - _value.min) : 1f;
	}

	void Update()
	{
		if (_time < 0f) return;

		_time += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(_time / duration) : 1f;
		fill.fillAmount = Mathf.Lerp(Ratio(_value.last), Ratio(_value.current), t);

		if (t >= 1f)
		{
			_time = -1f;
			if (OnFinish != null) OnFinish();
		}
	}
}
