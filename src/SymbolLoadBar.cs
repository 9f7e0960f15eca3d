/*
 * Symbol bar that sends its state to the first child's Animator as a trigger named after the enum
 * value, starting as Surprised. A pointer press starts LoadBarAnimation's DestroySymbol coroutine
 * with 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SymbolLoadBar : MonoBehaviour, IPointerDownHandler
{
	public enum State
	{
		Surprised,
		Energetic
	}

	public State state;

	private void Start()
	{
		Surprised();
	}

	public void Energetic()
	{
		state = State.Energetic;
		// Trigger names come from the State names, so renaming a value needs a matching Animator
		// trigger.
		base.transform.GetChild(0).GetComponent<Animator>().SetTrigger(state.ToString());
	}

	public void Surprised()
	{
		state = State.Surprised;
		base.transform.GetChild(0).GetComponent<Animator>().SetTrigger(state.ToString());
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		StartCoroutine(LoadBarAnimation.Instance.DestroySymbol(0f));
	}
}
