// Missing game type, written from its callers: item of CategoryWeapons (only its id is read).
using System;

[Serializable]
public class CategoryWeapon : BaseC
{
}
