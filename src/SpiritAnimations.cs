/*
 * Holds the spirit animation entries and supports adding, removing and lookup by id. It stores the
 * list as bytes and can tell every entry to clean up.
 */
using Spine;
using UnityEngine;
using Spine.Unity;

public class SpiritAnimations : MultiItemSO {

	public System.Collections.Generic.List<SpiritAnimation> list = new System.Collections.Generic.List<SpiritAnimation>();
	
	protected override void RestoreSet (object so) {
		base.RestoreSet(so);
	}
	
	public override void Add(BaseC item) {
		this.list.Add((SpiritAnimation)item);	
	}
	
	public override void Remove(BaseC item) {
		this.list.Remove((SpiritAnimation)item);	
	}

	/// <summary>
	/// Gives one id per entry, in list order.
	/// </summary>
	private int[] GetIds (){
		int[] ids = new int[this.list.Count];
		for(int i = 0; i < this.list.Count; i++)
		{
			ids[i] = this.list[i].id;
		}
		return ids;
	}

	public SpiritAnimation GetFromId (int id)
	{
		// Returns null when no entry has that id.
		return this.list.Find(s => s.id == id);
	}
	
	public override byte[] SerializeSet() {
		return ObjectSerializer.ObjectToByteArray(this.list);
	}
	
	public override void DeserializeSet(byte[] data) {
		this.list = (System.Collections.Generic.List<SpiritAnimation>)ObjectSerializer.ByteArrayToObject(data);
	}

	public void CleanUp()
	{
		// Calls each entry's CleanUp in list order; an empty list does nothing.
		for(int i = 0; i < this.list.Count; i++){
			this.list[i].CleanUp();
		}
	}

}
