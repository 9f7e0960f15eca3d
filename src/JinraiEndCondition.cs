/*
 * Ends a stat modifier once the player's fighter has launched enough jinrai of the watched kinds.
 * The base constructor first calls Init, which reads three "True"/"False" flags and a target count
 * from the parameters. It then calls SubscribeChecking, which hooks a handler onto that fighter's
 * DokiManager jinraiLaunched event. A launch of a watched type raises the counter, and every
 * launch runs the base check, which latches and unsubscribes once the count reaches the target.
 */
using System;
[System.Serializable]
public class JinraiEndCondition : StatModifierEndCondition
{
    bool _jrAtkWatching;
    bool _jrDefWatching;
    bool _jrMagWatching;
    int _jrCount;

    int _currentJRCounts;

    Action _checkDelegate;

    public JinraiEndCondition(string[] parametters, Player player) : base(parametters, player)
    {

    }

    protected override void Init(string[] parametters)
    {
        _currentJRCounts = 0;
        try
        {
            _jrAtkWatching = parametters[0] == "True";
            _jrDefWatching = parametters[1] == "True";
            _jrMagWatching = parametters[2] == "True";
            // If a parameter is missing or is not a number, the error is logged and the later
            // fields keep their defaults; _jrCount stays 0, so the first launch event ends the
            // condition.
            _jrCount = int.Parse(parametters[3]);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("JinraiEndCondition:Init: " + e.Message + "\n" + e.StackTrace);
        }
    }

    protected override void SubscribeChecking(Action checkEndCondition)
    {
        if (FighterManager.instance != null)
        {
            _checkDelegate = checkEndCondition;
            FighterManager.instance.Fighters[(int)_player].DokiManager.jinraiLaunched += DokiManager_jinraiLaunched;
        }
    }

    private void DokiManager_jinraiLaunched(int typeId)
    {
        // Type ids 1, 2 and 3 are gated by _jrAtkWatching, _jrDefWatching and _jrMagWatching; any
        // other id counts nothing but still runs the check.
        switch (typeId)
        {
            case 1:
                if (_jrAtkWatching)
                    _currentJRCounts++;
                break;
            case 2:
                if (_jrDefWatching)
                    _currentJRCounts++;
                break;
            case 3:
                if (_jrMagWatching)
                    _currentJRCounts++;
                break;
        }

        if (_checkDelegate != null)
            _checkDelegate();
    }

    protected override void UnsubscribeChecking(Action checkEndCondition)
    {
        if (FighterManager.instance != null)
        {
            _checkDelegate = null;
            FighterManager.instance.Fighters[(int)_player].DokiManager.jinraiLaunched -= DokiManager_jinraiLaunched;
        }
    }

    protected override bool IsConditionEnded()
    {
        return _currentJRCounts >= _jrCount;
    }
}
