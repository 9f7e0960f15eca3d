/*
 * Serializable BaseC record linking a user id to a spirit skin id.
 */
using System;
using UnityEngine;

[Serializable()]
public class UserSpiritSkinS : BaseC
{
    public Int32 spiritSkinId;
    public Int32 userId;
}
