// Missing game type, written from its callers: on a Text showing an amount (gems, battle points...), counts it up or down to its new value.
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class AnimTextValueChange : MonoBehaviour
{
	public float duration = 0.5f;

	private Text _text;
	private float _from;
	private int _target;
	private float _time = -1f;

	public void Add(int amount)
	{
		Change(Shown() + amount);
	}

	public void Remove(int amount)
	{
		Change(Shown() - amount);
	}

	/// Counts from the amount shown to that value.
	public void Change(int value)
	{
		_from = Shown();
		_target = value;
		_time = 0f;
	}

	// The amount shown, or the one being counted to.
	private int Shown()
	{
		if (_text == null) _text = GetComponent<Text>();
		return _time >= 0f ? _target : ParseShown();
	}

	private int ParseShown()
	{
		int value;
		string digits = _text.text.Replace(" ", string.Empty);
		return int.TryParse(digits, out value) ? value : 0;
	}

	void Update()
	{
		if (_time < 0f) return;

		_time += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(_time / duration) : 1f;
		_text.text = Mathf.RoundToInt(Mathf.Lerp(_from, _target, t)).ToSpaceString();
		if (t >= 1f) _time = -1f;
	}
}
