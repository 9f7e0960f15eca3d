/*
 * Fills one leaderboard row from a FriendsS record and a preformatted position label. Normal rows
 * show the rank icon, translated rank name, rank, wins and battle count. Boss-event rows only
 * write the win count into the battle field and leave the rank fields as they were. The avatar and
 * position are set in both cases.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldRankItem : MonoBehaviour
{
    public Text rank;
    public Text userName;
    public Text totalBattle;
    public Text totalWins;
    public Text totalRank;
    public Text rankName;
    public Image rankIcon;
    public Image avatar;
    public VisibilitySetterItem visibilityItem;

    private FriendsS _friend;

    public void Init (FriendsS friend, string index, bool bossEvent = false, bool facebook = false)
    {
        _friend = friend;

        if (!bossEvent)
        {
            RankSkin rankSkin = GameManager.instance.rankSkins.GetRankSkin(friend.rank);
            rankIcon.sprite = rankSkin.icon;
            rankName.text = TranslationManager.GetTranslationStatic(rankSkin.name, "Rank");
            totalRank.text = "<b><color=orange>" + friend.rank + "</color></b>";
            totalWins.text = "/ " + friend.totalWins.ToSpaceString() + " " + TranslationManager.GetTranslationStatic("Wins", "Common");
            totalBattle.text = friend.totalBattles.ToSpaceString();
        }
        else
        {
            totalBattle.text = friend.totalWins.ToSpaceString(); 
        }
        
        avatar.sprite = GameManager.instance.avatars.GetFromId(friend.avatarId);
        // With facebook set and a Facebook user present, a Facebook name X and name Y show as "X
        // (Y)"; in every other case the plain name is used.
        if (!facebook)
            userName.text = friend.name;
        else if (friend.fbUser != null)
            userName.text = friend.fbUser.name + " (" + friend.name + ")";
        else
            userName.text = friend.name;
        rank.text = index;
    }
}
