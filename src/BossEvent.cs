// Missing game type, written from its callers: item of BossEvents, the running boss event (the fields of BossEventsS).
using System;

[Serializable]
public class BossEvent : BaseC
{
    public int eventTypeId;
    public int spiritId;
    public int spiritSkinId;
    public int maxLife;
    public int currentLife;
    public DateTime startDate;
    public DateTime endDate;
    public bool isOpen;
}
