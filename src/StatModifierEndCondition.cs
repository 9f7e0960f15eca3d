/*
 * Base class for conditions that end a stat modifier. The constructor stores the player, runs Init
 * and then subscribes CheckEndCondition, so both of those run before any subclass constructor
 * body. The first time IsConditionEnded returns true, Ended latches to true and checking is
 * unsubscribed; the finalizer unsubscribes once more.
 */
using System;
[System.Serializable]
public abstract class StatModifierEndCondition
{
    bool _ended;
    protected Player _player;

    public StatModifierEndCondition(string[] parametters, Player player)
    {
        _player = player;
        _ended = false;

        Init(parametters);
        SubscribeChecking(CheckEndCondition);
    }

    public bool Ended { get { return _ended; } }

    protected abstract void Init(string[] parametters);

    protected abstract void SubscribeChecking(Action checkEndCondition);

    protected abstract void UnsubscribeChecking(Action checkEndCondition);

    void CheckEndCondition()
    {
        if (!_ended && IsConditionEnded())
        {
            _ended = true;
            EndChecking();
        }
    }

    void EndChecking()
    {
        UnsubscribeChecking(CheckEndCondition);
    }

    protected abstract bool IsConditionEnded();

    ~StatModifierEndCondition()
    {
        UnsubscribeChecking(CheckEndCondition);
    }
}
