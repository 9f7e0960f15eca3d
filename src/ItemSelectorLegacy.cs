using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Base class for item selectors. The mode it holds is shared by subclasses.
/// </summary>
public class ItemSelector : MonoBehaviour {

	public bool equipmentMode;

	public List<ItemGrid> itemGrid;
	public Scrollbar scroll;

	public enum Mode {Detail, Move, Sell, Destroy};
	public Mode mode;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Does nothing by default, and EquipmentSelector overrides it.
	/// </summary>
	public virtual void DestroyMode(){}
}
