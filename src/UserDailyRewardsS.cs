/*
 * Serializable record of a daily reward step and whether it was taken.
 */
using System;
using UnityEngine;

[Serializable()]
public class UserDailyRewardsS
{
    public Int32 step;

    public Boolean taken;
}
