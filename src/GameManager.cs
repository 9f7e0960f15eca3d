// Missing game type, written from its callers: holds the game's data sets, read everywhere through GameManager.instance.
// Design data comes from the assets (data/<field>.json); user data is fetched from the server by the sets' UpdateSO.
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [Header("Settings")]
    // Fights go through the network (Photon) rather than locally.
    public bool useNetwork = true;
    // The fight's persistent objects are to be dropped once the next scene is loaded.
    public bool destroyAfterLoad;
    public GameSettings gameSettings;

    [Header("Player (server)")]
    public PlayerProfil playerProfil;
    public UserSpirits userSpirits;
    public UserEquipments userWeapons;
    public UserEquipments userShields;
    public UserJinRais JinraisCodex;
    public UserSpiritSkins userSpiritSkins;
    public UserPassiveBonuses userPassiveBonuses;
    public Smith smith;
    public Friends friends;
    public InGameMessages inGameMessages;
    public DailyRewards dailyRewards;
    public BossEvents bossEvents;

    [Header("Spirits")]
    public Spirits spirits;
    public SpiritStats spiritStats;
    public SpiritStats classStats;
    public SpiritSkins spiritSkins;
    public SpiritAnimations spiritAnimations;
    public AnimationsInventory animationsInventory;
    public SpiritUnlockSteps spiritUnlockSteps;
    public JinRais JinraisItems;
    public JinRaiTypes JinraiTypes;

    [Header("Equipment")]
    public Equipments weapons;
    public Equipments shields;
    public EquipmentSets equipmentSets;
    public EquipmentRarityColors rarityColors;

    [Header("Shop and rewards")]
    public ShopItems shopItems;
    public ShopItemsInventory shopItemsInventory;
    public PassivesBonus passiveBonuses;
    public Currencies currencies;
    public Chests chests;
    public ChestRanges chestRange;
    public ChestSkins chestSkins;
    public RankSkins rankSkins;
    public Avatars avatars;
    public Achievements achievements;
    public Quests quests;

    [Header("Fight and AI")]
    public StatsManager statsManager = new StatsManager();
    public FightSymbolSequences fightSymbolSequences;
    public IADisplayRules iaDisplayRules;
    public IADisplayRules iaBossDisplayRules;
    public BossEventRules bossEventRules;
    public TutorialTriggers tutorialTriggers;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
