/*
 * When destroyed, saves each entry of scriptables through SaveManager, passing true for the first
 * entry only.
 */
using UnityEngine;
using System;

public class ObjectToSave : MonoBehaviour
{
	public BaseSO[] scriptables;
	
	void OnDestroy()
	{
		for( Int32 cIndex = 0; cIndex < scriptables.Length; ++cIndex)
		{
			if( cIndex == 0)
			{
				SaveManager.Instance.Save( scriptables[cIndex], true, null, null);
			}
			else
			{
				SaveManager.Instance.Save( scriptables[cIndex], false, null, null);
			}
		}
	}
}
