using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Events caller.
/// Allows to raise event from interface with a simple indexes list
/// 
/// How to use it :
/// Create a GameObject with EventsCaller attach in the scene.
/// In the property you can add elements stored by eventObjectList with a gameObject and a string argument (please verify the already develloped scripts / classes in the project in order to know the type of need string argument)
/// Finally integrate IEventCaller interface in th targeted script (in example above, please see CreateCharacterEventManager) and implement "EventImplementation" method.
/// 
/// After all this steps you can raise the event using EventsCaller.RaiseEvent(indexEvent) method
/// </summary>
public class EventsCaller : MonoBehaviour
{
	[System.Serializable]
	public struct EventCallable
	{
		public GameObject eventObject;
		public string argument;
		public string componentName;
		/// <summary>
		/// Filled in during Start; entries set up in the Inspector hold null here until then.
		/// </summary>
		public IEventCaller eventInterface;
	}

	//Public

	/// <summary>
	/// List of element to raise as callable event
	/// </summary>
	public List<EventCallable> eventObjects = new List<EventCallable>();

	// Use this for initialization
	void Start ()
	{
		if (eventObjects.Count > 0)
		{
			for (int i = 0; i < eventObjects.Count; i++)
			{
				EventCallable callable = eventObjects[i];
				// An empty name or "Default" takes the first IEventCaller on the object; any other
				// name must match a class name.
				if(callable.componentName != string.Empty && callable.componentName != "Default")
				{
					callable.eventInterface = GetComponentByName(callable.eventObject, callable.componentName);
				}
				else
				{
					callable.eventInterface = callable.eventObject.GetComponent<IEventCaller>();

					if(callable.eventInterface == null)
					{
						Debug.LogError("EventsCaller::Start : Event object " + callable.eventObject + " doesn't have an IEventInterface inherited script.");
						// Returning here leaves this entry and every later one unresolved, so
						// RaiseEvent logs an error for them.
						return;
					}
				}

				// EventCallable is a struct, so the edited copy must be written back or the
				// resolved interface is lost.
				eventObjects[i] = callable;
			}
		}
	}

	/// <summary>
	/// Raises an event with index
	/// </summary>
	/// <param name="indexEvent">Index event.</param>
	public void RaiseEvent(int indexEvent)
	{
		if(eventObjects.Count > 0)
		{
			// An out-of-range index is logged rather than thrown.
			if(indexEvent >= 0 && indexEvent < eventObjects.Count)
			{
				EventCallable callable = eventObjects[indexEvent];

				if (callable.eventObject != null)
				{
					if(callable.eventInterface != null)
					{
						callable.eventInterface.EventImplementation(callable.argument);
					}
					else
					{
						Debug.LogError("EventsCaller::RaiseEvent : Event object " + callable.eventObject + " doesn't have an IEventInterface inherited script.");
						return;
					}
				}
				else
				{
					Debug.LogError("EventsCaller::RaiseEvent : Event object ID = " + indexEvent + " is null.");
					return;
				}
			}
			else
			{
				Debug.LogError("EventsCaller::RaiseEvent : Event index is invalid.");
			}
		}
		else
		{
			Debug.LogError("EventsCaller::RaiseEvent : Objects list is empty.");
		}
	}

	/// <summary>
	/// Raises the all events.
	/// </summary>
	public void RaiseAllEvents()
	{
		if(eventObjects.Count > 0)
		{
			// Unlike RaiseEvent, a bad entry is logged and the loop carries on with the rest.
			for(int i = 0; i < eventObjects.Count; i++)
			{
				EventCallable callable = eventObjects[i];
				
				if (callable.eventObject != null)
				{
					if(callable.eventInterface != null)
					{
						callable.eventInterface.EventImplementation(callable.argument);
					}
					else
					{
						Debug.LogError("EventsCaller::RaiseAll : Event object " + callable.eventObject + " doesn't have an IEventInterface inherited script.");
					}
				}
				else
				{
					Debug.LogError("EventsCaller::RaiseAll : Event object ID = " + i + " is null.");
				}
			}
		}
		else
		{
			Debug.LogError("EventsCaller::RaiseAll : Objects list is empty.");
		}
	}

	private IEventCaller GetComponentByName(GameObject eventObject, string componentName)
	{
		IEventCaller[] components = eventObject.GetComponents<IEventCaller>();

		if(components.Length > 0)
		{
			for(int i = 0; i < components.Length; i++)
			{
				// GetType().Name is the class name without its namespace; the first match wins.
				if(components[i].GetType().Name == componentName)
				{
					return components[i];
				}
			}
		}
		else
		{
			Debug.LogError("EventsCaller::GetComponentByName : There is not component inherited from IEventInterface in " + eventObject + ".");
			return null;
		}
		
		Debug.LogError("EventsCaller::GetComponentByName : " + componentName + " has not been found in " + eventObject + ".");
		return null;
	}

	void OnDestroy()
	{
		eventObjects.Clear();
		// The list is null after destruction, so RaiseEvent or RaiseAllEvents called afterwards
		// throws.
		eventObjects = null;
	}
}
