/*
 * Serializable record pairing a user id with its last ping time, GmcId and version strings.
 */
using System;

/// <summary>
/// ConnectionS
/// </summary>
[Serializable()]
public class ConnectionS
{
    public Int32 userId;

    public DateTime lastPing;

    public String GmcId;

    public String version;
}
