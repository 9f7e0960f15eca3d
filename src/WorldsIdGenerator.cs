// Missing game type, written from its callers: the PVE map editor's record of the ids given to worlds, floors and stages.
using System.Collections.Generic;
using UnityEngine;

public class WorldsIdGenerator : ScriptableObject
{
	public List<int> list = new List<int>();
}
