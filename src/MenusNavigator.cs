using System.Collections;
using UnityEngine;

public class MenusNavigator : MonoBehaviour
{
	#region attributes
	/// <summary>
	/// Enum that reflects the current state machine updateFunction
	/// </summary>
	public enum Step
	{
		/// <summary>
		/// The order matters: OnEnter, OnUpdate and OnExit are cast to int and used as indexes into
		/// each menu's StateFunctionImpl, and None is the count used to reject any other value.
		/// </summary>
		OnEnter,
		OnUpdate,
		OnExit,
		None,
	}

	/// <summary>
	/// Will currently be used to define the need of a change of Camera
	/// </summary>
	[System.Serializable]
	public struct CameraInfo
	{
		public bool isMain; // Is this camera the main camera ?
		public Camera camera; // The camea component
	}

	/// <summary>
	/// Delegate that will be called when the menu swaps between states asynchronously.
	/// </summary>
	public delegate void OnStateChanged(object userData);

	public Canvas ressources;
	public GameObject menuLoader;

	private static MenusNavigator _instance = null; // Only one instance for all the games 

	/// <summary>
	/// Holder of all the MenuHolders
	/// </summary>
	public MenuHolder[] menus = new MenuHolder[8];
	/// <summary>
	/// Holder of all the cameras
	/// </summary>
	public CameraInfo[] cameras = new CameraInfo[2];

	private OnStateChanged onStateChangedImpl; // Called when the menu changed
	private object onStateChangedData; // User data sent in the delegate :onStateChangedImpl

	private FixedSizeStack<MenuHolder.Menus> stateHistory = new FixedSizeStack<MenuHolder.Menus>(10);
	private MenuHolder.Menus _PreviousStateHistoryIgnored = MenuHolder.Menus.None;

	private MenuHolder.Menus _currentState = MenuHolder.Menus.None; // current state

	#endregion
	/// <summary>
	/// First Method launch when the menu is created
	/// </summary>
	void Start()
	{
		// Set in Start, so until then the static helpers return false or None.
		_instance = this;

		// temporary references to menus
		for (int i = 0; i < menus.Length; ++i)
		{
			if (menus[i] == null)
				continue;
			menus[i].InitHolder(this);

			// Just to be sure every menu are deactivated before going in a state which will activate it.
			if (menus[i].holderObject != null && menus[i].holderObject.activeInHierarchy)
				menus[i].holderObject.SetActive(false);
		}

		// This goes through the deferred path, so no menu is active during the first frame.
		ChangeState(MenuHolder.Menus.MainMenu);
	}

	/// <summary>
	/// Launch an update state machine when the menu is on a state
	/// </summary>
	void Update()
	{
		if (_currentState != MenuHolder.Menus.None)
		{
			UpdateStateMachine(Step.OnUpdate, _currentState);
		}
	}

	/// <summary>
	/// Method launch when the menu is being destroyed
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
		// temporary references to menus
		for (int i = 0; i < menus.Length; ++i)
		{
			menus[i] = null;
		}

		menus = null;
		cameras = null;
		stateHistory = null;
		menuLoader = null;

		onStateChangedImpl = null;
		onStateChangedData = null;
	}

	/// <summary>
	/// Function to change the state of the Menu (wich Canvas will be visible)
	/// Works asynchronously so we can use a loading screen
	/// </summary>
	/// <param name="state">Next state</param>
	/// <param name="addToHistory">do the old state need to be defined as an older state - usually a forward</param>
	public void ChangeState(MenuHolder.Menus state, bool addToHistory = true)
	{
		// Not the ideal place to check the state, but it keeps the state logic untouched
		if (state == MenuHolder.Menus.Room)
			ressources.worldCamera = cameras[1].camera;
		else
			ressources.worldCamera = cameras[0].camera;

		// The canvas camera switches at once, but the menu itself only changes after the end of
		// the frame.
		ChangeStateAsync(state, addToHistory);
	}

	public void ChangeStateSync(MenuHolder.Menus state, bool addToHistory = true)
	{
		// Like ChangeStateForceSync, this skips the canvas camera switch, the loader and the
		// pending callback.
		InternalChangeState(state, addToHistory);
	}

	private void InternalChangeState(MenuHolder.Menus state, bool addToHistory)
	{
		if (_currentState != MenuHolder.Menus.None)
		{
			UpdateStateMachine(Step.OnExit, _currentState);
			// Nothing is pushed when leaving None, so the first menu never becomes a "previous"
			// state.
			if (addToHistory)
			{
				stateHistory.Push(_currentState);
			}
		}

		// Set on every change, including back-navigation and when the old state is None. The
		// history stack only grows when addToHistory is true.
		_PreviousStateHistoryIgnored = _currentState;
		_currentState = state;
		if (_currentState != MenuHolder.Menus.None)
		{
			UpdateStateMachine(Step.OnEnter, _currentState);

			SoundManager.OnLevelLoaded();

			TutorialAsker.LaunchTutorial();
		}
	}

	/// <summary>
	/// Change the scene asynchronously
	/// </summary>
	void ChangeStateAsync(MenuHolder.Menus state, bool addToHistory)
	{
		StartCoroutine(LoadingAnimation(state, addToHistory));
	}

	IEnumerator LoadingAnimation(MenuHolder.Menus state, bool addToHistory)
	{
		// Activate the loading gameobject
		if (state != MenuHolder.Menus.Room)
			menuLoader.SetActive(true);

		// Wait end of frame to let the loading object being displayed
		yield return new WaitForEndOfFrame();

		// Change scene asynchronously
		InternalChangeState(state, addToHistory);

		// Call delegate methods
		if (onStateChangedImpl != null)
		{
			// This is a one-shot callback. It is cleared after running, so later changes don't
			// fire it again.
			onStateChangedImpl(onStateChangedData);
			onStateChangedImpl = null;
			onStateChangedData = null;
		}

		// Dectivate the loading gameobject
		if (state != MenuHolder.Menus.Room)
			menuLoader.SetActive(false);
	}

	/// <summary>
	/// Overload of the function to change the state of the menu but with a string as a parameter
	/// Mostly useful for UnityEvents
	/// </summary>
	/// <param name="state">Next state in string form</param>
	public void ChangeState(string state)
	{
		object oState = null;
		try
		{
			// The third argument makes the match case-insensitive. A null or unknown name throws
			// ArgumentException (or a subclass), which is caught here. A numeric string parses
			// even if no member has that value, and is then rejected by the range check in
			// UpdateStateMachine.
			oState = System.Enum.Parse(typeof(MenuHolder.Menus), state, true);
		}
		catch (System.ArgumentException)
		{
			oState = null;
		}
		if (oState == null)
		{
			Debug.LogError("MenusNavigator::ChangeState : Invalid state = " + state + "\n" + System.Environment.StackTrace);
		}
		else
		{
			ChangeState((MenuHolder.Menus)oState, true);
		}
	}

	/// <summary>
	/// Change the state of the Menu to the previous state
	/// </summary>
	public void ChangeToPreviousState()
	{
		MenuHolder.Menus prevState = stateHistory.Pop();
		// False keeps the state being left off the stack, so going back repeatedly walks down the
		// history instead of bouncing between two menus.
		ChangeState(prevState, false);
	}

	public MenuHolder.Menus GetPreviousState()
	{
		return stateHistory.Peek();
	}

	public MenuHolder.Menus GetCurrentState()
	{
		return _currentState;
	}

	public MenuHolder.Menus GetPreviousStateHistoryIgnored()
	{
		return _PreviousStateHistoryIgnored;
	}

	private void UpdateStateMachine(Step step, MenuHolder.Menus state)
	{
		int st = (int)state;
		int sp = (int)step;
		// The upper bound 8 is hard-coded and matches the initial size of menus. A state whose int
		// value falls outside 0..7 is logged and its menu is never entered or exited.
		if (st < 0 || st >= 8)
		{
			Debug.LogError("MenusNavigator::UpdateStateMachine : Invalid state = " + state + "\n" + System.Environment.StackTrace);
		}
		else if (sp < 0 || sp >= (int)Step.None)
		{
			Debug.LogError("MenusNavigator::UpdateStateMachine : Invalid Step = " + step + "\n" + System.Environment.StackTrace);
		}
		else
		{
			MenuHolder menu = FindMenu(state);
			if (menu == null)
			{
				Debug.LogError("MenusNavigator::UpdateStateMachine : Menu not found in array = " + state + "\n" + System.Environment.StackTrace);
			}
			else
			{
				if (step == Step.OnEnter)
				{
					if (menu.holderObject != null)
						menu.holderObject.SetActive(true);

					// A negative cameraID enables every camera flagged isMain. Any other value
					// enables only that index, and an index past the array disables all cameras.
					ChangeCamera(menu.cameraID);
				}
				else if ((step == Step.OnExit) && (menu.holderObject != null))
				{
					menu.holderObject.SetActive(false);
				}

				// invoke method
				menu.StateFunctionImpl[sp].Invoke();
			}
		}
	}

	private void ChangeCamera(int cameraID)
	{
		if (cameraID < 0)
		{
			ActiveMainCamera();
		}
		else
		{
			ActiveCamera(cameraID);
		}
	}

	private void ActiveMainCamera()
	{
		for (int i = 0; i < cameras.Length; ++i)
		{
			if (cameras[i].camera == null)
				continue;
			if (cameras[i].isMain)
			{
				cameras[i].camera.enabled = true;
			}
			else
			{
				cameras[i].camera.enabled = false;
			}
		}
	}

	private void ActiveCamera(int ID)
	{
		for (int i = 0; i < cameras.Length; ++i)
		{
			if (cameras[i].camera == null)
				continue;

			if (i == ID)
			{
				cameras[i].camera.enabled = true;
			}
			else
			{
				cameras[i].camera.enabled = false;
			}
		}
	}

	private MenuHolder FindMenu(MenuHolder.Menus name)
	{
		for (int i = 0; i < menus.Length; ++i)
		{
			if (menus[i] == null)
				continue;
			// The first non-null holder with a matching menuName wins.
			if (menus[i].menuName == name)
			{
				return menus[i];
			}
		}

		return null;
	}

	#region static

	public static bool IsPresent()
	{
		return _instance != null;
	}

	public static bool ChangeStateStatic(MenuHolder.Menus state)
	{
		if (_instance == null)
			return false;

		// None is refused here. The instance ChangeState accepts it, and then it only exits the
		// current menu.
		if (state == MenuHolder.Menus.None)
			return false;

		_instance.ChangeState(state);

		return true;
	}

	public static bool ChangeStateAsyncStatic(MenuHolder.Menus state, OnStateChanged callback, object userData)
	{
		if (_instance == null)
			return false;

		if (state == MenuHolder.Menus.None)
			return false;

		_instance.onStateChangedImpl = callback;
		_instance.onStateChangedData = userData;
		_instance.ChangeState(state);

		return true;
	}

	public static bool ChangeStateForceSync(MenuHolder.Menus state)
	{
		if (_instance == null)
			return false;

		if (state == MenuHolder.Menus.None)
			return false;

		_instance.InternalChangeState(state, true);

		return true;
	}

	public static bool ChangeToPreviousStateStatic()
	{
		if (_instance == null)
			return false;

		_instance.ChangeToPreviousState();

		return true;
	}

	public static MenuHolder.Menus GetCurrentStateStatic()
	{
		if (_instance == null)
			return MenuHolder.Menus.None;

		return _instance.GetCurrentState();
	}

	public static MenuHolder.Menus GetPreviousStateStatic()
	{
		if (_instance == null)
			return MenuHolder.Menus.None;

		return _instance.GetPreviousState();
	}

	public static MenuHolder.Menus GetPreviousStateHistoryIgnoredStatic()
	{
		if (_instance == null)
			return MenuHolder.Menus.None;

		return _instance.GetPreviousStateHistoryIgnored();
	}

	#endregion
}
