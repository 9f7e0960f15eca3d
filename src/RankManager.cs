/*
 * Displays a player's rank change. Init sets the rank icon, level icon, point text and coloured
 * delta, then starts a progress bar. A move into another rank is split into two bar stages, and
 * the second waits in progressStack. When the bar raises its finish event, OnProgressFinish plays
 * that second stage and swaps in the new rank's icon and name. A later finish may restore the rank
 * gifts and open a chest pop-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankManager : MonoBehaviour
{
    public Image rankIcon;
    public Image levelIcon;
    public Sprite level1;
    public Sprite level2;
    public Sprite level3;
    public Text rankName;
    public ProgressBar progressBar;
    public Text rankTxt;
    public Text deltaTxt;
    public Color winColor;
    public Color looseColor;
    private RankSkin _lastRank;
    private RankSkin _currentRank;
    private ProgressValue progressStack;
    public int iter = 1;
    private bool _winPrice;

    // Use this for initialization
    void Start()
    {
        // This subscription is what chains the stages, so OnProgressFinish only reacts to bars
        // that finish after Start has run.
        progressBar.OnFinish += OnProgressFinish;
    }

    /// <summary>
    /// last and current are point totals and delta is the signed change shown in brackets;
    /// non-creators first see the rank matching last.
    /// </summary>
    public void Init(int last, int current, int delta)
    {
        _lastRank = GameManager.instance.rankSkins.GetRankSkin(last);
        _currentRank = GameManager.instance.rankSkins.GetRankSkin(current);

        // Creator accounts show the CREATOR skin and no level icon, while the bar still follows
        // the point-based ranks.
        if (GameManager.instance.playerProfil.user.creator)
        {
            rankIcon.sprite = GameManager.instance.rankSkins.GetRankSkin("CREATOR").icon;
            rankName.text = "CREATOR";
            levelIcon.enabled = false;
        }
        else
        {
            rankIcon.sprite = _lastRank.icon;
            rankName.text = _lastRank.name;


            if (_lastRank.name.Substring(_lastRank.name.Length - 3, 3) == "III")
                levelIcon.sprite = level3;
            else if (_lastRank.name.Substring(_lastRank.name.Length - 2, 2) == "II")
                levelIcon.sprite = level2;
            else if (_lastRank.name.Substring(_lastRank.name.Length - 1, 1) == "I")
                levelIcon.sprite = level1;
            else
                levelIcon.enabled = false;
        }

        if (_lastRank.id != _currentRank.id)
        {
            // A higher maxSkinRange means promotion. With the old rank spanning 1000 to 1200, the
            // new one 1200 to 1400, last 1180 and current 1230, the bar fills 1180 to 1200, then
            // the stacked stage runs 1200 to 1230.
            if (_lastRank.maxSkinRange < _currentRank.maxSkinRange)
            {
                rankTxt.text = current.ToString();
                deltaTxt.text = "(+" + delta.ToString() + ")";
                deltaTxt.color = winColor;
                progressBar.Init(new ProgressValue()
                {
                    min = _lastRank.minSkinRange,
                    max = _lastRank.maxSkinRange,
                    last = last,
                    current = _lastRank.maxSkinRange
                });

                progressStack = new ProgressValue()
                {
                    min = _currentRank.minSkinRange,
                    max = _currentRank.maxSkinRange,
                    last = _currentRank.minSkinRange,
                    current = current
                };

                // The prize is flagged only when moving from a rank whose level flag is false into
                // one where it is true.
                if (!_lastRank.level && _currentRank.level)
                {
                    _winPrice = true;
                }
            }
            else
            {
                // On a drop the bar empties to the old rank's minimum, and the stacked stage
                // starts at the new rank's maximum and falls to current.
                rankTxt.text = current.ToString();
                // A negative delta already carries its minus sign from ToString, so -15 shows as
                // (-15); only the win branches add a plus.
                deltaTxt.text = "(" + delta.ToString() + ")";
                deltaTxt.color = looseColor;
                progressBar.Init(new ProgressValue()
                {
                    min = _lastRank.minSkinRange,
                    max = _lastRank.maxSkinRange,
                    last = last,
                    current = _lastRank.minSkinRange
                });

                progressStack = new ProgressValue()
                {
                    min = _currentRank.minSkinRange,
                    max = _currentRank.maxSkinRange,
                    last = _currentRank.maxSkinRange,
                    current = current
                };
            }
        }
        else
        {
            // Within one rank the colour follows last against current, not the sign of delta;
            // equal totals show white, and a single stage runs from last to current.
            if (last < current)
            {
                rankTxt.text = current.ToString();
                deltaTxt.text = "(+" + delta.ToString() + ")";
                deltaTxt.color = winColor;
            }
            else if (last > current)
            {
                rankTxt.text = current.ToString();
                deltaTxt.text = "(" + delta.ToString() + ")";
                deltaTxt.color = looseColor;
            }
            else
            {
                rankTxt.text = current.ToString();
                deltaTxt.text = "(" + delta.ToString() + ")";
                deltaTxt.color = Color.white;
            }

            Debug.Log("COUNT " + iter);

            progressBar.Init(new ProgressValue()
            {
                min = _lastRank.minSkinRange,
                max = _lastRank.maxSkinRange,
                last = last,
                current = current
            });

            // iter counts only Init calls that stay within one rank and feeds the log line above.
            iter += 1;
        }
    }

    private void OnProgressFinish()
    {
        // A positive current marks a pending stage; zeroing it afterwards sends the next finish to
        // the prize check, so a stacked stage ending at 0 points is never played.
        if (progressStack.current > 0)
        {
            progressBar.Init(new ProgressValue()
            {
                min = progressStack.min,
                max = progressStack.max,
                last = progressStack.last,
                current = progressStack.current
            });

            if (GameManager.instance.playerProfil.user.creator)
            {
                rankIcon.sprite = GameManager.instance.rankSkins.GetRankSkin("CREATOR").icon;
                rankName.text = "CREATOR";
            }
            else
            {
                rankIcon.sprite = _currentRank.icon;
                rankName.text = _currentRank.name;

                if (_currentRank.name.Substring(_currentRank.name.Length - 3, 3) == "III")
                    levelIcon.sprite = level3;
                else if (_currentRank.name.Substring(_currentRank.name.Length - 2, 2) == "II")
                    levelIcon.sprite = level2;
                else if (_currentRank.name.Substring(_currentRank.name.Length - 1, 1) == "I")
                    levelIcon.sprite = level1;
                else
                    levelIcon.enabled = false;

                
            }

            progressStack.current = 0;
        }
        else if (_winPrice)
        {
            GameManager.instance.rankSkins.rankGifts.Restore(true, RankSkinRestored, null);
        }
    }

    void RankSkinRestored(SaveManager.SaveStatus status, string message, object userState)
    {
        // The chest is the gift whose id equals the current rank's id; with no match, no pop-up
        // appears.
        var gift = GameManager.instance.rankSkins.rankGifts.GetFromId<Chest>(null, _currentRank.id);

        if (gift != null)
        {
            var pop = PopUpManager.Instance.Show(PopUpManager.PopUpType.Chest,
                                                 TranslationManager.GetTranslationStatic("OpenChestMessage", "Chest"),
                                                 TranslationManager.GetTranslationStatic("OpenChestTitle", "Chest"),
                                                 string.Empty) as PopUpChest;
            pop.SetupChest(gift.id);
        }
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Previews the rank for currentPoint plus deltaPoint by setting only icons and, for
    /// non-creators, the delta colour, with a delta of 0 counted as a win.
    /// </summary>
    public void RankInit(int deltaPoint, int currentPoint, UserNetwork user)
    {
        RankSkin nextRank = GameManager.instance.rankSkins.GetRankSkin(currentPoint + deltaPoint);


        if(user.creator)
        {
            rankIcon.sprite = GameManager.instance.rankSkins.GetRankSkin("CREATOR").icon;
            levelIcon.enabled = false;
        }
        else
        {
            rankIcon.sprite = nextRank.icon;

            if (nextRank.name.Substring(nextRank.name.Length - 3, 3) == "III")
                levelIcon.sprite = level3;
            else if (nextRank.name.Substring(nextRank.name.Length - 2, 2) == "II")
                levelIcon.sprite = level2;
            else if (nextRank.name.Substring(nextRank.name.Length - 1, 1) == "I")
                levelIcon.sprite = level1;
            else
                levelIcon.enabled = false;

            if (deltaPoint >= 0)
                deltaTxt.color = winColor;
            else
                deltaTxt.color = looseColor;
        }
        

        
    }

    /// <summary>
    /// Shows the pre-change rank's icon; if the points after deltaPoint fall in a rank with another
    /// id, in either direction, that pre-change rank becomes _currentRank, so the chest lookup
    /// after Restore uses its id.
    /// </summary>
    public void RankUpCheck(int deltaPoint, int currentPoint)
    {
        RankSkin nextRank = GameManager.instance.rankSkins.GetRankSkin(currentPoint + deltaPoint);
        RankSkin currentRank = GameManager.instance.rankSkins.GetRankSkin(currentPoint);

        rankIcon.sprite = currentRank.icon;

        if (currentRank.name.Substring(currentRank.name.Length - 3, 3) == "III")
            levelIcon.sprite = level3;
        else if (currentRank.name.Substring(currentRank.name.Length - 2, 2) == "II")
            levelIcon.sprite = level2;
        else if (currentRank.name.Substring(currentRank.name.Length - 1, 1) == "I")
            levelIcon.sprite = level1;
        else
            levelIcon.enabled = false;

        if (nextRank.id != currentRank.id)
        {
            _currentRank = currentRank;
            GameManager.instance.rankSkins.rankGifts.Restore(true, RankSkinRestored, null);
        }

    }
}
