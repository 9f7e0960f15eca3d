/*
 * Loads Google Play Games quests into display items, accepts quests whose prerequisite is met, and
 * claims completed milestones by sending their rewards as in-game gift messages. Each public entry
 * point starts an asynchronous Play Games request. It keeps only the latest caller callback in an
 * instance field, so a newer request replaces the callback of one still pending. Quest
 * descriptions carry a number, a prerequisite quest id and a translation key separated by '-'.
 * Milestone reward data is UTF-8 text "Type:count" or "Type:count:objectId", which both the
 * display icon lookup and the claim path parse with ParseRewardData. Rune rewards are split into
 * one message per rune, each with a random spirit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Quests;

public class GoogleQuests : MonoBehaviour
{
    public static GoogleQuests instance;
    /// <summary>
    /// Set by UpdateQuestList and called once the quest list coroutine finishes; it is not called
    /// when the fetch fails.
    /// </summary>
    private System.Action<List<GoogleQuestItem>> _lastQuestListCallback;
    /// <summary>
    /// Set by TryClaimQuestMilestone and called with the claim result and the quest id.
    /// </summary>
    private System.Action<bool, string> _lastClaimQuestCallback;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        GplayManager.instance.authenticatedEvent += OnGoogleAuthenticated;
    }

    private void OnDestroy()
    {
        GplayManager.instance.authenticatedEvent -= OnGoogleAuthenticated;
        _lastQuestListCallback = null;
        _lastClaimQuestCallback = null;
    }

    private void OnGoogleAuthenticated()
    {
        //Check event
        GoogleEvents.eventIncremented += GameManager.instance.quests.IncrementQuests;
    }

    #region List

    public static void UpdateQuestList(System.Action<List<GoogleQuestItem>> callback)
    {
        if (instance != null)
        {
            // With no instance the callback is dropped, but the fetch still runs and its result
            // goes unused, since OnQuestListLoaded needs the instance.
            instance._lastQuestListCallback = callback;
        }

        // ReadNetworkOnly skips the cache so quest states are current; QuestFetchFlags.All
        // includes completed quests, which the prerequisite check needs.
        PlayGamesPlatform.Instance.Quests.FetchMatchingState(GooglePlayGames.BasicApi.DataSource.ReadNetworkOnly,
            QuestFetchFlags.All,
            OnQuestListLoaded);
    }

    private static void OnQuestListLoaded(GooglePlayGames.BasicApi.ResponseStatus responseStatus, List<IQuest> quests)
    {
        Debug.Log("GoogleQuests:OnQuestListLoaded: Status : " + responseStatus);
        if (instance != null && responseStatus == GooglePlayGames.BasicApi.ResponseStatus.Success)
        {
            // A coroutine is used because each quest icon is downloaded with a yield before the
            // item is built.
            instance.StartCoroutine(instance.CreateGoogleQuestList(quests));
        }
    }

    /// <summary>
    /// Open and Accepted quests become list items; Completed quests only supply ids for the
    /// prerequisite check. Icons download one at a time, so the callback arrives after every
    /// download has finished.
    /// </summary>
    private IEnumerator CreateGoogleQuestList(List<IQuest> quests)
    {
        List<string> completedQuestItems = new List<string>();
        List<GoogleQuestItem> questItems = new List<GoogleQuestItem>();
        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i].State == QuestState.Open ||
                 quests[i].State == QuestState.Accepted)
            {
                WWW www = new WWW(quests[i].IconUrl);

                yield return www;

                Sprite questIconSprite = new Sprite();
                questIconSprite = Sprite.Create(www.texture,
                    new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                questIconSprite.name = "QuestIcon";

                // Expected description form is "number-previousQuestId-translationKey", so at
                // least three parts are read below.
                string[] questNames = quests[i].Description.Split('-');
                QuestType questType = QuestType.None;
                int questInt;
                // Type stays None unless the leading number is a defined QuestType value; "7-x-y"
                // with no member valued 7 gives None.
                if (int.TryParse(questNames[0], out questInt))
                {
                    var questName = System.Enum.GetName(typeof(QuestType), questInt);
                    if (questName != null)
                    {
                        questType = (QuestType)questInt;
                    }
                }

                GoogleQuestItem newQuestItem = new GoogleQuestItem()
                {
                    unicId = quests[i].Id,
                    title = quests[i].Name,
                    description = TranslationManager.GetTranslationStatic(questNames[2], "Quests"),
                    icon = questIconSprite,
                    currentStep = (int)quests[i].Milestone.CurrentCount,
                    totalStep = (int)quests[i].Milestone.TargetCount,
                    reward = GetReward(quests[i].Milestone.CompletionRewardData),
                    eventId = quests[i].Milestone.EventId,
                    type = questType,
                    previousCompletedQuest = questNames[1]
                };
                questItems.Add(newQuestItem);

                Debug.Log("Add quest \"" + newQuestItem.title + "\" to list. UnicId = " + newQuestItem.unicId);
            }
            else if (quests[i].State == QuestState.Completed)
            {
                completedQuestItems.Add(quests[i].Id);
            }
        }

        for (int i = 0; i < questItems.Count; i++)
        {
            // A prerequisite of zero or one character counts as none; otherwise the named quest
            // must be among the Completed quests from this same fetch.
            if (questItems[i].previousCompletedQuest.Length <= 1 ||
                completedQuestItems.Find(cQI => cQI == questItems[i].previousCompletedQuest) != null)
            {
                IQuest checkedQuest = quests.Find(q => q.Id == questItems[i].unicId);
                // Only Open quests are accepted; Accepted ones already count toward their events.
                if (checkedQuest != null && checkedQuest.State == QuestState.Open)
                    PlayGamesPlatform.Instance.Quests.Accept(checkedQuest, AcceptedQuestCallback);
            }
        }

        // The list passed on holds the items as built, so a quest accepted just above still shows
        // the state it had when fetched.
        if (_lastQuestListCallback != null)
            _lastQuestListCallback(questItems);
    }

    /// <summary>
    /// Uses ReadCacheOrNetwork, so a cached state may be used; nothing is reported back to the
    /// caller beyond logs.
    /// </summary>
    public static void TryAcceptQuest(string questId)
    {
        PlayGamesPlatform.Instance.Quests.Fetch(GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,
            questId,
            OnFetchedQuestAccepting);
    }

    private static void OnFetchedQuestAccepting(GooglePlayGames.BasicApi.ResponseStatus status, IQuest quest)
    {
        if (status == GooglePlayGames.BasicApi.ResponseStatus.Success)
        {
            if (quest.State == QuestState.Open)
            {
                PlayGamesPlatform.Instance.Quests.Accept(quest, AcceptedQuestCallback);
            }
            else
            {
                Debug.LogError("GoogleQuests:OnFetchedQuestAccepting: Can't accept quest (" + quest.Name + "). State not open.");
            }
        }
        else
        {
            Debug.LogError("GoogleQuests:OnFetchedQuestAccepting: Can't accept quest, error : " + status);
        }
    }

    private static void AcceptedQuestCallback(QuestAcceptStatus status, IQuest quest)
    {
        Debug.Log("GoogleQuests:AcceptedQuestCallback: Quest \"" + quest.Name + "\" accept status : " + status);
    }

    /// <summary>
    /// Gives an empty reward (null icon, count 0) when the data fails to parse or no icon is found
    /// for its type or object id, so the count is shown only with an icon.
    /// </summary>
    private GoogleQuestReward GetReward(byte[] rewardRawData)
    {
        GoogleQuestReward reward = new GoogleQuestReward();

        EmailsS.AttachmentType rewardType;
        int count;
        int objectId;

        bool parseSuccess = ParseRewardData(rewardRawData, out rewardType, out count, out objectId);

        Sprite icon = null;
        if (parseSuccess)
        {
            switch (rewardType)
            {
                case EmailsS.AttachmentType.Gems:
                    icon = GameManager.instance.currencies.GetIcon(Currencies.Currency.Gems);
                    break;

                case EmailsS.AttachmentType.Money:
                    icon = GameManager.instance.currencies.GetIcon(Currencies.Currency.Gold);
                    break;

                case EmailsS.AttachmentType.BattleMoney:
                    icon = GameManager.instance.currencies.GetIcon(Currencies.Currency.Gold);
                    break;

                case EmailsS.AttachmentType.Weapon:
                    Equipment weapon = GameManager.instance.weapons.GetFromId(objectId);
                    if (weapon != null)
                    {
                        icon = weapon.Icon;
                    }
                    break;

                case EmailsS.AttachmentType.Shield:
                    Equipment shield = GameManager.instance.shields.GetFromId(objectId);
                    if (shield != null)
                    {
                        icon = shield.Icon;
                    }
                    break;

                case EmailsS.AttachmentType.Spirit:
                    Spirit spirit = GameManager.instance.spirits.GetFromId(objectId);
                    if (spirit != null)
                    {
                        icon = spirit.GetSkin();
                    }
                    break;

                case EmailsS.AttachmentType.Energy:
                    icon = GameManager.instance.currencies.GetIcon(Currencies.Currency.Energy);
                    break;

                case EmailsS.AttachmentType.Chest:
                    // Object id 0 means no specific chest; the chest for the player's current
                    // level is shown instead.
                    if (objectId == 0)
                    {
                        var level = GameManager.instance.chestRange.GetChestByLevel();
                        if (level != null)
                        {
                            objectId = level.id;
                        }
                    }
                    var chest = GameManager.instance.chests.GetFromId(objectId);
                    if (chest != null && chest.Skin != null)
                    {
                        icon = chest.Skin.Skin;
                    }
                    break;

                case EmailsS.AttachmentType.PassiveBonus:
                    PassiveBonus passive = GameManager.instance.passiveBonuses.GetFromId(objectId);
                    if (passive != null)
                    {
                        icon = passive.icon;
                    }
                    break;

                case EmailsS.AttachmentType.SpiritRune:
                case EmailsS.AttachmentType.Runes:
                    // Rune rewards use one shared resource image, since the actual spirit is drawn
                    // only when the reward is sent.
                    Sprite s = Resources.Load<Sprite>("QuestIcon/allFighters");
                    icon = s;
                    break;

                case EmailsS.AttachmentType.JinraiPerchemin:
                    icon = GameManager.instance.currencies.GetIcon(Currencies.Currency.JinraiParchment);
                    break;

                case EmailsS.AttachmentType.ForgeScrap:
                    icon = GameManager.instance.currencies.GetIcon(Currencies.Currency.ForgeScrap);
                    break;

                default:
                    break;
            }
        }

        if (icon != null)
        {
            reward = new GoogleQuestReward()
            {
                icon = icon,
                count = count
            };
        }

        return reward;
    }

    #endregion List

    #region Claim

    /// <summary>
    /// Stores the callback, then fetches the quest from the network only; the claim goes ahead only
    /// if the quest is Completed.
    /// </summary>
    public static void TryClaimQuestMilestone(string questUnicId, System.Action<bool, string> callback)
    {
        if (instance != null)
        {
            instance._lastClaimQuestCallback = callback;
        }

        PlayGamesPlatform.Instance.Quests.Fetch(GooglePlayGames.BasicApi.DataSource.ReadNetworkOnly,
            questUnicId,
            OnQuestFetched);

        Debug.Log("Try to claim quest : " + questUnicId);
    }

    private static void OnQuestFetched(GooglePlayGames.BasicApi.ResponseStatus status, IQuest quest)
    {
        // Set when the claim is handed to ClaimMilestone, whose callback then reports the result;
        // otherwise failure is reported here.
        bool retry = false;
        if (status == GooglePlayGames.BasicApi.ResponseStatus.Success &&
            quest.State == QuestState.Completed)
        {
            retry = true;
            Debug.Log("GoogleQuests:OnQuestFetched: Quest fetched with success. Try to claim milestone");
            ClaimMilestone(quest.Milestone);
        }
        else if (status != GooglePlayGames.BasicApi.ResponseStatus.Success)
        {
            Debug.LogError("GoogleQuests:OnQuestFetched: Can't get specified quest when try claim milestone.");
        }
        else
        {
            Debug.LogError("GoogleQuests:OnQuestFetched: Can't get specified completed quest (" + quest.Name + ").");
        }

        if (!retry && instance != null && instance._lastClaimQuestCallback != null)
        {
            // Reports the quest's id when one came back, e.g. a quest found but not yet Completed.
            instance._lastClaimQuestCallback(false, quest != null ? quest.Id : null);
        }
    }

    private static void ClaimMilestone(IQuestMilestone toClaim)
    {
        // A successful claim grants the reward before the caller is told true; any other status
        // reports false without a reward.
        PlayGamesPlatform.Instance.Quests.ClaimMilestone(toClaim,
            (status, quest, milestone) =>
            {
                if (status == QuestClaimMilestoneStatus.Success)
                {
                    AddReward(milestone.CompletionRewardData);
                    if (instance != null && instance._lastClaimQuestCallback != null)
                    {
                        instance._lastClaimQuestCallback(true, quest.Id);
                    }
                }
                else
                {
                    if (instance != null && instance._lastClaimQuestCallback != null)
                    {
                        instance._lastClaimQuestCallback(false, quest.Id);
                    }
                }
            });
    }

    /// <summary>
    /// "Gems:50" gives Gems, 50 and object id 0; "Weapon:1:12" also gives object id 12. Returns
    /// false and logs on the first field that fails.
    /// </summary>
    private static bool ParseRewardData(byte[] rawRewardData, out EmailsS.AttachmentType rewardType, out int count, out int objectId)
    {
        bool validate = true;
        // Reward bytes are decoded as UTF-8 text before being split on ':'.
        string stringReward = System.Text.Encoding.UTF8.GetString(rawRewardData);

        string[] splitRewardData = stringReward.Split(':');

        rewardType = EmailsS.AttachmentType.None;
        // Outputs are reset first, so on failure the caller sees None and zeros.
        count = objectId = 0;

        if (splitRewardData.Length < 2)
        {
            Debug.LogError("GoogleQuests:AddReward: Can't parse reward data.");
            return false;
        }

        try
        {
            rewardType = (EmailsS.AttachmentType)System.Enum.Parse(typeof(EmailsS.AttachmentType), splitRewardData[0]);
        }
        catch (System.Exception)
        {
            Debug.LogError("GoogleQuests:AddReward: Can't parse reward type.");
            return false;
        }
        // Enum.Parse also accepts numbers, so a number with no matching member is rejected here.
        if (!System.Enum.IsDefined(typeof(EmailsS.AttachmentType), rewardType))
        {
            Debug.LogError("GoogleQuests:AddReward: Can't parse reward type.");
            return false;
        }

        if (!int.TryParse(splitRewardData[1], out count))
        {
            Debug.LogError("GoogleQuests:AddReward: Can't parse count.");
            return false;
        }

        // Only exactly three fields set the object id; two fields, or four or more, leave it at 0.
        if (splitRewardData.Length == 3)
        {
            if (!int.TryParse(splitRewardData[2], out objectId))
            {
                Debug.LogError("GoogleQuests:AddReward: Can't parse objectId.");
                return false;
            }
        }

        return validate;
    }

    private static void AddReward(byte[] rawRewardData)
    {
        Debug.Log("GoogleQuests:AddReward: Milestone claim with success. Try to add reward.");

        EmailsS.AttachmentType rewardType;
        int count;
        int objectId;

        bool parseSuccess = ParseRewardData(rawRewardData, out rewardType, out count, out objectId);

        if (parseSuccess)
        {
            SendReward(rewardType, count, objectId);
        }
        else
        {
            Debug.Log("GoogleQuests:AddReward: Fail to parse reward data");
        }
    }

    /// <summary>
    /// Rune types go through SendSpiritRuneReward; every other type goes in one message with the
    /// full count.
    /// </summary>
    private static void SendReward(EmailsS.AttachmentType rewardType, int count, int objectId)
    {
        if (rewardType != EmailsS.AttachmentType.None)
        {
            //give the rune with a dedicated system because of a specific randomness
            if (rewardType == EmailsS.AttachmentType.SpiritRune || rewardType == EmailsS.AttachmentType.Runes)
                SendSpiritRuneReward(rewardType, count, objectId);
            else SendMessage(rewardType, count, objectId);
        }
    }

    /// <summary>
    /// Recurses once per unit: count 3 sends three messages of count 1, each with its own random
    /// spirit; the objectId passed in is replaced.
    /// </summary>
    private static void SendSpiritRuneReward(EmailsS.AttachmentType rewardType, int count, int objectId)
    {
        if ((rewardType == EmailsS.AttachmentType.SpiritRune || rewardType == EmailsS.AttachmentType.Runes) && count > 0)
        {
            objectId = GameManager.instance.spirits.GetIncludedSpirits().GetRandomItem().id;
            SendMessage(rewardType, 1, objectId);
            SendSpiritRuneReward(rewardType, count - 1, objectId);
        }
    }

    private static void SendMessage(EmailsS.AttachmentType rewardType, int count, int objectId)
    {
        // A gift message from the player to the player carries the attachment; the text is a
        // translation marker.
        if (rewardType != EmailsS.AttachmentType.None)
            GameManager.instance.inGameMessages.Send(new EmailsS()
            {
                senderId = GameManager.instance.playerProfil.user.userId,
                destinationId = GameManager.instance.playerProfil.user.userId,
                message = "##Quests:QuestMessage##",
                attachment = new EmailsS.Attachment
                {
                    attachmentId = objectId,
                    type = rewardType,
                    count = count
                },
                type = (int)EmailsS.MessageType.Gift
            }, GetrewardCallback);
    }

    private static void GetrewardCallback(object obj, System.Exception error, object userState)
    {
        // Refreshes the message store whatever error the send reports.
        GameManager.instance.inGameMessages.UpdateSO();
    }

    #endregion Claim

    /// <summary>
    /// One display row built by CreateGoogleQuestList; a value type, so changes made to a copy do
    /// not reach the list handed to the callback.
    /// </summary>
    public struct GoogleQuestItem
    {
        public string unicId;
        public Sprite icon;
        public string title;
        public string description;
        public int currentStep;
        public int totalStep;
        public GoogleQuestReward reward;
        public string eventId;
        public QuestType type;
        /// <summary>
        /// Id of the quest that must be Completed before this one is auto-accepted; one character
        /// or less means none.
        /// </summary>
        public string previousCompletedQuest;
    }

    /// <summary>
    /// Icon and count shown for a milestone reward; left at default when GetReward finds no icon.
    /// </summary>
    public struct GoogleQuestReward
    {
        public Sprite icon;
        public int count;
    }
}
