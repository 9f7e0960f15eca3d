/*
 * Serializable record of a boss event: its spirit and skin, maximum and current life, and an open
 * time window with a flag.
 */
using System;

[Serializable()]
public class BossEventsS
{
    public Int32 id;
    public Int32 eventTypeId;
    public Int32 spiritId;
    public Int32 spiritSkinId;
    public Int32 maxLife;
    public Int32 currentLife;
    public DateTime startDate;
    public DateTime endDate;
    public Boolean isOpen;
}
