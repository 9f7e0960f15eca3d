// The player: what the Unity player does for this game (scene table, frames) and a command reader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

/// <summary>
/// Runs the game's own scripts on a scripted engine. Each Scenes entry becomes a factory that
/// creates root objects, adds their components and sets their fields from "Type field=value" words;
/// the Prefabs, Controllers and Trees tables describe the objects, animator controllers and
/// behaviour trees those words name. Convert turns each word into a field value, calling Build for
/// prefab and child objects and Controller for animator controllers. Dotted keys wait in Later
/// until Configure, which the engine is handed along with BuildPrefab; Configure also wires
/// per-type references and the server addresses. Main reads options, registers the scenes before
/// loading SplashScreen, then runs call, show, type, key, wait and quit commands from redirected
/// input, advancing frames after actions, and finally keeps running frames for --seconds or until
/// quit.
/// </summary>
public static class GamePlayer
{
    // For each scene the game loads, the root components that drive it,
    // with the values its inspector holds ("Type field=value").
    public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
    {
        { "SplashScreen", new[] { "GameManager", "RestIO+GCMRegister", "HubClient", "SaveManager", "GplayManager+GoogleAchievements+GoogleQuests+GoogleEvents", "EnergyMgr", "SoundManager audioGroups=AudioSource*4", "PopUpManager scrollable.scrollableItemPrefab=ScrollableItem", "SmoothSceneLoader", "GameLauncher" } },
        { "Loading", new[] { "TextureMemoryManager", "GameObjectMemoryManager", "PopUpManager", "GoogleAds" } },
        { "Main Menu", new[] { "PopUpManager", "MainMenuMgr howToPlayAnimator=HowToPlay*1 mailbox=InBoxManager*1 dailyRewards=DailyRewardPopUp*1 dailyRewards.active=false designerBtn=Designer*1", "NotificationManager", "RessourcesMgr medals.ressourceType=BattlePoint gems.ressourceType=Gems energy.ressourceType=Wazabi jinraiParchment.ressourceType=JinraiParchment spiritRune.ressourceType=SpiritRune forgeScrap.ressourceType=ForgeScrap", "EnergyDisplayer", "PopUpSettings", "PopUpLanguage languageItemPrefab=PopUpLanguageItem", "MainMenuNotifiableRoom", "MainMenuNotifiableMail", "MainMenuNotifiableArmory", "MainMenuNotifiableDropDownMenu", "MainMenuNotificationManager", "FaceBookManager", "PopUpSocialNetwork buttonState=2 colorStates=2", "MainMenuHolder menuName=MainMenu", "EquipmentSelectorManager menuName=Armory spiritListItemPrefab=EquipmentSelectorSpiritListItem equipmentListItemPrefab=EquipmentSelectorEquipmentItem equipmentListEmptyPrefab=EquipmentSelectorEmptyEquipment rarityBackgrounds=5 rarityBorders=5 raritySetBorders=5 spiritEquipmentDisplayer.active=false equipmentDisplayer.active=false equipmentForge.active=false", "ShopManager menuName=Shop shopItemPrefab=ShopProductListItem shopSkinItemPrefab=ShopProductListItem", "FriendManager menuName=Room friendBoxPrefab=FriendBox scrollableZones=LayoutElementDisplayer*3 gridSizeAdaptor=GridSizeAdaptor*3 states=2 chatManager=Chats*1", "PhasePre0Manager menuName=Arena arena=ArenaSpirits*1 jinraiSelector=ArenaJinrais*1 jinraisAnchors=RectTransform*3 bossEvent=BossEventPanel*1 rank=WorldRankPanel*1 rank.active=false", "GamblingMachineHolder menuName=GamblingMachine", "SpiritSelectorManager menuName=Tower spiritItemPrefab=SpiritItem details.active=false jinraiSelector=JinraiPanel*1 jinraiSelector.active=false", "MenusNavigator", "EventSystems.EventSystem" } },
        { "Phase0", new[] { "PopUpManager", "PhotonGameNetwork+ConnectionManager timeout=15", "IALogic.BaseBot+BehaviorDesigner.Runtime.BehaviorTree", "PlayerInfo", "Phase0Manager readyLockTimeout=3 versus.active=false darkSpiritCanvasGO.active=false", "Player2Mgr playerInfo=PlayerInfo+Animator*1 playerInfo.player=Player2" } },
        { "SystemFight", new[] { "PopUpManager", "FaderIO", "FighterManager fighterCount=2", "FightSystem percheminJ1=Perchemin*1 percheminJ2=Perchemin*1 jinraiAnimationManger=JinraiAnimations*1",
            "FightSystemUI symbolPanelAnimation=SymbolPanel*1 reactPanelAnimation=ReactPanel*1 reactPrefab=Image introPerchemin.runtimeAnimatorController=Intro janKenPon.runtimeAnimatorController=JanKenPon",
            "FightInterpretor", "DrawGameplayManager recognizerObjects=DrawTap*1,DrawSlice*1,DrawGameplayShape*1 holderUI=DrawIntro*1", "ComboManager HitPref=HitCounter ComboPref=ComboText BreakPref=BreakText TextPointPref=PointText", "RoundSetter+Animator timerAnimator=self roundSlots=Image*3 timerAnimator.runtimeAnimatorController=RoundTimer",
            "LifeBarAnimator+Animator tag=LeftLB barAnimationSpeed=0.5", "LifeBarAnimator+Animator tag=RightLB barAnimationSpeed=0.5", "InfoText label.enabled=false", "HandicapMgr", "FightCamera+Animator tag=FightCAM", "InvocationManager fighterz=null" } },
        { "Phase4", new[] { "PopUpManager", "FightOptions bonusManager.active=false player1Infos=PlayerInfo*1 player2Infos=PlayerInfo*1 player1Infos.isP0=false player2Infos.isP0=false player2Infos.player=Player2", "Phase4Bonus", "RankManager", "RewardAnimator", "P4TalkManager emoteSprites=4 talksPopUp=P4TalksPopUp", "Phase4GamblingMachine", "IABossEventUpdater" } },
    };

    /// <summary>
    /// Base for every server address Configure sets; --server replaces it with trailing slashes
    /// trimmed, so a value ending in "/" loses it and the hub address gets exactly one slash before
    /// "signalr/hubs".
    /// </summary>
    public static string Server = "http://127.0.0.1:5080";

    // Registers the scene table with the engine; components whose class is not in the build are named and skipped.
    public static void RegisterScenes()
    {
        // Game classes are looked up by full name in the assembly holding RestIO; engine classes
        // fall back to the UnityEngine namespace of the engine's assemblies.
        Assembly game = typeof(RestIO).Assembly;
        foreach (var scene in Scenes)
        {
            string[] roots = scene.Value;
            // The factory captures this scene's spec list; each spec gives one new GameObject,
            // named after the first type in it.
            Engine.RegisterScene(scene.Key, () =>
            {
                foreach (string root in roots)
                {
                    string[] words = root.Split(' ');
                    // The first name is also the type whose fields the key=value words set;
                    // further names only add components, and they go in before those words, so
                    // "self" in "RoundSetter+Animator timerAnimator=self" can find the Animator.
                    string[] names = words[0].Split('+');   // "A+B": one object holding both
                    Type type = game.GetType(names[0]) ?? typeof(Button).Assembly.GetType("UnityEngine." + names[0]);
                    // A missing class skips that whole spec, its extras and values included, and
                    // the rest of the scene still loads.
                    if (type == null) { Console.WriteLine("[host] " + scene.Key + ": no class " + words[0] + " in the build"); continue; }
                    Component c = new GameObject(names[0]).AddComponent(type);
                    foreach (string other in names.Skip(1))
                    {
                        // Extra names have a third fallback, the Spine runtime's assembly by full
                        // name; a missing extra is reported, but the root and its values still go
                        // in.
                        Type extra = game.GetType(other) ?? typeof(Animator).Assembly.GetType("UnityEngine." + other) ?? typeof(Spine.Unity.SkeletonAnimator).Assembly.GetType(other);
                        if (extra == null) Console.WriteLine("[host] " + scene.Key + ": no class " + other + " in the build");
                        else c.gameObject.AddComponent(extra);
                    }
                    // Dotted keys are parked in Later for Configure because they act on the object
                    // a field refers to; "tag" sets the GameObject's tag; any other word is
                    // converted to the public field's type with this component as owner, which
                    // lets "Name*N", "self" and "null" work.
                    foreach (string[] pair in words.Skip(1).Select(w => w.Split('=')))
                        if (pair[0].Contains('.')) (Later.TryGetValue(c, out var l) ? l : Later[c] = new List<string[]>()).Add(pair);
                        else if (pair[0] == "tag") c.tag = pair[1];
                        else SetField(c, pair[0], Convert(pair[1], type.GetField(pair[0]).FieldType, c, pair[0]));
                }
            });
        }
        // The engine gets Configure to run on components, and BuildPrefab, which answers false for
        // names with no Prefabs entry and otherwise fills the given object from that entry under
        // its own name.
        Engine.Configure = Configure;
        Engine.BuildPrefab = go => { if (!Prefabs.ContainsKey(go.name)) return false; Build(go, go.name); return true; };
    }

    // "field.active=false": a referenced object the scene keeps inactive; "field.member=value": a value of the referenced
    // component; both set once the references are filled.
    static readonly Dictionary<Component, List<string[]>> Later = new Dictionary<Component, List<string[]>>();

    // What the scene's inspector would hold: the server addresses.
    static void Configure(Component c)
    {
        // Remove both fetches and drops the component's deferred words, so each list is applied
        // once.
        if (Later.Remove(c, out var later))
            foreach (string[] p in later)
            {
                // For "dailyRewards.active=false" on MainMenuMgr, the dailyRewards field, a child
                // built from DailyRewardPopUp*1, is read and its object deactivated. Convert gets
                // no owner here, so deferred values are plain values, enum names or controller
                // names: "introPerchemin.runtimeAnimatorController=Intro" reaches the Animator's
                // property and gets the Intro controller.
                object o = c.GetType().GetField(p[0].Split('.')[0]).GetValue(c);
                string member = p[0].Split('.')[1];
                if (member == "active") (o as GameObject ?? ((Component)o).gameObject).SetActive(bool.Parse(p[1]));
                else SetField(o, member, Convert(p[1], o.GetType().GetField(member)?.FieldType ?? o.GetType().GetProperty(member).PropertyType));
            }
        // At most one of these per-type branches runs for a component; the server addresses below
        // are checked separately. Each music track gets one entry whose placeholder clip is named
        // after the track.
        if (c is SoundManager sound) // a clip for each music track
            sound.musics = Enum.GetValues(typeof(SoundManager.MusicSound)).Cast<SoundManager.MusicSound>().Select(m => new SoundMusic { track = m, clip = new AudioClip { name = m.ToString() } }).ToList();
        else if (c is MainMenuNotificationManager badges) // the main menu's badges
            badges.notifiables = UnityEngine.Object.FindObjectsOfType<MainMenuSimpleNotifiable>().Select(b => new MainMenuNotificationManager.Notifiable { notifObject = b.gameObject }).ToArray();
        else if (c is MenusNavigator navigator) // while a menu's panel shows, the back key is the menu's, not the exit popup's
            UnityEngine.Object.FindObjectOfType<MainMenuMgr>()._notQuitActiveObjects = navigator.menus.Where(m => m != null && m.menuName != MenuHolder.Menus.MainMenu).Select(m => m.holderObject).ToArray();
        else if (c is DesignerTool designer) // the creator's designer: a button per spirit and game setting; its sets saved when it closes
        {
            // One DesignerButton template is built, then instantiated once per item under the
            // designer, so every button is a copy of it.
            GameObject button = Engine.CreatePrefab("DesignerButton");
            Build(button, "DesignerButton");
            // Spirits come first, then game settings; each button is named and labelled with its
            // item's Name.
            foreach (BaseC item in GameManager.instance.spirits.list.Concat<BaseC>(GameManager.instance.gameSettings.list))
            {
                DesignerButton b = UnityEngine.Object.Instantiate(button, designer.transform).GetComponent<DesignerButton>();
                b.name = item.Name; b.item = item; b.designer = designer; b.SetTextContent(item.Name);
            }
            // ObjectToSave is found on the same object because the Designer prefab entry pairs it
            // with DesignerTool.
            designer.GetComponent<ObjectToSave>().scriptables = new BaseSO[] { GameManager.instance.spirits, GameManager.instance.gameSettings };
        }
        else if (c is IALogic.BaseBot bot && bot.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>() is BehaviorDesigner.Runtime.BehaviorTree tree) // its tree asset, run when the bot plays
        {
            // The tasks are added by Tree after the component exists; with startWhenEnabled off,
            // enabling the object does not start the tree.
            tree.startWhenEnabled = false;
            Tree(tree, "Bot");
        }
        else if (c is DrawGameplayManager draw) // the drawing game's intro tells the manager it is over (an EventSender's wiring)
        {
            // holderUI was built from DrawIntro*1, whose prefab entry includes EventSender, so the
            // lookup finds it; the DrawIntro controller's Show state fires Launch(1) half a second
            // in on that same object.
            EventSender sender = draw.holderUI.GetComponent<EventSender>();
            sender.AddCustomEvent(new EventSender.MethodPath(sender, "selfEvent1"), new[] { new EventSender.MethodPath(draw, "OnEndDrawAnim") });
        }
        else if (c is FightCamera) // the camera under the fight's animated rig; the fighters' marks and the arena's limits
        {
            // The camera is a child of the FightCamera object at local (0, 0, -10), so the
            // FightCamera's Animator carries it along.
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            cam.transform.SetParent(c.transform, false);
            cam.transform.localPosition = new Vector3(0, 0, -10);
            // Root objects at fixed x positions: Mark1 and Mark2, at -3 and 3, are tagged with
            // their own names; the untagged limits sit at -6 and 6.
            foreach (var (n, x) in new[] { ("Mark1", -3f), ("Mark2", 3f), ("limit-left", -6f), ("limit-right", 6f) })
                new GameObject(n) { tag = n.StartsWith("Mark") ? n : "Untagged" }.transform.position = new Vector3(x, 0, 0);
        }
        else if (c is Phase0Manager phase0) // the friend-duel timeout bar sits in a panel shown only while waiting for a friend
        {
            // The panel is created under Phase0Manager and starts inactive, so the timeout bar
            // moved into it stays hidden until the panel is shown.
            var panel = new GameObject("friendTimeout");
            panel.transform.SetParent(phase0.transform, false);
            phase0.timeoutBar.transform.SetParent(panel.transform, false);
            panel.SetActive(false);
        }
        // Server is public and can be set to null, in which case no component gets an address.
        if (Server == null) return;
        // url goes through SetField, which also reaches non-public fields; the connected request
        // interval is set to 30.
        if (c is RestIO) { SetField(c, "url", Server); ((RestIO)c).connectedRequestInterval = 30; }
        else if (c is HubClient) SetField(c, "signalRUrl", Server + "/signalr/hubs");
        else if (c is ConnectionManager) GooglePlayGames.LocalRealTime.Server = Server;   // its real-time rooms
    }

    static void SetField(object o, string name, object value)
    {
        // Instance fields of any visibility are tried first; when none has the name, a public
        // property of that name is set instead.
        FieldInfo f = o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (f != null) f.SetValue(o, value); else o.GetType().GetProperty(name).SetValue(o, value);   // or a property (Behaviour.enabled)
    }

    // call <Component>.<Method> [args]: what a scene-wired button does.
    public static string Call(string target, string[] args)
    {
        // The method is whatever follows the last dot: for "Image#2.SomeMethod", method is
        // SomeMethod, nth is 2 and the type name becomes Image, which selects the third active,
        // enabled Image.
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
        int nth = typeName.Contains('#') ? int.Parse(typeName.Substring(typeName.IndexOf('#') + 1)) : 0;   // Type#n: the n-th (from 0) in `show` order
        typeName = typeName.Split('#')[0];
        // A name containing '/' is a full path matched against every object, active or not, and
        // the GameObject itself becomes the target; otherwise components of active objects are
        // matched by short class name, disabled Behaviours are skipped and nth matches are passed
        // over. Either miss gives "no active".
        UnityEngine.Object component = typeName.Contains('/') ? Engine.AllObjects().FirstOrDefault(g => Path(g.transform) == typeName)   // an object's path: its GameObject (SetActive)
            : Engine.AllObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<Component>())
            .Where(c => c != null && c.GetType().Name == typeName && (!(c is Behaviour) || ((Behaviour)c).enabled)).Skip(nth).FirstOrDefault();
        if (component == null) return "no active " + typeName;
        // The first method with this name, static or instance and of any visibility, that needs no
        // more parameters than the words given and accepts at least that many; with one word, both
        // M(int) and M(int, bool = false) qualify, and whichever reflection returns first wins.
        MethodInfo m = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
        if (m == null) return "no method " + target + " taking " + args.Length + " argument(s)";
        ParameterInfo[] ps = m.GetParameters();
        object[] values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        // Static methods are invoked without an instance. A returned IEnumerator is started as a
        // coroutine on the component, so its steps run over the following frames.
        object result = m.Invoke(m.IsStatic ? null : component, values);
        if (result is System.Collections.IEnumerator routine && component is MonoBehaviour mb) mb.StartCoroutine(routine);
        // A non-null result is shown through its ToString; void methods and null results show only
        // "called".
        return "called " + target + (result != null ? " -> " + result : "");
    }

    // Objects the inspectors link, by name: the components of one object, "Type field=value" as in Scenes.
    public static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
    {
        { "FriendBox", new[] { "FriendItemList RequestButtons=Button*2 AcceptedButtons=Button+InteractableButtonManager*4 addFriend=Button+InteractableButtonManager*1 addFriend.active=false" } },
        { "Chats", new[] { "ChatManager chatPref=ChatWindow" } },
        { "ChatWindow", new[] { "Chat colorText=2 chatMessage=ChatLine" } },
        { "ChatLine", new[] { "Text", "LayoutElement" } },
        { "ArenaSpirits", new[] { "PhasePre0SpiritSelection spiritItemPrefab=PhasePre0SpiritLiteInfo+Button gridSpirit=GridSizeAdaptor*1 spiritAffinitnySprites=3 imageJinrais=Image*3 imageJinraisAffinity=Image*3" } },
        { "WorldRankPanel", new[] { "WorldRankManager playerPrefab=WorldRankItem scrollZones=LayoutElementDisplayer*3 gridSizeAdaptors=GridSizeAdaptor*3 tabButtons=Image*4" } },
        { "P4TalksPopUp", new[] { "PopUpScrollable scrollableItemPrefab=PopUpTalksItem" } },
        { "BossEventPanel", new[] { "BossEventManager playerPrefab=WorldRankItem scrollZones=LayoutElementDisplayer*2 gridSizeAdaptors=GridSizeAdaptor*2 tabButtons=Image*2" } },
        { "ArenaJinrais", new[] { "PhasePre0JinraisSelection jinraiItemPrefab=PhasePre0JinraiLiteInfo+Animator scrollZoneJinrais=GridSizeAdaptor*1 buttonsSorting=Button+Image*3 jinraiLocker=JinraiSlotLocker*3" } },
        { "SpiritItem", new[] { "SpiritSelectorItemList purchasePopUp=PopUpSpiritPurchase" } },
        { "JinraiPanel", new[] { "JinraiSelectorManager jinraiItemPrefab=JinraiSelectorJinraiListItem" } },
        { "DailyRewardPopUp", new[] { "PopUpDailyReward scrollableItemPrefab=ScrollableRewardItem", "LayoutElementDisplayer" } },
        { "TutorialForge", new[] { "TutorialForge gems=Animator*1" } },
        { "HowToPlay", new[] { "Animator", "HowToPlayMgr highlightedImageElements=Image*3 tutorialGOElements=HowToPlayTopic*3" } },
        { "HowToPlayTopic", new[] { "CanvasGroup", "Image*2" } },
        { "Designer", new[] { "DesignerTool", "ObjectToSave" } },
        { "Perchemin", new[] { "Animator runtimeAnimatorController=Perchemin", "PercheminManager rock=Symbol*1 paper=Symbol*1 scissors=Symbol*1 unknow=SpriteRenderer*1" } },
        { "Symbol", new[] { "SpriteRenderer", "SymbolAnimation" } },
        { "SymbolPanel", new[] { "SymbolPanelAnimation" } },
        { "ReactPanel", new[] { "Animator runtimeAnimatorController=ReactPanel", "ReactPanelAnimation reactTimer=ReactTimer*1 reactPanelAnimator=self" } },
        { "ReactTimer", new[] { "MultiFillingColorBar fillingCap=0.25,0.5,0.75,1" } },
        { "Projectile", new[] { "Projectile target=null" } },
        { "JinraiAnimations", new[] { "JinRaiAnimationManager globalAnim=JinraiIntro" } },
        { "JinraiIntro", new[] { "Animator runtimeAnimatorController=JinraiIntro", "JinRaiAnimation anim=self" } },
        { "HitCounter", new[] { "Animator", "HitText*1" } },
        { "DrawIntro", new[] { "Animator runtimeAnimatorController=DrawIntro updateMode=UnscaledTime", "EventSender" } },
        { "DrawTap", new[] { "DrawGameplayTapFullscreen taps=RectTransform*3" } },
        { "DrawSlice", new[] { "DrawGameplaySlice slices=RectTransform*3" } },
        { "HitText", new[] { "RectTransform*1" } },
        { "ComboText", new[] { "TextHolder*1" } },
        { "BreakText", new[] { "TextHolder*3" } },
        { "TextHolder", new[] { "Text*1" } },
        { "spirit", new[] { "Animator runtimeAnimatorController=Fighter", "Fighterz animator=self endSequence=true opponent=null", "Spine.Unity.SkeletonAnimator", "MeshRenderer", "Spine.Unity.SkeletonUtility", "FightHammerLayering", "Rigidbody" } },
        { "DesignerButton", new[] { "DesignerButton designerBoolPrefab=DesignerBool designerFloatPrefab=DesignerFloat designerIntPrefab=DesignerInt designerStringPrefab=DesignerString designerRangePrefab=DesignerRange designerEnumPrefab=DesignerEnum" } },
        { "DesignerEnum", new[] { "DesignerEnumeration designButtonPrefab=DesignerButton+Button" } },
    };

    // The animator controllers the inspectors link, by name: per state "State [default] [loop=Bool] [then=State] [Method(int)@seconds]...
    // [Behaviour field=value...]...": the bool that replays it, the state after it, its clip's events, its StateMachineBehaviours.
    public static readonly Dictionary<string, string[]> Controllers = new Dictionary<string, string[]>
    {
        { "Intro", new[] { "Start then=IntroToFight IOEventBehaviour state=Both actionName=Intro", "IntroToFight IOEventBehaviour state=Exit actionName=IntroToFight" } },
        { "JanKenPon", new[] { "Start IOEventBehaviour state=Exit actionName=JanKenPon" } },
        { "Perchemin", new[] { "Show", "Hide LaunchFighterAnimation@0.5" } },
        { "ReactPanel", new[] { "Show Displayed@0.5", "Hide Hided@0.5" } },
        { "RoundTimer", new[] { "SwitchRound DisplayNewRound@0.2 DisplayEnded@0.5" } },
        { "JinraiIntro", new[] { "Start RaiseAniamtionFinished@0.5" } },
        { "DrawIntro", new[] { "Show default Launch(1)@0.5" } },
        { "Fighter", new[] { "Idle EventBehaviour animation=Idle",
            "Atk then=AtkEnd LaunchParticule@0.2 EventBehaviour animation=Atk stateType=Start CycleBehaviour animationType=Atk", "AtkEnd EventBehaviour animation=Atk stateType=End",
            "Hurt then=HurtLoop EventBehaviour animation=Hurt stateType=Start", "HurtLoop loop=Chain then=HurtEnd", "HurtEnd EventBehaviour animation=Hurt stateType=End",
            "Def then=DefLoop EventBehaviour animation=Def stateType=Start", "DefLoop loop=Chain then=DefEnd", "DefEnd EventBehaviour animation=Def stateType=End",
            "Ko EventBehaviour animation=Ko stateType=Start",
            "JinRaiAtk then=JinRaiAtkEnd LaunchParticule@0.2 EventBehaviour animation=JinRaiAtk stateType=Start CycleBehaviour animationType=JinRaiAtk", "JinRaiAtkEnd EventBehaviour animation=JinRaiAtk stateType=End",
            "JinRaiDef then=JinRaiDefEnd EventBehaviour animation=JinRaiDef stateType=Start", "JinRaiDefEnd EventBehaviour animation=JinRaiDef stateType=End",
            "JinRaiMag then=JinRaiMagEnd EventBehaviour animation=JinRaiMag stateType=Start", "JinRaiMagEnd EventBehaviour animation=JinRaiMag stateType=End",
            "Revive then=ReviveEnd EventBehaviour animation=Revive stateType=Start", "ReviveEnd EventBehaviour animation=Revive stateType=End" } },
    };

    // The behaviour trees the bots' BehaviorTree components hold, by name: one task a line, "Type field=value...", a composite
    // "Type*N" taking the next N tasks as its children; a SharedVariable field's value names the tree's variable.
    public static readonly Dictionary<string, string[]> Trees = new Dictionary<string, string[]>
    {
        // The opponent bot, run each slot once it has the player's symbol: the symbol beating the player's pattern, else a random one.
        { "Bot", new[] { "Selector*2", "SymbolPatternReconizer symbolToPlay=BotSymbol playerSymbolList=PlayerSymbols patternMaxSize=3", "SetSharedSymbol symbol=BotSymbol randomValue=true", "SendSymbol symbol=BotSymbol jinrai=BotJinrai" } },
    };

    /// <summary>
    /// Builds the named tree's tasks in pre-order: Next takes one line, and a "Type*N" composite
    /// recursively takes the following N lines as its children. For Bot, Selector*2 takes the
    /// pattern recognizer and SetSharedSymbol, and SendSymbol, left over, becomes a second
    /// top-level task.
    /// </summary>
    static void Tree(BehaviorDesigner.Runtime.Behavior tree, string name)
    {
        var lines = new Queue<string[]>(Trees[name].Select(l => l.Split(' ')));
        BehaviorDesigner.Runtime.Tasks.Task Next()
        {
            string[] words = lines.Dequeue();
            // Task classes are looked up in the game's assembly first, then under
            // BehaviorDesigner.Runtime.Tasks.
            var task = (BehaviorDesigner.Runtime.Tasks.Task)Activator.CreateInstance(typeof(RestIO).Assembly.GetType(words[0].Split('*')[0]) ?? typeof(BehaviorDesigner.Runtime.Behavior).Assembly.GetType("BehaviorDesigner.Runtime.Tasks." + words[0].Split('*')[0]));
            // A composite's children are read before its own field words are applied.
            for (int i = 0; words[0].Contains('*') && i < int.Parse(words[0].Split('*')[1]); i++) ((BehaviorDesigner.Runtime.Tasks.ParentTask)task).Children.Add(Next());
            foreach (string[] kv in words.Skip(1).Select(w => w.Split('=')))
            {
                FieldInfo f = task.GetType().GetField(kv[0]);
                // Plain fields get a converted value. For a SharedVariable field, the word names a
                // tree variable, created with the field's type the first time any task names it;
                // later tasks receive the same instance, so BotSymbol links the recognizer, the
                // random picker and SendSymbol.
                if (!typeof(BehaviorDesigner.Runtime.SharedVariable).IsAssignableFrom(f.FieldType)) { f.SetValue(task, Convert(kv[1], f.FieldType)); continue; }
                if (tree.GetVariable(kv[1]) == null) tree.SetVariable(kv[1], (BehaviorDesigner.Runtime.SharedVariable)Activator.CreateInstance(f.FieldType));
                f.SetValue(task, tree.GetVariable(kv[1]));
            }
            return task;
        }
        while (lines.Count > 0) tree.Tasks.Add(Next());
    }

    /// <summary>
    /// One controller per name: the two Perchemin parchments of FightSystem, each built from the
    /// Perchemin prefab entry, share a single controller.
    /// </summary>
    static readonly Dictionary<string, RuntimeAnimatorController> controllers = new Dictionary<string, RuntimeAnimatorController>();

    static RuntimeAnimatorController Controller(string name)
    {
        if (controllers.TryGetValue(name, out var made)) return made;
        // The controller is cached before its states are filled in.
        var controller = controllers[name] = new RuntimeAnimatorController { name = name };
        // States are added in spec order; in each, the first word names the state and the rest are
        // read left to right.
        foreach (string[] words in Controllers[name].Select(spec => spec.Split(' ')))
        {
            var state = new RuntimeAnimatorController.State { name = words[0] };
            StateMachineBehaviour behaviour = null;
            foreach (string w in words.Skip(1))
            {
                string[] kv = w.Split('=');
                // For "Launch(1)@0.5", splitting on '@' and '(' gives the function Launch,
                // splitting on '(' and ')' gives the parameter 1, and the part after '@' gives
                // time 0.5, read with the invariant culture; a word without parentheses gets
                // parameter 0.
                if (w.Contains('@')) state.events.Add(new AnimationEvent { functionName = w.Split('@', '(')[0], intParameter = w.Contains('(') ? int.Parse(w.Split('(', ')')[1]) : 0, time = float.Parse(w.Split('@')[1], CultureInfo.InvariantCulture) });
                else if (behaviour == null && w == "default") controller.defaultState = state.name;
                else if (behaviour == null && kv[0] == "loop") state.loop = kv[1];
                else if (behaviour == null && kv[0] == "then") state.then = kv[1];
                else if (kv.Length == 1) state.behaviours.Add(behaviour = ScriptableObject.CreateInstance(typeof(RestIO).Assembly.GetType(w)) as StateMachineBehaviour);
                else SetField(behaviour, kv[0], Convert(kv[1], behaviour.GetType().GetField(kv[0]).FieldType));
            }
            controller.states.Add(state);
        }
        return controller;
    }

    // Adds to go the components a Prefabs entry (or "Type+Type") names, with their field values.
    static void Build(GameObject go, string name)
    {
        // A name without a Prefabs entry is its own spec list: "Button+InteractableButtonManager"
        // yields the specs Button and InteractableButtonManager, each a bare component.
        foreach (string spec in Prefabs.TryGetValue(name, out string[] specs) ? specs : name.Split('+'))
        {
            string[] words = spec.Split(' ');
            if (words[0].Contains('*'))   // "Name*N": N children built as Name
            {
                string[] p = words[0].Split('*');
                // Children are named Name0, Name1 and so on, parented in local space and built
                // recursively; "Image*2" in HowToPlayTopic gives Image0 and Image1, each holding
                // an Image.
                for (int i = 0; i < int.Parse(p[1]); i++) { var child = new GameObject(p[0] + i); child.transform.SetParent(go.transform, false); Build(child, p[0]); }
                continue;
            }
            // Besides the game's assembly, prefab types are looked up under UnityEngine.UI, then
            // UnityEngine, then in the Spine assembly by full name, so Text, Image and
            // LayoutElement resolve here.
            Type type = typeof(RestIO).Assembly.GetType(words[0]) ?? typeof(Button).Assembly.GetType("UnityEngine.UI." + words[0]) ?? typeof(Button).Assembly.GetType("UnityEngine." + words[0]) ?? typeof(Spine.Unity.SkeletonAnimator).Assembly.GetType(words[0]);
            if (type == null) { Console.WriteLine("[host] " + name + ": no class " + words[0] + " in the build"); continue; }
            Component c = go.AddComponent(type);
            // Unlike on scene roots, ".active" words apply at once, so the field they name must be
            // filled by an earlier word of the same spec, as addFriend= comes before
            // addFriend.active=false in FriendBox.
            foreach (string[] pair in words.Skip(1).Select(w => w.Split('=')))
                if (pair[0].EndsWith(".active")) (type.GetField(pair[0].Split('.')[0]).GetValue(c) is GameObject g ? g : ((Component)type.GetField(pair[0].Split('.')[0]).GetValue(c)).gameObject).SetActive(bool.Parse(pair[1]));
                else if (pair[0] == "tag") c.tag = pair[1];
                else SetField(c, pair[0], Convert(pair[1], type.GetField(pair[0]).FieldType, c, pair[0]));
        }
    }

    /// <summary>
    /// Turns one spec word into a value of type t; owner and field, when given, let the word create
    /// children of the owner and name them. The checks run in order, so for an enum type the word
    /// is parsed as an enum name, case-insensitively, before "null" or "self" are considered.
    /// </summary>
    static object Convert(string s, Type t, Component owner = null, string field = null)
    {
        if (t.IsEnum) return Enum.Parse(t, s, true);
        // This branch needs an owner: the declaring type and field name are recorded in
        // Engine.LeftEmpty before null is returned.
        if (s == "null") { FieldInfo f = owner.GetType().GetField(field); Engine.LeftEmpty.Add((f.DeclaringType, f.Name)); return null; }   // set by code at run time
        // For "timerAnimator=self" on RoundSetter+Animator, this is the Animator added beside
        // RoundSetter.
        if (s == "self") return t == typeof(GameObject) ? owner.gameObject : owner.GetComponent(t);   // a component of the owner's own object
        if (t == typeof(RuntimeAnimatorController)) return Controller(s);
        // Comma lists convert each element with the same owner and field:
        // "fillingCap=0.25,0.5,0.75,1" gives four floats, and each of recognizerObjects' three
        // "Name*1" items builds one child named after the field.
        if (t.IsArray && s.Contains(',')) { string[] v = s.Split(','); Array a = Array.CreateInstance(t.GetElementType(), v.Length); for (int i = 0; i < v.Length; i++) a.SetValue(Convert(v[i], t.GetElementType(), owner, field), i); return a; }
        // "Name*N": N child objects of the owner made by Build (one unless the field is an array).
        if (owner != null && s.Contains('*'))
        {
            // "audioGroups=AudioSource*4" gives element type AudioSource and four children,
            // audioGroups0 to audioGroups3, each built with an AudioSource, and the field gets all
            // four components; "chatManager=Chats*1" on a non-array field makes one child named
            // chatManager.
            string[] p = s.Split('*');
            Type e = t.IsArray ? t.GetElementType() : t;
            Array parts = Array.CreateInstance(e, int.Parse(p[1]));
            for (int i = 0; i < parts.Length; i++)
            {
                GameObject go = new GameObject(t.IsArray ? field + i : field);
                go.transform.SetParent(owner.transform, false);
                Build(go, p[0]);
                // A GameObject element takes the child itself; a component element takes that
                // child's component of the element type.
                parts.SetValue(e == typeof(GameObject) ? go : go.GetComponent(e), i);
            }
            return t.IsArray ? parts : parts.GetValue(0);
        }
        // A prefab field: a prefab asset holding that game component; an art array: that many placeholders.
        if (t == typeof(GameObject)) { GameObject prefab = Engine.CreatePrefab(s); Build(prefab, s); return prefab; }
        // A single GameObject or component field names a prefab asset that is created and filled
        // from that name; a component field receives the asset's component of the field's type, as
        // with reactPrefab=Image.
        if (typeof(Component).IsAssignableFrom(t)) { GameObject prefab = Engine.CreatePrefab(s); Build(prefab, s); return prefab.GetComponent(t); }
        // A bare number for an array field makes that many default elements, even through
        // non-public constructors; UnityEngine.Object elements are named after the field plus an
        // index, so rarityBackgrounds=5 yields rarityBackgrounds0 to rarityBackgrounds4.
        if (t.IsArray && int.TryParse(s, out int n))
        {
            Array a = Array.CreateInstance(t.GetElementType(), n);
            for (int i = 0; i < n; i++) a.SetValue(Activator.CreateInstance(t.GetElementType(), true), i);
            for (int i = 0; i < n; i++) if (a.GetValue(i) is UnityEngine.Object o) o.name = field + i;
            return a;
        }
        if (t == typeof(string)) return s;
        // Other values go through ChangeType with the invariant culture, so "0.5" in
        // barAnimationSpeed=0.5 and "15" in timeout=15 parse the same in any locale.
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    // show [Component or object name]: the active objects with the state of their UI widgets.
    public static string Show(string typeName)
    {
        var lines = new List<string>();
        foreach (GameObject g in Engine.AllObjects().Where(g => g.activeInHierarchy))
        {
            Component[] components = g.GetComponents<Component>();
            // With no filter every active object matches; otherwise an object matches by its own
            // name or by any of its components' short class names.
            bool match = typeName == null || g.name == typeName || components.Any(c => c != null && c.GetType().Name == typeName);
            bool inside = false;   // a widget inside a matching object
            // Objects that don't match themselves are kept when some ancestor matches, so
            // filtering on a panel also lists its widgets; the walk stops at the first matching
            // ancestor.
            for (Transform t = g.transform.parent; t != null && !match && !inside; t = t.parent)
                inside = t.name == typeName || t.GetComponents<Component>().Any(c => c != null && c.GetType().Name == typeName);
            if (!match && !inside) continue;
            string state = string.Join(" ", components.Select(Describe).Where(d => d != null));
            // With no filter, or when matched only through an ancestor, objects without widget
            // state are dropped unless they are roots; a directly matched object is always listed.
            if ((typeName == null || inside) && state.Length == 0 && g.transform.parent != null) continue;
            // Each line is the path, the component class names except Transform, and the widget
            // state, e.g. "FightCamera/Main Camera [Camera] ".
            lines.Add(Path(g.transform) + " [" + string.Join(",", components.Where(c => c != null && !(c is Transform)).Select(c => c.GetType().Name)) + "] " + state);
        }
        return string.Join("\n", lines);
    }

    // type <object path> <text>: what the player types into a text field (its InputField, else its Text).
    public static string TypeInto(string path, string text)
    {
        // The path must match an active object exactly; an InputField is preferred over a Text,
        // and the new text replaces the old content entirely.
        GameObject g = Engine.AllObjects().FirstOrDefault(o => o.activeInHierarchy && Path(o.transform) == path);
        if (g == null) return "no active " + path;
        if (g.GetComponent<InputField>() is InputField f) f.text = text; else g.GetComponent<Text>().text = text;
        return "typed into " + path;
    }

    /// <summary>
    /// Widget state for show: the first matching kind wins, numbers use the invariant culture, and
    /// an Image adds its sprite's name when it has one and "enabled=False" when disabled; other
    /// components give null and are left out.
    /// </summary>
    static string Describe(Component c)
    {
        if (c is Text t) return "text=\"" + t.text + "\"";
        if (c is InputField f) return "input=\"" + f.text + "\"";
        if (c is Slider s) return "value=" + s.value.ToString(CultureInfo.InvariantCulture);
        if (c is Toggle o) return "isOn=" + o.isOn;
        if (c is Button b) return "interactable=" + b.interactable;
        if (c is Image i) return "fill=" + i.fillAmount.ToString(CultureInfo.InvariantCulture) + (i.sprite != null ? " sprite=" + i.sprite.name : "") + (i.enabled ? "" : " enabled=False");
        return null;
    }

    /// <summary>
    /// Names from the root down, joined with '/', the form that Call, show and type match paths
    /// against.
    /// </summary>
    static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    // Runs frames at the pace of the clock, so the server's answers come in the game time they take.
    static void Wait(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Frame k is due at k times FrameStep seconds; frames run until the next one would pass
        // the requested time or a quit is requested.
        for (long frame = 1; !Engine.QuitRequested && frame * Engine.FrameStep <= seconds; frame++)
        {
            Engine.Frame();
            // When the frames are ahead of the wall clock, the thread sleeps the difference; when
            // behind, the next frame runs at once. With a FrameStep of 0.02, a wait of 1 runs 50
            // frames, and frame 10, finished at 150 ms, sleeps 50 ms.
            int ahead = (int)(frame * Engine.FrameStep * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
    }

    /// <summary>
    /// Each option takes the argument after it; unrecognized arguments are ignored.
    /// </summary>
    public static int Main(string[] argv)
    {
        float seconds = -1;
        for (int i = 0; i < argv.Length; i++)
        {
            switch (argv[i])
            {
                case "--server": Server = argv[++i].TrimEnd('/'); break;
                // Read with the invariant culture; the game keeps running this long after the
                // commands end, or after startup when there are none.
                case "--seconds": seconds = float.Parse(argv[++i], CultureInfo.InvariantCulture); break;
                // What a first run of the game would have stored after the player typed them in.
                case "--email": PlayerPrefs.SetString("email", argv[++i]); PlayerPrefs.Save(); break;
                case "--password": PlayerPrefs.SetString("pwd", argv[++i]); PlayerPrefs.Save(); break;
            }
        }
        // Scenes must be registered, and Configure and BuildPrefab installed, before the first
        // scene loads.
        RegisterScenes();
        Engine.LoadScene("SplashScreen");
        // Commands are read only when stdin is redirected, as with a piped script; an interactive
        // console goes straight to running frames.
        bool commands = Console.IsInputRedirected;
        string line;
        while (commands && !Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Words are split on runs of spaces; empty lines and lines starting with '#' are
            // skipped without echo, and every other line is echoed after "> " before it runs.
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    // call and type run one frame afterwards, so the game reacts before the next
                    // command is read.
                    case "call": Console.WriteLine(Call(words[1], words.Skip(2).ToArray())); Engine.Frame(); break;
                    case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    // show with no name lists every active object.
                    case "show": Console.WriteLine(Show(words.Length > 1 ? words[1] : null)); break;
                    // The text is the remaining words joined by single spaces, so runs of spaces
                    // collapse to one.
                    case "type": Console.WriteLine(TypeInto(words[1], string.Join(" ", words.Skip(2)))); Engine.Frame(); break;
                    // The key is held down for one frame and released in the next; the key name is
                    // matched case-insensitively.
                    case "key": Input.SetKey(Enum.Parse<KeyCode>(words[1], true), true); Engine.Frame(); Input.SetKey(Enum.Parse<KeyCode>(words[1], true), false); Engine.Frame(); Console.WriteLine("pressed " + words[1]); break;
                    // A quit request ends this loop and any wait that follows.
                    case "quit": Engine.QuitRequested = true; break;
                    default: Console.WriteLine("unknown command " + words[0]); break;
                }
            }
            catch (Exception e)
            {
                // Any failure in a command, such as a missing word or a bad number, prints one
                // error line and the loop goes on; reflection wraps a called method's exception,
                // so its inner message is shown when there is one.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        // After the commands, frames keep running for --seconds, or without end until quit when
        // stdin isn't redirected; a piped script without --seconds exits as soon as its input
        // ends.
        if (!commands || seconds > 0)
            Wait(seconds > 0 ? seconds : float.MaxValue);
        Application.Quit();
        return 0;
    }
}
