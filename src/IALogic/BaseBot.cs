// Missing game type, written from its callers: the bot that plays a fight in place of a network opponent
// (BaseBot.baseInstance, Player2): while it is Started, PhotonGameNetwork hands it what would go to the opponent
// and it answers through the same Send* calls with IA = true. MainBot, the bot playing for the local player,
// derives from it and gets its choices through its own panels (MainBot.ChooseSymbol / ReactSymbol).
// Its play: its behaviour tree's symbol (the BehaviorTree on its object, run each slot), else the symbol that beats the
// one the learnt sequences of its opponent (GameManager.fightSymbolSequences) predict, else a random one; sometimes an affordable jinrai; a reaction whose success and speed follow its difficulty.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IALogic
{
    public class BaseBot : MonoBehaviour
    {
        /// <summary>
        /// Set by the latest Awake. OnDestroy clears it only if it still points at the object being
        /// destroyed.
        /// </summary>
        public static BaseBot baseInstance;

        public BTProfils profils;

        // Per IABase.IADifficulty (Easy, Normal, Hard, Expert): chance to react right, and the range of the
        // reaction bar's filling (1 = at once) when it does.
        public float[] successChances = { 0.5f, 0.65f, 0.8f, 0.9f };
        /// <summary>
        /// These arrays and successChances are indexed by (int)_iaDifficulty, so each needs one
        /// entry per difficulty. For example, Normal fills between 0.2 and 0.7.
        /// </summary>
        public float[] minReactFills = { 0.05f, 0.2f, 0.4f, 0.6f };
        public float[] maxReactFills = { 0.5f, 0.7f, 0.85f, 1f };
        public float jinraiChance = 0.5f;
        // Longest sequence of the opponent's symbols learnt and looked up.
        public int sequenceMaxLength = 3;

        public event Action behaviourEnabled;

        protected BehaviorDesigner.Runtime.BehaviorTree _behaviorTree;
        protected bool _started;
        protected IABase.IADifficulty _iaDifficulty = IABase.IADifficulty.Easy;

        private IADisplayRule _rule;
        private UserJinRai _lastJinrai;
        private readonly List<Symbol.SymbolType> _opponentSymbols = new List<Symbol.SymbolType>();

        public bool Started { get { return _started; } }
        public IADisplayRule Rule { get { return _rule; } }

        protected virtual void Awake()
        {
            // DontDestroyOnLoad keeps this object across scene loads, so the reference stays
            // valid.
            baseInstance = this;
            DontDestroyOnLoad(gameObject);
            _behaviorTree = GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
            _started = false;
        }

        /// Takes the bot profile (BTProfil id) and, for an opponent bot, sends its fighter profile and its readiness.
        public void StartBot(int profilId, IADisplayRule rule = null)
        {
            _rule = rule;
            // With no profils, or an unknown id, the difficulty keeps its previous value (Easy the
            // first time).
            BTProfil profil = profils != null ? profils.GetFromId(profilId) : null;
            if (profil != null)
                _iaDifficulty = profil.iaDifficulty;
            _started = true;
            // Only the history of this fight is cleared. The learnt sequences in GameManager carry
            // over from fight to fight.
            _opponentSymbols.Clear();

            // When no profile can be made, nothing is sent, but the bot still counts as Started.
            FighterInfo info = GenerateProfil(profil != null ? profil.GetProfil() : null);
            if (info != null)
                SendProfil(info);
        }

        protected virtual FighterInfo GenerateProfil(object[] parametters)
        {
            if (parametters == null)
            {
                Debug.LogError("BaseBot::GenerateProfil : no bot profile.");
                return null;
            }
            return IABaseProfil.GenerateBaseProfil(PhotonGameNetwork.instance.FighterInfo, parametters);
        }

        protected virtual void SendProfil(FighterInfo profil)
        {
            PhotonGameNetwork.instance.SendProfil(profil, true);
            PhotonGameNetwork.instance.SendReadyChanged(true, true);
        }

        /// The fight begins.
        public void StartBehaviour()
        {
            if (behaviourEnabled != null)
                behaviourEnabled();
        }

        bool IsMainBot { get { return MainBot.mainInstance == this; } }

        Player BotPlayer { get { return IsMainBot ? Player.Player1 : Player.Player2; } }

        bool HasTree { get { return _behaviorTree != null && _behaviorTree.Tasks.Count > 0; } }

        /// The opponent has played his symbol: the bot plays its own (a bot with a tree runs it: it picks and sends the symbol).
        public void ReceiveSymbol(Symbol.SymbolType opponentSymbol, bool opponentJinrai)
        {
            // An opponent bot with a tree learns the symbol and hands its jinrai to the tree. The
            // tree then chooses and sends the symbol itself.
            if (HasTree && !IsMainBot)
            {
                LearnOpponentSymbol(opponentSymbol);
                _behaviorTree.SetVariableValue("BotJinrai", new IASymbol(ChooseJinrai()));
                _behaviorTree.EnableBehavior();
                return;
            }
            // Prediction runs before the received symbol is learnt, so the choice never depends on
            // what the opponent just played.
            Symbol.SymbolType predicted = PredictOpponentSymbol();
            Symbol.SymbolType symbol = predicted != Symbol.SymbolType.None ? predicted.GetBenefit()
                : (Symbol.SymbolType)UnityEngine.Random.Range((int)Symbol.SymbolType.Rock, (int)Symbol.SymbolType.Scissors + 1);
            LearnOpponentSymbol(opponentSymbol);
            Symbol.SymbolType jinrai = ChooseJinrai();

            if (IsMainBot)
                MainBot.ChooseSymbol(symbol, jinrai);
            else
                PhotonGameNetwork.instance.SendSymbol(symbol, jinrai, true);
        }

        Symbol.SymbolType PredictOpponentSymbol()
        {
            FightSymbolSequences sequences = GameManager.instance.fightSymbolSequences;
            // Tries the longest recent run first, then shorter ones. With history R,P,S,R and a
            // maximum of 3, it looks up P,S,R, then S,R, then R.
            for (int length = Mathf.Min(sequenceMaxLength, _opponentSymbols.Count); sequences != null && length > 0; length--)
            {
                Symbol.SymbolType next = sequences.NextPredictedSymbol(_opponentSymbols.GetRange(_opponentSymbols.Count - length, length).ToArray());
                if (next != Symbol.SymbolType.None)
                    return next;
            }
            return Symbol.SymbolType.None;
        }

        // Counts the sequences (up to sequenceMaxLength symbols) that the new symbol ends.
        void LearnOpponentSymbol(Symbol.SymbolType symbol)
        {
            // None is neither counted nor added to the history.
            if (symbol == Symbol.SymbolType.None)
                return;
            FightSymbolSequences sequences = GameManager.instance.fightSymbolSequences;
            // Records the new symbol after each recent run. With history R,P and a new S, it adds
            // P→S and R,P→S, then appends S.
            for (int length = 1; sequences != null && length <= sequenceMaxLength && length <= _opponentSymbols.Count; length++)
                sequences.AddSequence(_opponentSymbols.GetRange(_opponentSymbols.Count - length, length).ToArray(), symbol);
            _opponentSymbols.Add(symbol);
        }

        // Sometimes one of the jinrais (slots Rock, Paper, Scissors) the bot has the doki for.
        Symbol.SymbolType ChooseJinrai()
        {
            // Cleared first, so a slot with no jinrai sends none.
            _lastJinrai = null;
            FighterInfo info = IsMainBot ? PhotonGameNetwork.instance.FighterInfo : PhotonGameNetwork.instance.OpponentFighterInfo;
            // With jinraiChance 0.5, half the calls pick no jinrai at all.
            if (info == null || FighterManager.instance == null || UnityEngine.Random.value >= jinraiChance)
                return Symbol.SymbolType.None;

            int doki = FighterManager.instance.Fighters[(int)BotPlayer].DokiManager.DokiPoint;
            UserJinRai[] slots = { info.jinrai1, info.jinrai2, info.jinrai3 };
            List<int> affordable = new List<int>();
            for (int i = 0; i < slots.Length; i++)
            {
                JinRai jinrai = slots[i] != null ? GameManager.instance.JinraisItems.GetFromId(slots[i].jinRaiId) : null;
                // The cost is scaled by the fighter's modifier. A cost of 40 with a multiplier of
                // 1.25 needs 50 doki.
                if (jinrai != null && doki >= jinrai.dokiCost * GameManager.instance.statsManager.GetModifiedDokiCost(BotPlayer, jinrai.typeId))
                    affordable.Add(i);
            }
            if (affordable.Count == 0)
                return Symbol.SymbolType.None;

            int slot = affordable[UnityEngine.Random.Range(0, affordable.Count)];
            // Kept so the fight sent for this slot carries the chosen jinrai.
            _lastJinrai = slots[slot];
            // Slot index 0..2 becomes symbol value 1..3.
            return (Symbol.SymbolType)(slot + 1);
        }

        float ReactFill()
        {
            int level = (int)_iaDifficulty;
            return UnityEngine.Random.Range(minReactFills[level], maxReactFills[level]);
        }

        bool ReactsRight()
        {
            return UnityEngine.Random.value < successChances[(int)_iaDifficulty];
        }

        /// The opponent's fight of the slot (with his stats): the bot reacts and sends its own fight.
        public void ReceiveSymbolFightAndStats(SymFightStatsNetwork opponentFight)
        {
            SymbolFightNetwork theirs = opponentFight.symbolsFights;

            if (IsMainBot)
            {
                // The local player's own fight: the draw is played by MainBot's gesture, the rest on the react panel.
                if (theirs.fightType == SymbolFightNetwork.FightType.Draw)
                    return;
                // The wrong choice is always the opposite of the right one, so the outcome comes
                // from ReactsRight alone.
                SymbolFight.ActionType right = theirs.fightType == SymbolFightNetwork.FightType.Benefit ? SymbolFight.ActionType.Attack : SymbolFight.ActionType.Defend;
                SymbolFight.ActionType wrong = right == SymbolFight.ActionType.Attack ? SymbolFight.ActionType.Defend : SymbolFight.ActionType.Attack;
                MainBot.ReactSymbol(ReactsRight() ? right : wrong, ReactFill());
                return;
            }

            if (HasTree)
            {
                // The tree sees the player's symbols up to the last slot.
                SharedIASymbolList played = (SharedIASymbolList)_behaviorTree.GetVariable("PlayerSymbols");
                if (played.Value == null)
                    played.Value = new IASymbolList();
                played.Value.symbolList.Add(theirs.firstPlayerSymbol);
            }

            SymbolFightNetwork mine = new SymbolFightNetwork();
            mine.fightIndex = theirs.fightIndex;
            // The bot sees the fight from its own side: the fight type is mirrored and the two
            // symbols are swapped.
            mine.fightType = theirs.fightType == SymbolFightNetwork.FightType.Benefit ? SymbolFightNetwork.FightType.Disadvantage
                : theirs.fightType == SymbolFightNetwork.FightType.Disadvantage ? SymbolFightNetwork.FightType.Benefit : SymbolFightNetwork.FightType.Draw;
            mine.firstPlayerSymbol = theirs.secondPlayerSymbol;
            mine.secondPlayerSymbol = theirs.firstPlayerSymbol;
            mine.jinrai = _lastJinrai;
            // Cleared so the jinrai goes out with one fight only.
            _lastJinrai = null;

            if (mine.fightType == SymbolFightNetwork.FightType.Draw)
            {
                // The drawing game's winner locks Inaction with an empty bar, the loser Attack at half.
                DrawGameplayManager.GestureResult local = DrawGameplayManager.GetLocalGestureResult();
                DrawGameplayManager.GestureResult remote = DrawGameplayManager.GetRemoteGestureResult();
                // The bot wins only when both results exist and its score is strictly higher. A
                // tie counts as a loss.
                mine.fightSuccess = local != null && remote != null && remote.score > local.score;
                mine.reactType = mine.fightSuccess ? SymbolFightNetwork.ActionType.Inaction : SymbolFightNetwork.ActionType.Attack;
                mine.successReact = mine.fightSuccess ? 0f : 0.5f;
            }
            else
            {
                mine.fightSuccess = ReactsRight();
                // A failed reaction is Inaction with an empty bar.
                mine.reactType = !mine.fightSuccess ? SymbolFightNetwork.ActionType.Inaction
                    : mine.fightType == SymbolFightNetwork.FightType.Benefit ? SymbolFightNetwork.ActionType.Attack : SymbolFightNetwork.ActionType.Defend;
                mine.successReact = mine.fightSuccess ? ReactFill() : 0f;
            }

            MultiFillingColorBar bar = FightSystemUI.instance.reactPanelAnimation.reactTimer;
            mine.categoryReact = bar.GetCategoryAt(mine.successReact);
            // A failed reaction takes the reactNokFactor setting in place of the bar's category
            // value.
            mine.damageFactor = mine.fightSuccess ? bar.GetCategoryValueAt(mine.successReact)
                : (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.reactNokFactor.ToString());
            // The jinrai counts only on a Benefit or on a won draw.
            mine.jinRaiSuccess = mine.jinrai != null
                && (mine.fightType == SymbolFightNetwork.FightType.Benefit || (mine.fightType == SymbolFightNetwork.FightType.Draw && mine.fightSuccess));

            PhotonGameNetwork.instance.SendSymbolFightAndStats(new SymFightStatsNetwork
            {
                symbolsFights = mine,
                statMod = GameManager.instance.statsManager._modifierStats[(int)Player.Player2]
            }, true);
        }

        /// The local player has drawn his gesture: the bot draws its own.
        public void ReceiveDrawGameplayGesture()
        {
            RangeAttribute completion = DrawGameplayManager.GetIACompletionRange(_iaDifficulty);
            RangeAttribute time = DrawGameplayManager.GetIATimeRange(_iaDifficulty);
            DrawGameplayManager.GestureResult result = new DrawGameplayManager.GestureResult();
            result.playerID = Player.Player2;
            // Completion is rounded to a whole number, while time stays fractional.
            result.completion = Mathf.RoundToInt(UnityEngine.Random.Range(completion.min, completion.max));
            result.time = UnityEngine.Random.Range(time.min, time.max);
            PhotonGameNetwork.instance.SendDrawGameplayGesture(result, true);
        }

        protected virtual void OnDestroy()
        {
            if (baseInstance == this)
                baseInstance = null;
        }
    }
}
