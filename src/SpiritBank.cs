/*
 * Looks up spirit data for a network user in the game's user spirit and codex lists, reached
 * through a static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiritBank : MonoBehaviour 
{
	public static SpiritBank instance;
	
	public void Awake()
	{
		instance = this;
	}
	

	public UserSpirit GetUserSpirit(UserNetwork user)
	{
		return GameManager.instance.userSpirits.list.Find((UserSpirit s) => s.spiritId == user.spiritId);
	}
		
	public Spirit GetSpirit(UserNetwork user)
	{
		UserSpirit userSpirit = GameManager.instance.userSpirits.list.Find((UserSpirit s) => s.spiritId == user.spiritId);
		// -1 is passed to GetFromId when the user has no matching spirit.
		int spiritId = -1;
		if(userSpirit != null) {
			spiritId = userSpirit.spiritId;
		}
		Spirit spirit = GameManager.instance.spirits.GetFromId(spiritId);
		return spirit;
	}
	
	public UserJinRai[] GetUserJinRai(UserNetwork user)
	{
		UserJinRai[] jinraies = null;
		jinraies = GameManager.instance.JinraisCodex.list.ToArray();
		return jinraies;
	}

	void OnDestroy()
	{
		instance = this;
	}
}
