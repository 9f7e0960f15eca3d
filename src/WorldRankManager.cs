/*
 * Runs the ranking screen with World, Friends, Facebook and Rewards tabs. The world list is
 * fetched once from the Profil GetTOP100 request. The friend and Facebook lists are built locally
 * from GameManager's friends, split by whether a Facebook user is attached, with the player added
 * and sorted by score. Build replaces a tab's rows and fills the pinned player row, using "---"
 * when the player is not listed. Each tab click recolors the tab buttons and scrolls back to the
 * top.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class WorldRankManager : MonoBehaviour
{
    /// <summary>
    /// The int value of each tab indexes scrollZones, gridSizeAdaptors and tabButtons, so their
    /// inspector order must follow World, Friends, Facebook, Rewards.
    /// </summary>
    private enum RankTab
    {
        World,
        Friends,
        Facebook,
        Rewards,
        None
    }

    public GameObject playerPrefab;
    public GridSizeAdaptor[] gridSizeAdaptors;
    public RectTransform[] scrollZones;
    public WorldRankItem myRank;
    private RankTab _currentTab;
    public Image[] tabButtons;
    public Color tabPressedColor;
    public Color tabNormalColor;

    /// <summary>
    /// worldRank holds the player's two-digit world position once it is found and is put back on
    /// the pinned row when the World tab is selected.
    /// </summary>
    private string worldRank;
    private string friendRank;
    private string facebookRank;

    public Scrollbar scroll;
    public float scrollspeed;
    public VisibilitySetter visibilitySetter;

    /// <summary>
    /// Rows for each tab are kept so that a rebuild can unregister and destroy the previous ones.
    /// </summary>
    private List<WorldRankItem> worldItems = new List<WorldRankItem>();
    private List<WorldRankItem> friendsItems = new List<WorldRankItem>();
    private List<WorldRankItem> facebookItems = new List<WorldRankItem>();

    /// <summary>
    /// Enabling always resets to the World tab; the server request is made only while no world rows
    /// exist, so later enables reuse the list.
    /// </summary>
    void OnEnable()
    {
        OnTabClick(RankTab.World.ToString());
        scrollZones[0].GetComponent<LayoutElementDisplayer>().Display();

        if (worldItems.Count == 0)
            RestIO.instance.Request <FriendsS[]>("Profil", "GetTOP100", null, new System.Action<object, System.Exception, object>[] { GetWorldRankCallback }, null, true, true, RestIO.RESTMethod.GET);
    }

    /// <summary>
    /// Rows are built only for a successful, non-null FriendsS[] result; an error leaves the World
    /// tab as it was.
    /// </summary>
    private void GetWorldRankCallback(object obj, System.Exception error, object userState)
    {
        if (error == null)
        {
            if (obj != null && obj is FriendsS[])
            {
                Build((FriendsS[])obj, RankTab.World);
            }
        }
        else
        {

        }
    }

    private void Build(FriendsS[] friends, RankTab tab)
    {
        switch (tab)
        {
            case RankTab.World:
                CleaRanks(worldItems);
                break;
            case RankTab.Friends:
                CleaRanks(friendsItems);
                break;
            case RankTab.Facebook:
                CleaRanks(facebookItems);
                break;
        }

        // Records whether the player's id appears in the list, which decides what the pinned row
        // shows after the loop.
        bool _found = false;

        for (int i = 0; i < friends.Length; i++)
        {

            GameObject inst = GameObject.Instantiate(playerPrefab) as GameObject;
            // Passing false to SetParent keeps the prefab's local layout values instead of
            // preserving its world position.
            inst.transform.SetParent(scrollZones[(int)tab], false);
            inst.transform.localScale = Vector3.one;

            WorldRankItem worldRank = inst.GetComponent<WorldRankItem>();
            // Positions are 1-based with at least two digits: i = 0 gives "01", i = 9 gives "10",
            // i = 99 gives "100".
            string index = (i + 1).ToString("D2");
            if (tab == RankTab.Facebook)
            {
                //pseudo + name
                worldRank.Init(friends[i], index, false, true);
            }
            else
            {
                //pseudo or name
                worldRank.Init(friends[i], index, false, false);
            }


            // A row whose id is the player's user id also fills the pinned row with that entry's
            // data and position.
            if (friends[i].id == GameManager.instance.playerProfil.user.userId)
            {
                myRank.gameObject.SetActive(true);
                myRank.Init(friends[i], index, false, false);
                _found = true;
            }

            switch (tab)
            {
                case RankTab.World:
                    worldItems.Add(worldRank);
                    // Only the world position is stored, so the World tab can restore it without a
                    // rebuild.
                    if (friends[i].id == GameManager.instance.playerProfil.user.userId)
                        this.worldRank = index;
                    break;
                case RankTab.Friends:
                    friendsItems.Add(worldRank);
                    break;
                case RankTab.Facebook:
                    facebookItems.Add(worldRank);
                    break;
            }
            // Every row is registered with the visibility setter; CleaRanks removes it again
            // before destruction.
            visibilitySetter.AddItem(worldRank.visibilityItem);
        }

        // If the player is not in the list, the pinned row shows the player's own profile with
        // "---" as position.
        if (!_found)
        {
            myRank.gameObject.SetActive(true);
            myRank.Init(GameManager.instance.playerProfil.user.ConvertToFriends(), "---", false, false);
        }
        // Resize runs once, after all rows have been added to that tab's grid.
        gridSizeAdaptors[(int)tab].Resize();
    }

    private void OnChangeTab(RankTab _Tab)
    {
        // None changes neither the current tab nor the button colors.
        if (_Tab == RankTab.None)
            return;

        _currentTab = _Tab;
        UpdateTabButton();
    }

    public void OnTabClick(string _TabName)
    {
        switch (_TabName)
        {
            case "Facebook":

                OnChangeTab(RankTab.Facebook);

                // Facebook friends are those with fbUser set, and the Friends tab takes the rest.
                // If none qualify, the tab is selected but its rows are not rebuilt.
                List<FriendsS> facebooksfriends = GameManager.instance.friends.list.FindAll(f => f.fbUser != null);
                if(facebooksfriends != null && facebooksfriends.Count > 0)
                {
                    facebooksfriends.Add(GameManager.instance.playerProfil.user.ConvertToFriends());

                    //order by score
                    facebooksfriends = facebooksfriends.OrderByDescending(f => f.rank + (float) f.totalWins/f.totalBattles).ToList();

                    Build(facebooksfriends.ToArray(), RankTab.Facebook);
                }
                break;
            case "Friends":

                OnChangeTab(RankTab.Friends);
                
                List<FriendsS> friends = GameManager.instance.friends.list.FindAll(f => f.fbUser == null);
                if (friends != null && friends.Count > 0)
                {
                    friends.Add(GameManager.instance.playerProfil.user.ConvertToFriends());

                    //order by score
                    friends = friends.OrderByDescending(f => f.rank + (float)f.totalWins / (float)f.totalBattles).ToList();

                    Build(friends.ToArray(), RankTab.Friends);
                }
                break;
            case "World":
                OnChangeTab(RankTab.World);
                // The World tab is not rebuilt on click; it only restores the remembered world
                // position on the pinned row.
                myRank.rank.text = worldRank;
                break;
            case "Rewards":
                OnChangeTab(RankTab.Rewards);
                break;
        }

        // The scroll reset runs after every click, including clicks on the Rewards tab or an
        // unknown name.
        StartCoroutine(ScrollToTop());
    }

    private void UpdateTabButton()
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            // Index i is compared with the int of the current tab, so button order must follow the
            // enum.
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

    /// <summary>
    /// Each row is unregistered from the visibility setter before being destroyed, then the list is
    /// emptied; null entries, such as rows already destroyed, are skipped.
    /// </summary>
    public void CleaRanks(List<WorldRankItem> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
            {
                visibilitySetter.RemoveItem(list[i].visibilityItem);
                Destroy(list[i].gameObject);
            }
        }
        list.Clear();
    }

    IEnumerator ScrollToTop()
    {
        // Waiting for the end of the frame lets that frame's tab and row changes apply before
        // scrolling starts.
        yield return new WaitForEndOfFrame();

        float animationTime = 0;

        // animationTime grows by deltaTime times scrollspeed, so the Lerp factor rises until it
        // reaches 1 and the value lands on 1. For example, scrollspeed 2 at 60 fps adds about
        // 0.033 per frame, about 30 frames in all.
        while (scroll.value < 1)
        {
            animationTime += Time.deltaTime * scrollspeed;
            scroll.value = Mathf.Lerp(scroll.value, 1, animationTime);
            yield return new WaitForEndOfFrame();
        }

        animationTime = 0;

        scroll.value = 1;
    }
}
