/*
 * Serializable record of a user's jinrai: ids, tree string and level.
 */
using System;

/// <summary>
/// UserJinraisS
/// </summary>
[Serializable()]
public class UserJinraisS
{
    public Int32 id;

    public Int32 jinraiId;

    public Int32 userId;

    public String jinraiTree;

    public Int32 jinraiLevel;

}
