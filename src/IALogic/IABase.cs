/*
 * Core of the computer opponent. It holds the rule profiles, success chances, reaction times and
 * jinrai slot data that a subclass uses to pick symbols and resolve fights. Rules from the current
 * profile are matched against string values. When a rule fires, its conclusion name is looked up
 * by reflection and called with the rule's attribute string, which is how the Conclusion methods
 * here and in subclasses get to change this state. A subclass constructor fills its jinrai slots,
 * calls InitJinRaiCosts, then calls GenerateProfile, which builds the fighter and fires the
 * premise-less rules once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace IALogic
{
    public abstract class IABase
    {
        #region Enums

        public enum IADifficulty
        {
            Easy = 0,
            Normal,
            Hard,
            Expert
        }

        #endregion Enums

        #region Attributes

        protected GameManager _gameManager;

        protected FighterInfo _player;

        protected Fighter _playerFighter;

        protected Fighter _fighter;

        protected FighterInfo _fighterInfo;

        protected PercheminUserSkin[] _percheminsSkin;

        protected IADifficulty _IALevel;

        protected List<IAProfile> _profiles;

        protected float _launchJRDokiCap;

        protected float _baseSuccessChance;
        protected float _atkSuccessChance;
        protected float _defSuccessChance;
        protected float _drawSuccessChance;
        protected float _jinraiSuccessChance;

        protected float _averageReactTime;
        protected float _minReactTime;
        protected float _maxReactTime;

        protected int _curProfileIndex;

        protected Queue<JinRai> _jinraiRequests;

        protected float _rgnDokiPoints;              //Doki points placeholder for the next update.

        protected float _actionTime;                 //Value got from game setting.

        /// <summary>
        /// One flag, cost and jinrai per slot. Slot i is reached through a symbol whose int value
        /// is i + 1; see IsJinraiEnabled.
        /// </summary>
        protected bool[] _jinraiAvailable;
        protected float[] _dokiCosts;
        protected JinRai[] _choosenJinrais;

        #endregion Attributes

        #region Properties

        public FighterInfo FighterInfo { get { return _fighterInfo; } }

        /// <summary>
        /// Lazy: while no fighter is assigned, it takes entry 1 of FighterManager's list and caches
        /// it.
        /// </summary>
        public Fighter Fighter
        {
            get
            {
                if (_fighter == null)
                    _fighter = FighterManager.instance.Fighters[1];

                return _fighter;
            }
        }

        #endregion Properties

        public IABase(GameManager gm, FighterInfo player, IAProfile[] profiles, float baseSuccess, float jRSuccess) : base()
        {
            _gameManager = gm;
            _player = player;
            _profiles = new List<IAProfile>();
            _profiles.AddRange(profiles);
            _curProfileIndex = 0;
            _jinraiRequests = new Queue<JinRai>();

            _baseSuccessChance = baseSuccess;
            _jinraiSuccessChance = jRSuccess;

            // Action time from the fight settings, later used as the divisor when turning a
            // reaction time into a reaction score.
            _actionTime = (float) _gameManager.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.actionTime.ToString());

            int playerLevel = _gameManager.playerProfil.user.level.Level;
            // Slots unlock with the human player's level: slot 0 always, slot 1 from level 15,
            // slot 2 from level 30, so a level-20 player gives {true, true, false}.
            _jinraiAvailable = new bool[] { playerLevel >= 0, playerLevel >= 15, playerLevel >= 30 };
        }

        virtual protected void GenerateProfile()
        {
            GenerateFighter();
            CheckStartRules();
        }

        abstract protected void GenerateFighter();

        abstract protected void ChooseSymbol(out Symbol.SymbolType symbol, out Symbol.SymbolType jinrai);

        /// <summary>
        /// Fires every rule of the current profile that has no premises. CheckRules never picks
        /// such rules, because it only selects rules with a premise on the given variable.
        /// </summary>
        private void CheckStartRules()
        {
            foreach(IARule startRule in _profiles[_curProfileIndex].rules)
            {
                if (startRule.Premises.Count == 0)
                {
                    LaunchRule(startRule);
                }
            }
        }

        /// <summary>
        /// Selects the current profile's rules with at least one premise on ruleType, then launches
        /// each one whose every premise accepts valueString. All premises of a selected rule are
        /// tested against that same string, and several rules can fire in one call, in list order.
        /// </summary>
        public void CheckRules(string valueString, LinguisticVariable ruleType)
        {
            IARule[] rules = _profiles[_curProfileIndex].
                             rules.
                             FindAll(r => r.Premises.Exists(p => p.linguisticVariable == ruleType)).
                             ToArray();

            foreach(IARule r in rules)
            {
                bool equal = true;

                for (int i = 0; i < r.Premises.Count; i++)
                {
                    if (!r.Premises[i].Check(valueString))
                       equal = false;
                }

                if (equal)
                    LaunchRule(r);
            }
        }

        /// <summary>
        /// The conclusion string names an instance method, public or not, on the runtime type; it
        /// receives ConclusionAttributes as its only argument. An unknown name, or any exception
        /// raised inside the called method, ends in the catch and is only logged.
        /// </summary>
        protected void LaunchRule(IARule rule)
        {
            try
            {
                var method = this.GetType().GetMethod(rule.Conclusion, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                method.Invoke(this, new object[] { rule.ConclusionAttributes });
            }
            catch
            {
                Debug.LogError("Rule conclusion not found : " + rule.Conclusion);
            }
        }

        public void ChooseSymbol(ref Fighter fighter, ref Fighter player, out Symbol.SymbolType symbol, out Symbol.SymbolType jinrai)
        {
            ChooseSymbol(out symbol, out jinrai);
        }

        /// <summary>
        /// Reads three entries. A null or empty slot leaves its jinrai null and its cost 0, and
        /// IsJinraiEnabled then rejects that slot through its null check.
        /// </summary>
        protected void InitJinRaiCosts(UserJinRai[] userJinRais)
        {
            _dokiCosts = new float[3];
            _choosenJinrais = new JinRai[3]; 

            for (int i = 0; i < 3; i++)
            {
                if (userJinRais[i] != null && !userJinRais[i].IsEmpty())
                {
                    JinRai jr = _gameManager.JinraisItems.GetFromId(userJinRais[i].jinRaiId);
                    _choosenJinrais[i] = jr;
                    _dokiCosts[i] = jr.dokiCost;
                }
            }
        }

        protected bool IsJinraiEnabled(Symbol.SymbolType symbol)
        {
            // A slot is usable only if it is unlocked and filled, and the fighter's doki covers
            // the base cost times the Player2 modifier for the jinrai's type; for example, a cost
            // of 40 with modifier 1.5 needs at least 60 doki.
            return _jinraiAvailable[((int)symbol) - 1] && _choosenJinrais[((int)symbol) - 1] != null && Fighter.DokiManager.DokiPoint >= _dokiCosts[((int)symbol) - 1] * _gameManager.statsManager.GetModifiedDokiCost(Player.Player2, _choosenJinrais[(int)symbol - 1].typeId);
        }

        abstract public SymFightStatsNetwork ReactSymbolAndFight(SymFightStatsNetwork fightList);

        abstract public DrawGameplayManager.GestureResult SimulateDrawGame();

        abstract public void RegenDokiPoints();

        abstract public int GenerateDokiPoints();

        /// <summary>
        /// Turns a fight type seen from one side into the other side's view; anything other than
        /// Benefit or Disadvantage becomes Draw.
        /// </summary>
        protected SymbolFightNetwork.FightType GetOpponentFightType(SymbolFightNetwork.FightType fightType)
        {
            SymbolFightNetwork.FightType ennemiType;

            if (fightType == SymbolFightNetwork.FightType.Benefit)
                ennemiType = SymbolFightNetwork.FightType.Disadvantage;
            else if (fightType == SymbolFightNetwork.FightType.Disadvantage)
                ennemiType = SymbolFightNetwork.FightType.Benefit;
            else
                ennemiType = SymbolFightNetwork.FightType.Draw;

            return ennemiType;
        }

        #region Conclusions
        
        public void ConclusionSetReactTime(string value)
        {
            // Expects "average,min", so "1.2,0.4" sets average 1.2 and min 0.4. An unparsable part
            // leaves 0, and a string without a comma throws when the second part is read.
            string[] reactTime = value.Split(',');

            float.TryParse(reactTime[0], out _averageReactTime);
            float.TryParse(reactTime[1], out _minReactTime);
        }

        public void ConclusionSetDokiCap(string value)
        {
            float dokiCap;
            if (float.TryParse(value, out dokiCap))
            {
                _launchJRDokiCap = dokiCap;
            }
            else
            {
                Debug.LogError("Doki cap value failed parse.");
            }
        }

        public void ConclusionSetSuccessChance(string successChance)
        {
            // Expects three comma-separated values in attack, defence, draw order; an unparsable
            // value becomes 0.
            string[] successChances = successChance.Split(',');

            float.TryParse(successChances[0], out _atkSuccessChance);
            float.TryParse(successChances[1], out _defSuccessChance);
            float.TryParse(successChances[2], out _drawSuccessChance);
        }

        protected void ConclusionSetJinRaiRequest(string jinraiId)
        {
            try
            {
                JinRai jr;

                // A leading "T" means any jinrai of that type: "T2" draws a random jinrai whose
                // typeId is 2. Otherwise the text is a jinrai id.
                if (jinraiId.StartsWith("T"))
                {
                    jinraiId = jinraiId.Remove(0, 1);

                    JinRai[] jinraiOfType = _gameManager.JinraisItems.list.FindAll(jinrai => jinrai.typeId == int.Parse(jinraiId)).ToArray();
                    // With 4 candidates, Range(0, 400) divided by 100 and floored gives an index
                    // from 0 to 3.
                    jr = jinraiOfType[Mathf.FloorToInt(Random.Range(0, jinraiOfType.Length * 100.0f) / 100.0f)];
                }
                else
                {
                    jr = _gameManager.JinraisItems.GetFromId(int.Parse(jinraiId));
                }

                // Only the queue head is compared, so a jinrai already first in line is skipped,
                // but it can still be queued behind other requests.
                if (_jinraiRequests.Count == 0 || _jinraiRequests.Count > 0 && _jinraiRequests.Peek() != jr)
                {
                    _jinraiRequests.Enqueue(jr);
                }
            }
            catch
            {
                Debug.LogError("Fail to enqueue asked JinRai.");
            }
        }

        #endregion Conclusions
    }
}
