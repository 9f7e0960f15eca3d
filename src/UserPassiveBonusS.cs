/*
 * Serializable record of a user's passive bonus count and update tags.
 */
using System;

[Serializable()]
public class UserPassiveBonusS
{
    public Int32 id;

    public Int32 passiveBonusId;

    public Int32 userId;

    public Int32 count;

    public UpdateTag updateTags;
}
