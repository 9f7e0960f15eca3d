// Missing game type, written from its callers: marks a property as a watched game value (StatS.Rank).
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class BkProperty : Attribute
{
}
