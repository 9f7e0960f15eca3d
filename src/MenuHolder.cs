/*
 * Base for menu states. It gives each menu its identity and camera index, and a three-entry table
 * of state callbacks that InitHolder builds and links to its navigator. Subclasses provide the
 * enter, update and exit behaviour.
 */
using UnityEngine;

public abstract class MenuHolder : MonoBehaviour
{
    public enum Menus
    {
        MainMenu,
        Armory,
        Tower,
        Shop,
        Room,
        Arena,
        UserProfile,
        GamblingMachine,
        None
    }

    [Header("Navigator Infos")]
    public Menus menuName = Menus.None;
    public int cameraID = -1;

    public MenusNavigator   Navigator
    {
        get { return (navigator); }
    }

    public GameObject holderObject;

    public delegate void StateFunction();

    public StateFunction[] StateFunctionImpl;

    private MenusNavigator navigator;

    public virtual void InitHolder(MenusNavigator navigator)
    {
        // Index 0 is OnEnter, 1 is OnUpdate and 2 is OnExit; the array stays null until InitHolder
        // runs.
        StateFunctionImpl = new StateFunction[] { OnEnter,
                                                    OnUpdate,
                                                    OnExit };
        this.navigator = navigator;
    }

    protected abstract void OnEnter();
    protected abstract void OnUpdate();
    protected abstract void OnExit();
}
