/*
 * Wires events to method calls by name. A CustomEventRaiser pairs one source event, stored as
 * "Component/Event" on a GameObject, with target entries stored as "Component/Method".
 * SubscribeEvent finds the event by reflection and attaches one of two private handlers, which
 * call each target in turn when the event fires. EventSender hosts three keyed events raised
 * through Launch, subscribes its serialized raisers in Awake, and builds further raisers at
 * runtime from MethodPath pairs. CustomEvent can also list a GameObject's public events or methods
 * in the same slash-separated form.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CustomEventRaiser
{ 
	//Static    ---------------------------------------------------------------
	public static string _NoneDefault = "None";
	//--------------------------------------------------------------------------

	//Classe
	[System.Serializable]
	public class CustomEvent
	{
		//PUBLIC
		//----------------------
		public GameObject customEventObject;
		/// <summary>
		/// Choices filled by FillPublicEventsInfo, each written as "TypeName/MemberName".
		/// </summary>
		public List<string> _methodsList;
		/// <summary>
		/// Chosen "Component/Member" string, split on the slash by SubscribeEvent and by the launch
		/// handlers; reset to "None" when there is nothing to list.
		/// </summary>
		public string selectedCustomEvent;
		//----------------------

		//STATIC
		//--------------------------------------------------------------------------------------
		public static int lastSelectedItemIndex = 0;
		public static int lastSelectedItemMethodIndex = 0;
		public static bool lastSelectedItemIsEvent = false;
		/// <summary>
		/// Object the list was last built from; UpdateCustomEvent compares against it so the list
		/// is not rebuilt on every call.
		/// </summary>
		public GameObject _lastTargetObject = null;
		//--------------------------------------------------------------------------------------

		//Index pour l'item Event
		public int customEventRaiserIndex;
		//Index pour l'item Method
		public int customMethodRaiserIndex;
		//Vrai si Event est sélectionné, sinon Method est sélectionné
		public bool isEvent;

		public bool isInit;

		/// <summary>
		/// methodRaiserIndex defaults to -1 for a source event; AddCustomEvent passes each target's
		/// position instead.
		/// </summary>
		public CustomEvent(int eventRaiserIndex, bool isevent, int methodRaiserIndex = -1)
		{
			customEventObject = null;
			_lastTargetObject = null;
			selectedCustomEvent = _NoneDefault;
			_methodsList = new List<string>();

			customEventRaiserIndex = eventRaiserIndex;
			customMethodRaiserIndex = methodRaiserIndex;
			isEvent = isevent;

			isInit = false;
		}

		public void CustomEventItemSelected(object item)
		{
			selectedCustomEvent = item.ToString();
		}

		public void ForceUpdateCustomEvent()
		{
			FillPublicEventsInfo(isEvent);
		}

		//Fonction permettant de récupérer la liste d'un événement ou méthode public d'un script
		public void UpdateCustomEvent()
		{
			// Rebuilds only when the target object has changed, so an unchanged object keeps its
			// list and selection.
			if (_lastTargetObject != customEventObject)
			{
				FillPublicEventsInfo(isEvent);
			}

			_lastTargetObject = customEventObject;

		}

		private bool FillPublicEventsInfo(bool isEvent)
		{
			bool yielded = false;

			// Old entries are always dropped, so a missing object leaves an empty list.
			_methodsList.Clear();

			if (customEventObject != null)
			{
				Component[] components = customEventObject.GetComponents<Component>();

				if (components.Length > 0)
				{
					System.Type t = components[0].GetType();

					for (int i = 0; i < components.Length; i++)
					{
						t = components[i].GetType();
						if (isEvent)
						{
							// DeclaredOnly limits the list to members declared by each component's
							// own class and leaves out inherited ones, such as those from
							// MonoBehaviour.
							var eventsInfo = t.GetEvents(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);

							for (int j = 0; j < eventsInfo.Length; j++)
							{
								_methodsList.Add(t.Name + "/" + eventsInfo[j].Name);
							}
						}
						else
						{
							var methodsInfo = t.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);

							for (int j = 0; j < methodsInfo.Length; j++)
							{
								_methodsList.Add(t.Name + "/" + methodsInfo[j].Name);
							}
						}
					}
				}
				else
				{
					selectedCustomEvent = _NoneDefault;
				}

				// Returns true whenever an object is set, even if it produced no entries.
				yielded = true;
			}
			else
			{
				selectedCustomEvent = _NoneDefault;
			}

			return yielded;
		}
	}

	//Variables

	public CustomEvent customEvent;

	public int customIndex;

	public List<CustomEvent> methodToRaise;


	public CustomEventRaiser(int index)
	{
		customIndex = index;
	}

	/// <summary>
	/// Shifts this raiser's index and each target's stored raiser index up by one; MoveDown
	/// reverses this exactly.
	/// </summary>
	public void MoveUp()
	{
		customIndex++;
		for (int i = 0; i < methodToRaise.Count; i++)
		{
			methodToRaise[i].customEventRaiserIndex = methodToRaise[i].customEventRaiserIndex + 1;
		}
	}

	public void MoveDown()
	{
		customIndex--;
		for (int i = 0; i < methodToRaise.Count; i++)
		{
			methodToRaise[i].customEventRaiserIndex = methodToRaise[i].customEventRaiserIndex - 1;
		}
	}

	public void InitCustomEvent()
	{
		// The source entry lists events, while targets added later list methods; AddCustomEvent
		// calls this right after construction, before filling either field.
		customEvent = new CustomEvent(customIndex, true);
		methodToRaise = new List<CustomEvent>();
	}

	public void ForceUpdateDD()
	{
		customEvent.ForceUpdateCustomEvent();

		for (int i = 0; i < methodToRaise.Count; i++)
		{
			methodToRaise[i].ForceUpdateCustomEvent();
		}
	}

	public void UpdateCustomEvent()
	{
		customEvent.UpdateCustomEvent();
	}

	public void UpdateMethodToRaiseAt(int index)
	{
		methodToRaise[index].UpdateCustomEvent();
	}

	public void SubscribeEvent()
	{
		// The selection must be "Component/Event": the part before the slash names the component
		// type looked up on the object, and the part after it names that component's event.
		string[] temp = customEvent.selectedCustomEvent.Split('/');
		Component refObject = customEvent.customEventObject.GetComponent(temp[0]);
		System.Reflection.EventInfo eventInfo = refObject.GetType().GetEvent(temp[1]);

		// Both handlers are private instance methods, so NonPublic is needed to find them by name.
		System.Reflection.MethodInfo simpleEventMethodInfo = typeof(CustomEventRaiser).GetMethod("LaunchSimpleEvent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		System.Reflection.MethodInfo simpleObjectEventMethodInfo = typeof(CustomEventRaiser).GetMethod("LaunchSimpleObjectEvent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

		System.Delegate _delegate = null;

		// Only the two EventSender delegate types are handled; the matching handler is bound to
		// this raiser so it can reach methodToRaise when it fires.
		if (eventInfo.EventHandlerType == typeof(EventSender.SimpleEventHandler))
		{
			// The final true makes a signature mismatch throw instead of returning null.
			_delegate = System.Delegate.CreateDelegate(eventInfo.EventHandlerType, this, simpleEventMethodInfo, true);
		}
		else if (eventInfo.EventHandlerType == typeof(EventSender.SimpleObjectEventHandler))
		{
			_delegate = System.Delegate.CreateDelegate(eventInfo.EventHandlerType, this, simpleObjectEventMethodInfo, true);
		}

		if (_delegate != null)
			eventInfo.AddEventHandler(refObject, _delegate);
		else
			Debug.LogError("Event not recognized : " + customEvent + ". Please use EventSender event types.");
	}

	void LaunchSimpleEvent()
	{
		for (int j = 0; j < methodToRaise.Count; j++)
		{
			string[] temp = methodToRaise[j].selectedCustomEvent.Split('/');
			Component refObjectSimple = methodToRaise[j].customEventObject.GetComponent(temp[0]);

			// SendMessage calls the named method, with no argument, on the scripts of the target
			// component's GameObject.
			refObjectSimple.SendMessage(temp[1]);
		}
	}

	void LaunchSimpleObjectEvent(object[] objects)
	{
		for (int j = 0; j < methodToRaise.Count; j++)
		{
			string[] temp = methodToRaise[j].selectedCustomEvent.Split('/');
			Component refObjectObject = methodToRaise[j].customEventObject.GetComponent(temp[0]);

			// The whole array is passed as one argument, so each target method must take a single
			// object[] parameter.
			System.Reflection.MethodInfo refMethod = refObjectObject.GetType().GetMethod(temp[1]);
			refMethod.Invoke (refObjectObject, new object[]{ objects });
		}
	}
}

/// <summary>
/// Creates a message bus hosting instances of all event objects
/// With an object can subscribe it can subcrib event of other objects
/// </summary>
public class EventSender : MonoBehaviour
{
	//Structures

	/// <summary>
	/// MethodPath is a structure which defines a function under a specified object 
	/// </summary>
	public struct MethodPath
	{
		private MonoBehaviour target;
		private string methodName;

		public MethodPath(MonoBehaviour target, string eventName)
		{
			this.target = target;
			this.methodName = eventName;
		}

		//Méthode permettant de récupérer la string correspondant au sens inverse méthode/classe
		public override string ToString()
		{
			// Writes the target's runtime type, then a slash, then the member name: "Door/Open"
			// for Open on a Door script.
			return target.GetType() + "/" + methodName;
		}

		//Returns mono behaviour target
		public MonoBehaviour GetTarget()
		{
			return target;
		}
	}

	//Variables

	/// <summary>
	/// Delegate for simple no args event
	/// </summary>
	public delegate void SimpleEventHandler();
	/// <summary>
	/// Dlegate for object(s) arg(s) event
	/// </summary>
	public delegate void SimpleObjectEventHandler(object[] objects);

	/// <summary>
	/// Event corresponding to the key 1
	/// </summary>
	public event SimpleEventHandler selfEvent1;
	/// <summary>
	/// Event corresponding to the key 2
	/// </summary>
	public event SimpleEventHandler selfEvent2;
	/// <summary>
	/// Event corresponding to the key 3
	/// </summary>
	public event SimpleEventHandler selfEvent3;

	/// <summary>
	/// List of registered GameObject
	/// </summary>
	public List<CustomEventRaiser> customEventList = new List<CustomEventRaiser>();

	private List<CustomEventRaiser> runtimeCustomEventList = new List<CustomEventRaiser>();

	//Methodes

	/// <summary>
	///  Raises an event
	/// </summary>
	/// <param name="key">Key id of the event</param>
	public void Launch(int key)
	{
		// A key other than 1, 2 or 3 does nothing, and so does a key whose event has no
		// subscribers.
		if (key == 1)
		{
			if (selfEvent1 != null)
				selfEvent1();
		}
		else if (key == 2)
		{
			if (selfEvent2 != null)
				selfEvent2();
		}
		else if (key == 3)
		{
			if (selfEvent3 != null)
				selfEvent3();
		}
	}

	void Awake()
	{
		// Serialized raisers are subscribed once when the component wakes; raisers added later
		// through AddCustomEvent subscribe themselves.
		for (int i = 0; i < customEventList.Count; i++)
		{
			customEventList[i].SubscribeEvent();
		}
	}

	/// <summary>
	/// Adds the custom event.
	/// </summary>
	/// <param name="customEvent">Custom event.</param>
	/// <param name="methodToRaise">Method to raise.</param>
	public void AddCustomEvent(MethodPath customEvent, MethodPath[] methodToRaise)
	{
		// The new raiser's index is the size of the serialized list, not of
		// runtimeCustomEventList.
		int customIndex = customEventList.Count;
		
		CustomEventRaiser customEventRaiser = new CustomEventRaiser (customIndex);
		customEventRaiser.InitCustomEvent();
		
		customEventRaiser.customEvent.customEventObject = customEvent.GetTarget().gameObject;
		// MethodPath.ToString supplies the "Type/Member" string that SubscribeEvent splits.
		customEventRaiser.customEvent.selectedCustomEvent = customEvent.ToString();
		
		for(int i = 0; i < methodToRaise.Length; i++)
		{
			customEventRaiser.methodToRaise.Add(new CustomEventRaiser.CustomEvent(customIndex, false, i));
			
			customEventRaiser.methodToRaise[i].customEventObject = methodToRaise[i].GetTarget().gameObject;
			customEventRaiser.methodToRaise[i].selectedCustomEvent = methodToRaise[i].ToString();
		}
		
		customEventRaiser.SubscribeEvent();
		
		// Runtime raisers are kept apart from customEventList, so Awake never handles them.
		runtimeCustomEventList.Add(customEventRaiser);
	}
}
