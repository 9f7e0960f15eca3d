// Missing game type, written from its callers: marks the methods NetworkRPC may call remotely.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class BkNetwork : Attribute
{
}
