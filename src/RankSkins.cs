/*
 * Keeps the rank skins, supports adding and removing them, and stores the list as bytes. It picks
 * a skin either by name or by which skin's range holds a given rank.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankSkins : MultiItemSO {

    public RankGifts rankGifts;
	public List<RankSkin> list = new List<RankSkin>();

	protected override void RestoreSet (object so) {
		base.RestoreSet(so);
	}
	
	public override void Add(BaseC item) {
		this.list.Add((RankSkin)item);	
	}
	
	public override void Remove(BaseC item) {
		this.list.Remove((RankSkin)item);	
	}

	public override byte[] SerializeSet() {
		return ObjectSerializer.ObjectToByteArray(this.list);
	}

	public override void DeserializeSet(byte[] data) {
		this.list = (List<RankSkin>)ObjectSerializer.ByteArrayToObject(data);
	}

    /// <summary>
    /// Matches the name exactly and returns null when no skin has it.
    /// </summary>
    public RankSkin GetRankSkin(string name){
        return this.list.Find(r => r.name == name);
    }

	public RankSkin GetRankSkin(int rank){
        RankSkin returnSkin = null;
        if(rank >= 0){
            // Ranges are half-open: rank 6 matches a skin spanning 6 to 10 but not one spanning 3
            // to 6.
            returnSkin = this.list.Find(r => r.minSkinRange <= rank && r.maxSkinRange > rank);
            if(returnSkin == null){
                // A rank that no range holds falls back to the skin with the largest maxSkinRange;
                // if no maxSkinRange is above zero, null is returned.
                int maxSkinRangeValue = 0;
                for(int i = 0; i < this.list.Count; i++){
                    if(this.list[i].maxSkinRange > maxSkinRangeValue){
                        maxSkinRangeValue = this.list[i].maxSkinRange;
                        returnSkin = this.list[i];
                    }
                }
            }
        }else{
            // Negative ranks choose among the skins other than the one named CREATOR.
            int minSkinValue = int.MaxValue;
                for(int i = 0; i < this.list.Count; i++){
                    if(this.list[i].minSkinRange < minSkinValue && this.list[i].name != "CREATOR"){
                        minSkinValue = this.list[i].maxSkinRange;
                        returnSkin = this.list[i];
                    }
                }
        }

		return returnSkin;
	}

}
