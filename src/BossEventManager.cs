/*
 * Drives a boss-event panel: on enable it selects the World tab, fetches the world ranking once,
 * then refreshes boss data and chains a request for the player's own figures. Server replies
 * arrive through callbacks that fill the rank rows, boss name, health, damage and time-left
 * fields, or show a network error pop-up. Rank rows are spawned from playerPrefab under their
 * tab's scroll zone and tracked in worldItems, so a rebuild can destroy the old rows first. Tab
 * buttons, scroll zones and grid adaptors are all indexed by the RankTab value, so their arrays
 * must follow the order World, then Rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossEventManager : MonoBehaviour
{
    /// <summary>
    /// Values double as array indexes: World is 0 and Rewards is 1. OnChangeTab ignores None.
    /// </summary>
    private enum RankTab
    {
        World,
        Rewards,
		None
    }

    /// <summary>
    /// Rows currently built for the World tab; CleaRanks destroys and clears them before each
    /// rebuild.
    /// </summary>
    private List<WorldRankItem> worldItems = new List<WorldRankItem>();

    public GameObject playerPrefab;

    public GridSizeAdaptor[] gridSizeAdaptors;

    public RectTransform[] scrollZones;

    private RankTab _currentTab;

    public Image[] tabButtons;

    public Color tabPressedColor;

    public Color tabNormalColor;

    /// <summary>
    /// Two-digit rank string of the player in the world list, set by Build when a row's id matches
    /// the player's userId.
    /// </summary>
    private string worldRank;

    private string friendRank;

    private string facebookRank;

    public Scrollbar scroll;

    /// <summary>
    /// Multiplies the per-frame growth of the lerp factor in ScrollToTop; higher values reach the
    /// top sooner.
    /// </summary>
    public float scrollspeed;

    public Text bossName;
    public Text healthPercent;
    public Text timeLeft;
    public Text rank;

    public Text totalDamage;
    public Text inflictedDamage;
    public Image bossAvatar;

    public Image bossLifeBar;

    public Image timeBar;

    void OnEnable()
    {
        OnTabClick("World");

        scrollZones[(int)RankTab.World].GetComponent<LayoutElementDisplayer>().Display();

        // The world ranking is fetched only while no rows exist, so re-enabling the panel reuses
        // rows that were already built.
        if (worldItems.Count == 0)
        {
            RestIO.instance.Request<FriendsS[]>("BossEvents", "GetPoolRanks", GameManager.instance.playerProfil.user.userId, new Action<object, Exception, object>[] { GetWorldRankCallback });
        }

        // Its callback issues the personal rank request, so boss data is refreshed before the
        // player's own numbers are shown.
        GameManager.instance.bossEvents.UpdateSO(null, UpdateBossEventCallback);

    }

    private void GetWorldRankCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            // A reply that is not a FriendsS array is ignored, and the current rows stay in place.
            if (obj != null && obj is FriendsS[])
            {

                FriendsS[] friends = (FriendsS[])obj;
                Build(friends, RankTab.World);
            }
        }
        else
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"),
                       TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors") , string.Empty, null, null);
        }
    }

    private void UpdateBossEventCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            RestIO.instance.Request<FriendsS>("BossEvents", "GetRank", GameManager.instance.playerProfil.user.userId, new Action<object, Exception, object>[] { GetRankCallback });
            // Reads the first entry of the boss event list, so that list must be non-empty once
            // the update succeeds.
            timeLeft.text = BKTimerManager.CreateTimer("BossEventTimeLeft", GameManager.instance.bossEvents.list[0].endDate).FormatDDHHMM();

        }
        else
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"),
                       TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"), string.Empty, null, null);
        }
    }

    IEnumerator Timer()
    {
        timeLeft.text = BKTimerManager.CreateTimer("BossEventTimeLeft", GameManager.instance.bossEvents.list[0].endDate).FormatDDHHMM();
        yield return new WaitForSeconds(60f);
    }

    private void GetRankCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            if (obj != null && obj is FriendsS)
            {

                // Boss figures come from the shared boss event data refreshed by UpdateSO; the
                // reply object supplies only the player's fields below.
                bossName.text = GameManager.instance.bossEvents.GetBossName();
                healthPercent.text = GameManager.instance.bossEvents.GetPercentHealth() + "%";
                // Health is a percentage, so dividing by 100 maps it onto the 0 to 1 fill range:
                // 45 percent gives 0.45.
                bossLifeBar.fillAmount = GameManager.instance.bossEvents.GetPercentHealth() / 100f;
                totalDamage.text = GameManager.instance.bossEvents.GetTotalDamage().ToSpaceString();

				FriendsS fs = (FriendsS)obj;

				rank.text = fs.totalBattles.ToString();
				inflictedDamage.text = fs.totalWins.ToSpaceString();
            }
        }
        else
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"),
                       TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"), string.Empty, null, null);
        }
    }

    /// <summary>
    /// Only the World tab keeps a row list; for any other tab, new rows are added without clearing
    /// or tracking older ones.
    /// </summary>
    private void Build(FriendsS[] friends, RankTab tab)
    {
        switch (tab)
        {
            case RankTab.World:
                CleaRanks(worldItems);
                break;
            default:
                break;
        }

        for (int i = 0; i < friends.Length; i++)
        {
            GameObject playerUI = (GameObject)Instantiate(playerPrefab);
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the scroll zone.
            playerUI.transform.SetParent(scrollZones[(int)tab], false);
            playerUI.transform.localScale = Vector3.one;
            WorldRankItem worldRankItem = playerUI.GetComponent<WorldRankItem>();
            // Rank labels come from list position, padded to two digits: the first entry gets "01"
            // and the twelfth gets "12".
            string rangString = (i + 1).ToString("D2");
            worldRankItem.Init(friends[i], rangString, true, false);

            switch (tab)
            {
                case RankTab.World:
                    worldItems.Add(worldRankItem);

                    if (friends[i].id == GameManager.instance.playerProfil.user.userId)
                    {
                        worldRank = rangString;
                    }
                    break;
                default:

                    break;
            }
        }

        // Runs after every row is added, so the grid is sized once for the final row count.
        gridSizeAdaptors[(int)tab].Resize();
    }

    private void OnChangeTab(RankTab _Tab)
    {

        if (_Tab == RankTab.None)
        {
            return;
        }

        _currentTab = _Tab;
        UpdateTabButton();
    }

    public void OnTabClick(string _TabName)
    {
        // An unknown name leaves the current tab unchanged, but the list still scrolls to the top.
        switch (_TabName)
        {
            case "World":
                OnChangeTab(RankTab.World);
                break;
            case "Rewards":
                OnChangeTab(RankTab.Rewards);
                break;
        }

        StartCoroutine(ScrollToTop());
    }

    private void UpdateTabButton()
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            // Button order must follow RankTab, because the loop compares each array position with
            // the enum value of the current tab.
            if (i == (int)_currentTab)
            {
                tabButtons[i].color = tabPressedColor;
            }
            else
            {
                tabButtons[i].color = tabNormalColor;
            }
        }
    }

    public void CleaRanks(List<WorldRankItem> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Rows already destroyed elsewhere compare equal to null in Unity and are skipped
            // before the list is emptied.
            if (list[i] != null)
            {
                Destroy(list[i].gameObject);
            }
        }
        list.Clear();
    }

    private IEnumerator ScrollToTop()
    {
        // Waits a frame so the layout of newly built rows is applied before the scrollbar moves.
        yield return new WaitForEndOfFrame();

        float animationTime = 0f;
        while (scroll.value < 1f)
        {
            animationTime += Time.deltaTime * scrollspeed;
            // The lerp factor grows every frame, so once it reaches 1 the value lands exactly on 1
            // and the loop ends; with scrollspeed 2 at 60 frames per second, that takes about 30
            // frames.
            scroll.value = Mathf.Lerp(scroll.value, 1, animationTime);
            yield return new WaitForEndOfFrame();
        }

        animationTime = 0f;
        scroll.value = 1f;
    }

}
