/*
 * Broadcasts friend-request, mail and forge-ready events to the badge components listed in
 * notifiables. Start first resolves each entry's IMainMenuNotifiable component, then pushes an
 * initial friend and mail refresh, then subscribes to friend events, incoming messages and the
 * three forge slot timers; OnDestroy removes those same subscriptions. A static _instance lets
 * other code broadcast or add forge timer subscriptions without a reference to the manager.
 */
using UnityEngine;

public class MainMenuNotificationManager : MonoBehaviour
{
    public enum NotificationType
    {
        FriendRequest,
        Mail,
        ForgeReady,
        None,
    }

    [System.Serializable]
    public class Notifiable
    {
        public GameObject notifObject;
        public IMainMenuNotifiable notifInterface;
        public string notifInterfaceName = string.Empty;
    }

    /// <summary>
    /// Set in Awake and never cleared; the static methods do nothing while it is null.
    /// </summary>
    private static MainMenuNotificationManager _instance;
    public Notifiable[] notifiables = new Notifiable[0];

	void    Awake ()
    {
        _instance = this;
    }

    void    Start()
    {
        // Must run before Refresh, otherwise every notifInterface is still null and the broadcasts
        // reach no one.
        RefreshComponents();
        Refresh();
        GameManager.instance.friends.OnEventSo += OnFriendRequest;
        GameManager.instance.inGameMessages.incomming += OnMessageReceived;

        // A slot with no running timer is skipped; SubscribeForgeSlot can attach a timer that is
        // created later.
        BKTimer timer = BKTimerManager.GetTimer(GameManager.instance.smith.forgeSlot1.name);

        if (timer != null)
        {
            timer.timerEnded += OnForgeEnded;
        }

        timer = BKTimerManager.GetTimer(GameManager.instance.smith.forgeSlot2.name);

        if (timer != null)
        {
            timer.timerEnded += OnForgeEnded;
        }

        timer = BKTimerManager.GetTimer(GameManager.instance.smith.forgeSlot3.name);

        if (timer != null)
        {
            timer.timerEnded += OnForgeEnded;
        }
    }

    /// <summary>
    /// Only slots 1 to 3 are handled, and other values do nothing; since C# delegates keep
    /// duplicates, subscribing twice to the same timer makes ForgeReady fire twice when it ends.
    /// </summary>
    public static void SubscribeForgeSlot(int slot)
    {
        if (_instance != null)
        {
            BKTimer timer;
            if (slot == 1)
            {
                timer = BKTimerManager.GetTimer(GameManager.instance.smith.forgeSlot1.name);
                if (timer != null)
                    timer.timerEnded += _instance.OnForgeEnded;
            }
            if (slot == 2)
            {
                timer = BKTimerManager.GetTimer(GameManager.instance.smith.forgeSlot2.name);
                if (timer != null)
                    timer.timerEnded += _instance.OnForgeEnded;
            }
            if (slot == 3)
            {
                timer = BKTimerManager.GetTimer(GameManager.instance.smith.forgeSlot3.name);
                if (timer != null)
                    timer.timerEnded += _instance.OnForgeEnded;
            }
        }
    }

    /// <summary>
    /// Only friend and mail badges are refreshed here; forge badges update themselves in their
    /// OnEnable and on timer end.
    /// </summary>
    public void     Refresh()
    {
        OnFriendRequest();
        OnMessageReceived(null);
    }

    private void    RefreshComponents()
    {
        if (notifiables == null)
            return;
        for (int it = 0; it < notifiables.Length; it++)
        {
            Notifiable  currentNotifiable = notifiables[it];

            if (currentNotifiable.notifInterfaceName != string.Empty)
            {
                currentNotifiable.notifInterface = GetComponentByName(currentNotifiable.notifObject, currentNotifiable.notifInterfaceName);
            }
            else
            {
                currentNotifiable.notifInterface = currentNotifiable.notifObject.GetComponent<IMainMenuNotifiable>();
                if (currentNotifiable.notifInterface == null)
                {
                    Debug.LogError("MainMenuNotificationManager::RefreshComponent : Event object " + currentNotifiable.notifObject + " doesn't have an IMainMenuNotifiable inherited script.");
                    // This return also stops resolving every later entry, which then keep a null
                    // interface and are skipped by NotifyAll.
                    return;
                }
            }
        }
    }

    void    OnDestroy()
    {
        GameManager.instance.friends.OnEventSo -= OnFriendRequest;
        GameManager.instance.inGameMessages.incomming -= OnMessageReceived;

        BKTimer timer = BKTimerManager.GetTimer(GameManager.instance.smith.forgeSlot1.name);

        if (timer != null)
        {
            timer.timerEnded -= OnForgeEnded;
        }

        timer = BKTimerManager.GetTimer(GameManager.instance.smith.forgeSlot2.name);

        if (timer != null)
        {
            timer.timerEnded -= OnForgeEnded;
        }

        timer = BKTimerManager.GetTimer(GameManager.instance.smith.forgeSlot3.name);

        if (timer != null)
        {
            timer.timerEnded -= OnForgeEnded;
        }
    }

    void    Notify(int index, NotificationType type, object userData = null)
    {
        if (notifiables == null)
            return;
        // Tests
        if (index < 0 || index >= notifiables.Length)
            return;
        if(notifiables[index].notifInterface == null)
            return;
        notifiables[index].notifInterface.Notify(type, userData);
    }

    public static void  NotifyAll(NotificationType type)
    {
        if (_instance != null)
            _instance.NotifyAll(type, null);
    }

    void    NotifyAll(NotificationType type, object userData = null)
    {
        if (notifiables == null)
            return;
        for (int it = 0; it < notifiables.Length; it++)
        {
            if (notifiables[it].notifInterface != null)
                notifiables[it].notifInterface.Notify(type, userData);
        }
    }

    public void     OnFriendRequest()
    {
        NotifyAll(NotificationType.FriendRequest, null);
    }

    public void     OnMessageReceived(EmailsS mail)
    {
        NotifyAll(NotificationType.Mail, mail);
    }

    private void    OnForgeEnded()
    {
        NotifyAll(NotificationType.ForgeReady, null);
    }

    private IMainMenuNotifiable  GetComponentByName(GameObject notifObject, string componentName)
    {
        // Matching uses the runtime type's short name without its namespace, and the first
        // component that matches is returned.
        IMainMenuNotifiable[]   components = notifObject.GetComponents<IMainMenuNotifiable>();

        if (components.Length <= 0)
        {
            Debug.LogError("MainMenuNotificationManager::GetComponentByName : There is not component inherited from IMainMenuNotifiable in " + notifObject + ".");
            return null;
        }
        for (int it = 0; it < components.Length; it++)
        {
            if (components[it].GetType().Name == componentName)
                return components[it];
        }
        Debug.LogError("MainMenuNotificationManager::GetComponentByName : " + componentName + " has not been found in " + notifObject + ".");
        return null;
    }
}
