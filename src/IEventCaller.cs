// Missing game type, written from its callers: a component EventsCaller can call from an animation event.
public interface IEventCaller
{
    void EventImplementation(string argument = null);
}
