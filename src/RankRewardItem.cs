/*
 * Fills one rank reward row from a RankSkin: its icon, a range label from minSkinRange to
 * maxSkinRange and a translated name. The translated season reward text is shown only when the
 * rank's achievement exists and has at least three watcher attributes; otherwise the reward label
 * is emptied.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankRewardItem : MonoBehaviour
{
    public Image icon;
    public Text step;
    public Text reward;
    public Text rankName;
    private RankSkin _rankSkin;

    public void Init(RankSkin rankSkin)
    {
        this._rankSkin = rankSkin;
        icon.sprite = _rankSkin.icon;
        step.text = "Range: " + _rankSkin.minSkinRange + " - " + _rankSkin.maxSkinRange;

        // Only the first word of the upper-cased skin name is used as the key, for example "Gold
        // League" becomes "GOLD".
        string name = _rankSkin.name.ToUpper().Split(' ')[0];
        rankName.text = TranslationManager.GetTranslationStatic(name, "Rank");

        //Get reward
        AchievementItem reachedRank = GameManager.instance.achievements.GetRankAchievement(name);
        if (reachedRank == null || reachedRank.watcherAttributes == null || reachedRank.watcherAttributes.Length < 3)
        {
            reward.text = string.Empty;
            return;
        }
        reward.text = TranslationManager.GetTranslationStatic("SeasonReward", "Rank");
    }

    public void OnClick()
    {
    }
}
