// Missing game type, written from its callers: a named countdown to an end date (forge slots, boss event).
using System;

public class BKTimer
{
    public event Action timerEnded;

    public readonly string name;
    public DateTime endDate;

    private bool _ended;

    public BKTimer(string name, DateTime endDate)
    {
        this.name = name;
        this.endDate = endDate;
    }

    public TimeSpan TimeLeft
    {
        get
        {
            TimeSpan left = endDate - BKTimerManager.GetDate();
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }
    }

    public bool IsEnded
    {
        get { return TimeLeft == TimeSpan.Zero; }
    }

    /// "DD:HH:MM" left.
    public string FormatDDHHMM()
    {
        return TimeLeft.FormatDDHHMM();
    }

    /// Raises timerEnded once, the first time the timer is found ended.
    public void Check()
    {
        if (!_ended && IsEnded)
        {
            _ended = true;
            if (timerEnded != null)
                timerEnded();
        }
    }
}
