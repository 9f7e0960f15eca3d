/*
 * Fills a player's panel from fighter data: spirit name and art, player name, rank and rank icon,
 * a level icon, level and avatar. In Start, the local player's panel on the search screen fills
 * itself, but only when the network object exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerInfo : MonoBehaviour
{
	public Player player;
	public Text playerName;
	public Image spirit;
	public Text spiritName;
	public Text rank;
	public Text playerLevel;
	public Image rankIcon;
	public Image levelIcon;
	public Image playerAvatar;

	public Sprite level1;
	public Sprite level2;
	public Sprite level3;
	public bool isP0 = true;

	void Start()
	{
		if(PhotonGameNetwork.instance == null)
		{
			return;
		}

		if (isP0 && player == Player.Player1) {
			ConnectionManager.instance.SetProfil();
			FillInfo(PhotonGameNetwork.instance.FighterInfo);
		}
	}

	public void FillInfo(FighterInfo fighter)
	{
		// A spirit id of 0 leaves the panel unchanged.
		if (fighter.userSpirit.spiritId != 0) {
			Spirit s = GameManager.instance.spirits.GetFromId(fighter.userSpirit.spiritId);
			spiritName.text = s.Name;
			// In Phase4 the spirit art shows the end pose matching whether this side won.
			if(SceneManager.GetActiveScene().name == "Phase4")
            {
				spirit.sprite = s.GetEndingPosition(fighter.userSpirit.GetSelectedSkinName(), ((player == Player.Player1) ? FighterManager.instance.IsP1Winner : FighterManager.instance.IsP2Winner));
            }
            else
            {
				spirit.sprite = s.GetSkin(fighter.userSpirit.GetSelectedSkinName());
            }

			playerName.text = fighter.user.userName;
            rank.text = fighter.user.stats.Rank.ToString();
            // Creator accounts get the creator rank icon instead of their rank's icon.
            if (fighter.user.creator)
            {
                rankIcon.sprite = GameManager.instance.rankSkins.GetRankSkin("CREATOR").icon;
            }
            else
            {
                rankIcon.sprite = GameManager.instance.rankSkins.GetRankSkin(fighter.user.stats.Rank).icon;
            }

			RankSkin r = GameManager.instance.rankSkins.GetRankSkin(fighter.user.stats.Rank);
			// The longest suffix is tested first because a name ending in III also ends in II and
			// I. For example, "Gold II" ends in II but not III, so it gets level2, and a name with
			// none of these suffixes hides the icon.
			if (r.name.Substring (r.name.Length - 3, 3) == "III") {
				levelIcon.sprite = level3;
			} else if (r.name.Substring (r.name.Length - 2, 2) == "II") {
				levelIcon.sprite = level2;
			} else if (r.name.Substring (r.name.Length - 1, 1) == "I") {
				levelIcon.sprite = level1;
			} else {
				levelIcon.enabled = false;
			}

			// The level text is written only on the search screen panel.
			if (isP0) {
				playerLevel.text = fighter.user.level.Level.ToString ();
			}
			Sprite a = GameManager.instance.avatars.GetFromId(fighter.user.avatarId);
			// If no avatar is found, the current sprite stays.
			if(a != null) {
				playerAvatar.sprite = a;
			}
		} else {
			Debug.Log("PlayerInfo id spirit = 0");
		}
	}

    private void OnDestroy()
    {
        playerName = null;
        spiritName = null;
        rank = null;
        playerLevel = null;
        spirit.sprite = null;
        spirit = null;
        rankIcon.sprite = null;
        rankIcon = null;
        levelIcon.sprite = null;
        levelIcon = null;
        playerAvatar.sprite = null;
        playerAvatar = null;
        level1 = null;
        level2 = null;
        level3 = null;
    }

}
