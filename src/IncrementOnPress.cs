// Missing game type, written from its callers: a button that, while held, keeps telling the listeners to increment.
using UnityEngine;
using UnityEngine.EventSystems;

public class IncrementOnPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public delegate void Incrementhandler();

	public static event Incrementhandler OnIncrement;

	public float interval = 0.1f;

	private bool _pressed;
	private float _timer;

	public void OnPointerDown(PointerEventData eventData)
	{
		_pressed = true;
		_timer = 0f;
		Raise();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		_pressed = false;
	}

	void Update()
	{
		if (!_pressed || interval <= 0f) return;

		_timer += Time.deltaTime;
		while (_timer >= interval)
		{
			_timer -= interval;
			Raise();
		}
	}

	private static void Raise()
	{
		if (OnIncrement != null) OnIncrement();
	}
}
