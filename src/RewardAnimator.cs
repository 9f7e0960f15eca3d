// Missing game type, written from its callers: the end-of-fight rewards on the results screen; gives the battle points and
// experience of the fight (FightReward design data), commits them with the fight's rank result, counts them up and shows the rank move.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RewardAnimator : MonoBehaviour
{
	public FightReward fightReward;
	public AnimTextValueChange battlePointsAnim;
	public Text xpText;
	public RankManager rankManager;

	private bool _given;

	public void StartShowReward()
	{
		if (_given || GameManager.instance == null) return;
		_given = true;

		bool won = FighterManager.instance != null && FighterManager.instance.IsP1Winner;
		UserNetwork user = GameManager.instance.playerProfil.user;

		int battlePoints = fightReward.GetBattlePoints(won);
		float xp = fightReward.GetExperiencePoints(user.level.Level, user.level.Level, won);
		battlePointsAnim.GetComponent<Text>().text = user.battlePoint.ToSpaceString();
		user.battlePoint += battlePoints;
		user.level.AddXpPercent(xp);
		GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.BattlePoint, UpdateTag.Rank, UpdateTag.totalBattles, UpdateTag.Level }, true });

		int rankDiff = FightOptions.instance != null ? FightOptions.instance.RankP1Diff : 0;
		rankManager.Init(user.stats.Rank - rankDiff, user.stats.Rank, rankDiff);

		battlePointsAnim.Add(battlePoints);
		xpText.text = "+" + xp + " XP";
	}

	/// Back from the gambling machine: shows the battle points it left.
	public IEnumerator CheckGambling()
	{
		yield return new WaitForEndOfFrame();

		Text battlePointsText = battlePointsAnim.GetComponent<Text>();
		if (battlePointsText != null)
			battlePointsText.text = GameManager.instance.playerProfil.user.battlePoint.ToSpaceString();
	}
}
