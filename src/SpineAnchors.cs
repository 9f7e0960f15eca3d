/*
 * Keeps the Spine anchor entries and supports adding and removing them. It looks them up by anchor
 * id or by spirit, and it saves the list as bytes.
 */
using Spine.Unity;
using UnityEngine;

public class SpineAnchors : MultiItemSO {

	public UserSpirits spirits;
	public SkeletonDataAsset spiritDataSample;
	public System.Collections.Generic.List<SpineAnchor> list = new System.Collections.Generic.List<SpineAnchor>();

	protected override void RestoreSet (object so) {
		base.RestoreSet(so);
	}
	
	public override void Add(BaseC item) {
    	this.list.Add((SpineAnchor)item);	
	}
	
	public override void Remove(BaseC item) {
		this.list.Remove((SpineAnchor)item);	
	}

    /// <summary>
    /// Returns null when no anchor has that id.
    /// </summary>
    public SpineAnchor GetFromId(int anchorId){
		return this.list.Find(sA => sA.id == anchorId);
	}

    public SpineAnchor[] GetFromSpirit(int spiritId){
		// Only entries flagged spiritAnchor are included, and a spirit with none gives an empty
		// array, not null.
		return this.list.FindAll(sA => sA.spiritId == spiritId && sA.spiritAnchor).ToArray();
	}
	
	public override byte[] SerializeSet() {
		return ObjectSerializer.ObjectToByteArray(this.list);
	}
	
	public override void DeserializeSet(byte[] data) {
		this.list = (System.Collections.Generic.List<SpineAnchor>)ObjectSerializer.ByteArrayToObject(data);
	}

}
