// Missing game type, written from its callers: item of Credits (no member is read).
using System;

[Serializable]
public class CreditElement : BaseC
{
}
