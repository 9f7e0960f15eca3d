
/// <summary>
/// Maps ranks to chest packs and hands out each rank's chest once, and its gift list is saved to
/// and restored from bytes.
/// </summary>
public class RankGifts : MultiItemSO {
	public Chests chests;
	public System.Collections.Generic.List<RankGift> list = new System.Collections.Generic.List<RankGift>();

	public override T GetFromId<T>(System.Collections.Generic.List<T> list, int id){
		RankGift rankGift = this.list.Find(r => r.rankId == id);

		// Setting raised makes later calls for this rank return null, and the list argument is not
		// used.
		if(rankGift != null && !rankGift.raised){
			rankGift.raised = true;
			return chests.list.Find(c => c.id == rankGift.chestPackId) as T;
		}

		return null;
	}
	 
	public override void DeserializeSet(byte[] data) {
		this.list = Extension.ByteArrayToObject(data) as System.Collections.Generic.List<RankGift>;
	}

	public override byte[] SerializeSet() {
		return this.list.ObjectToByteArray<System.Collections.Generic.List<RankGift>>();

	}

}
