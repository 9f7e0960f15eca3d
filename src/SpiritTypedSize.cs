/*
 * Serializable holder for a single size factor; it has no logic.
 */
using System;
[System.Serializable]
public class SpiritTypedSize : BaseC
{
    public float sizeFactor;
}
