/*
 * Describes a spirit's stats and finds its art for a given skin. Each getter builds a path from an
 * optional skin folder and a fixed asset name, then loads the asset through GetObject.
 */
using UnityEngine;
using Spine.Unity;

[System.Serializable]
public class Spirit : BaseC
{
	public int zoneId;
	public float rarityLevel;
	public int rarityPercentage;
	public Rarity rarity;
    public int rockRes; 
	public int paperRes;
    public int scissorsRes;
    public int sizeId;
    public bool isAvailable;
	public int jinraiAffinity;
    public bool ignoreRes;
	public bool isPlayable;

	public Sprite GetSkin (string skinName = "")
	{
		// A null or empty skin name loads the default asset, so the path is "skin"; the skin
		// "Dark" gives "Dark/skin".
		string path = (string.IsNullOrEmpty(skinName)) ? string.Empty : skinName+"/";
		return GetObject<Sprite>(path+"skin");
	}

	public Sprite GetAvatar (string skinName = "")
	{
		string path = (string.IsNullOrEmpty(skinName)) ? string.Empty : skinName+"/";
		return GetObject<Sprite>(path+"avatar");
	}

	public GameObject GetSpiritGo (string skinName = "")
	{
		string path = (string.IsNullOrEmpty(skinName)) ? string.Empty : skinName+"/";
		return GetObject<GameObject>(path+"spirit");
	}

	public Sprite GetFace(string skinName = "")
	{
		// Unlike the other getters, only the Dark skin gets its own face folder, and every other
		// name uses the default face.
		string path = (skinName == "Dark") ? "Dark/" : string.Empty;
		return GetObject<Sprite>(path+"face");
	}

	public SkeletonDataAsset GetSkeleton (string skinName = "")
	{
		string path = (string.IsNullOrEmpty(skinName)) ? string.Empty : skinName+"/";
		return GetObject<SkeletonDataAsset>(path+"skeleton");
	}

	public Sprite GetEndingPosition(string skinName, bool isWinner)
	{
		// The asset is YouWin or YouLose, under the same skin folder rule as the other getters.
		string path = (string.IsNullOrEmpty(skinName)) ? string.Empty : skinName + "/";
		if(isWinner){
			return GetObject<Sprite>(path + "YouWin");
		}else{
			return GetObject<Sprite>(path + "YouLose");
		}
	}
}
