/*
 * Easy computer opponent. It builds a random fighter around the human player's level and stats,
 * picks symbols at random, and settles each fight by rolling against success chances that rules
 * set through the base class. The constructor fixes the spirit, profile and jinrai slots before
 * GenerateProfile builds the FighterInfo from them. Each round, ChooseSymbol stores the jinrai it
 * enabled in _jinraiEnabled. ReactSymbolAndFight reads that value to attach the jinrai and may
 * block jinrais for the next two choices. RegenDokiPoints accumulates doki in _rgnDokiPoints;
 * GenerateDokiPoints adds it to the fighter's doki, and ReactSymbolAndFight resets it.
 */
using UnityEngine;
using System.Collections.Generic;

using IALogic;

namespace IALogic
{
    public class IAEasy : IABase
    {
        #region Enums

        private enum BaseProfile
        {
            Agressive = 0,
            Defensive,
            Healer
        }

        #endregion Enums

        #region Attributes

        /// <summary>
        /// Percentages set by ConclusionSetProfile; the other share is whatever remains of 100.
        /// </summary>
        private float _agressiveFillingPercent;
        private float _defensiveFillingPercent;
        private float _otherFillingPercent;

        private int _forcedSpiritId;

        /// <summary>
        /// Number of coming ChooseSymbol calls that must return no jinrai; set to 2 after a jinrai
        /// success.
        /// </summary>
        private int _jinraiBlockDuration;
        /// <summary>
        /// Jinrai symbol picked by the last ChooseSymbol, read by the next ReactSymbolAndFight.
        /// </summary>
        private Symbol.SymbolType _jinraiEnabled;
        private UserJinRai[] _jinrais;

        #endregion Attributes

        #region Constructors

        public IAEasy(GameManager gm, FighterInfo player, IAProfile[] profiles, float baseSuccess, float jRSuccess, int percheminNumber, int[] jinraiIds = null, int forcedSpiritId = -1) : 
            base(gm, player, profiles, baseSuccess, jRSuccess)
        {
            _forcedSpiritId = forcedSpiritId;

            // -1 means no spirit was requested, so a random one is drawn.
            if (_forcedSpiritId == -1)
            {
                _forcedSpiritId = _gameManager.spirits.GetRandomSpirit(null).id;
            }

            _IALevel = IADifficulty.Easy;

            // With 3 profiles, Range(0, 300) divided by 100 and floored gives 0, 1 or 2.
            _curProfileIndex = Mathf.FloorToInt(Random.Range(0, _profiles.Count * 100.0f) / 100.0f);

            _jinrais = new UserJinRai[3];
            var userJinrais = gm.JinraisCodex.GetSpiritJinRais(_forcedSpiritId);

            // Slots are filled only when ids are given and the spirit has jinrais. Otherwise all
            // three stay null and the fighter has no jinrai.
            if (jinraiIds != null && userJinrais.Count > 0)
            {
                for (int i = 0; i < jinraiIds.Length; i++)
                {
                    // A locked slot stays null even when an id was passed. An id of -1 asks for a
                    // random jinrai of the spirit; any other id must match one of the spirit's
                    // jinrais, or Find leaves the slot null.
                    if (_jinraiAvailable[i])
                    {
                        if (jinraiIds[i] == -1)
                        {
                            _jinrais[i] = userJinrais.GetRandomItem();
                        }
                        else
                        {
                            _jinrais[i] = userJinrais.Find(uj => uj.jinRaiId == jinraiIds[i]);
                        }
                    }
                    else
                    {
                        _jinrais[i] = null;
                    }
                }
            }

            // Must come after the slots are filled: costs are read from _jinrais, and
            // GenerateProfile copies _jinrais into the FighterInfo.
            InitJinRaiCosts(_jinrais);
            _jinraiBlockDuration = 0;

            GenerateProfile();
        }
        #endregion Constructors

        #region Gameplay

        protected override void GenerateFighter()
        {
            GenerateBaseFighter(_player);
        }

        /// <summary>
        /// The symbol is uniform among Rock, Paper and Scissors and does not depend on the jinrai.
        /// The jinrai is drawn from the slots IsJinraiEnabled accepts, or is None when there are
        /// none.
        /// </summary>
        protected override void ChooseSymbol(out Symbol.SymbolType symbol, out Symbol.SymbolType jinrai)
        {
            List<Symbol.SymbolType> enabledJinraiList = new List<Symbol.SymbolType>();

            for (int i = 1; i < 4; i++)
            {
                if (IsJinraiEnabled((Symbol.SymbolType)i))
                {
                    enabledJinraiList.Add((Symbol.SymbolType)i);
                }
            }

            symbol = (Symbol.SymbolType)(Random.Range((int)Symbol.SymbolType.Rock, (int)Symbol.SymbolType.Scissors + 1));

            if (enabledJinraiList.Count > 0)
            {
                _jinraiEnabled = jinrai = enabledJinraiList.GetRandomItem();
            }
            else
            {
                _jinraiEnabled = jinrai = Symbol.SymbolType.None;
            }

            // A block overrides any drawn jinrai and counts down by one per call, so after a
            // success the next two choices carry no jinrai.
            if (_jinraiBlockDuration > 0)
            {
                _jinraiEnabled = jinrai = Symbol.SymbolType.None;
                _jinraiBlockDuration--;
            }
        }

        /// <summary>
        /// Resolves the fight from this opponent's side. The incoming result is mirrored, with the
        /// fight type flipped and the two symbols swapped, then a roll decides success.
        /// </summary>
        public override SymFightStatsNetwork ReactSymbolAndFight(SymFightStatsNetwork fightList)
        {
            SymFightStatsNetwork symFightStats = new SymFightStatsNetwork();
            float dokiRange, finalSuccess;

            // Each threshold is the average of the base chance and the matching rule chance, as a
            // percentage. Base 0.6 and attack 0.8 give 70, so a roll of 0 to 99 succeeds 70 times
            // in 100. dokiRange serves Benefit and finalSuccess serves Disadvantage.
            dokiRange = (_baseSuccessChance + _atkSuccessChance) * 100.0f / 2.0f;
            finalSuccess = (_baseSuccessChance + _defSuccessChance) * 100.0f / 2.0f;
            float drawSuccess = (_baseSuccessChance + _drawSuccessChance) * 100.0f / 2.0f;

            // Accumulated regen is cleared on every fight.
            _rgnDokiPoints = 0.0f;

            symFightStats.symbolsFights = new SymbolFightNetwork();
            symFightStats.symbolsFights.fightType = GetOpponentFightType(fightList.symbolsFights.fightType);
            symFightStats.symbolsFights.firstPlayerSymbol = fightList.symbolsFights.secondPlayerSymbol;
            symFightStats.symbolsFights.secondPlayerSymbol = fightList.symbolsFights.firstPlayerSymbol;

            UserJinRai jinraiForStruct = null;

            if (_jinraiEnabled != Symbol.SymbolType.None)
            {
                // Rock takes jinrai1, Paper jinrai2 and Scissors jinrai3 from the generated
                // FighterInfo.
                switch (_jinraiEnabled)
                {
                    case Symbol.SymbolType.Rock:
                        jinraiForStruct = _fighterInfo.jinrai1;
                        break;
                    case Symbol.SymbolType.Paper:
                        jinraiForStruct = _fighterInfo.jinrai2;
                        break;
                    case Symbol.SymbolType.Scissors:
                        jinraiForStruct = _fighterInfo.jinrai3;
                        break;
                }
                symFightStats.symbolsFights.jinrai = jinraiForStruct;
            }
            else
            {
                symFightStats.symbolsFights.jinrai = null;
            }

            // True only on Benefit with a jinrai attached; the Draw branch below may set it again.
            symFightStats.symbolsFights.jinRaiSuccess = symFightStats.symbolsFights.fightType == SymbolFightNetwork.FightType.Benefit && jinraiForStruct != null;

            // The integer overload yields 0 to 99.
            float rgn = Random.Range(0, 100);

            switch (symFightStats.symbolsFights.fightType)
            {
                case SymbolFightNetwork.FightType.Benefit:
                    symFightStats.symbolsFights.fightSuccess = rgn < dokiRange;
                    break;
                case SymbolFightNetwork.FightType.Disadvantage:
                    symFightStats.symbolsFights.fightSuccess = rgn < finalSuccess;
                    break;
                case SymbolFightNetwork.FightType.Draw:
                    symFightStats.symbolsFights.fightSuccess = rgn < drawSuccess;
                    break;
            }

            if (symFightStats.symbolsFights.fightSuccess)
            {
                if (symFightStats.symbolsFights.fightType == SymbolFightNetwork.FightType.Draw)
                {
                    // A draw is settled by the drawing game: 0 when the remote score is higher,
                    // otherwise 0.5. With a jinrai attached, jinrai success is true exactly when
                    // the result is 0.
                    float success = DrawGameplayManager.GetRemoteGestureResult().score > DrawGameplayManager.GetLocalGestureResult().score ? 0.0f : 0.5f;

                    symFightStats.symbolsFights.successReact = success;

                    if (symFightStats.symbolsFights.jinrai != null)
                        symFightStats.symbolsFights.jinRaiSuccess = success == 0.0f;
                }
                else
                {
                    // With a reaction time of 0.5 and an action time of 2, successReact is 1 -
                    // 0.25 = 0.75.
                    float reactTime = Random.Range(_minReactTime, _averageReactTime);

                    symFightStats.symbolsFights.successReact = 1.0f - (reactTime / _actionTime);
                }
                // The damage factor and category are read from the UI react timer at the
                // successReact value.
                symFightStats.symbolsFights.damageFactor = FightSystemUI.instance.reactPanelAnimation.reactTimer.GetCategoryValueAt(symFightStats.symbolsFights.successReact);
                symFightStats.symbolsFights.categoryReact = FightSystemUI.instance.reactPanelAnimation.reactTimer.GetCategoryAt(symFightStats.symbolsFights.successReact);
            }
            else
            {
                // A failed roll reacts at 0 and takes the timer's damage factor for 0.
                symFightStats.symbolsFights.successReact = 0.0f;
                symFightStats.symbolsFights.damageFactor = FightSystemUI.instance.reactPanelAnimation.reactTimer.GetCategoryValueAt(0.0f);
            }

            if (symFightStats.symbolsFights.jinRaiSuccess)
            {
                _jinraiBlockDuration = 2;
            }

            return symFightStats;
        }

        /// <summary>
        /// Builds a Player2 drawing result whose completion is rounded from the difficulty's
        /// completion range and whose time is drawn from its time range.
        /// </summary>
        public override DrawGameplayManager.GestureResult SimulateDrawGame()
        {
            DrawGameplayManager.GestureResult returnResult = new DrawGameplayManager.GestureResult();
            RangeAttribute completionRange = DrawGameplayManager.GetIACompletionRange(_IALevel);
            RangeAttribute timeRange = DrawGameplayManager.GetIATimeRange(_IALevel);

            returnResult.playerID = Player.Player2;
            returnResult.completion = Mathf.RoundToInt(Random.Range(completionRange.min, completionRange.max));
            returnResult.time = Random.Range(timeRange.min, timeRange.max);

            return returnResult;
        }

        public override void RegenDokiPoints()
        {
            // Adds the Player2 doki generation scaled by a random factor from 0.00 to 0.99 (an
            // integer 0 to 99 divided by 100). Calls accumulate until the next fight resets the
            // total.
            _rgnDokiPoints += _gameManager.statsManager.GetFinalDokiGen(Player.Player2) * ((float)Random.Range(0, 100) / 100.0f);
        }

        public override int GenerateDokiPoints()
        {
            // Health rules run first on the current life percent as text, so a conclusion can
            // change state before the total is computed. The total is the fighter's doki plus
            // pending regen, rounded.
            CheckRules(_fighter.LifeFighter.CurrentPercentLifePoints.ToString(), LinguisticVariable.Health);

            return Mathf.RoundToInt(_fighter.DokiManager.DokiPoint + _rgnDokiPoints);

        }
        #endregion Gameplay

        #region Conclusions
        /// <summary>
        /// Reads the second and third fields as the aggressive and defensive percentages; the first
        /// field is not read. Values 60 and 30 leave 10 for other, while 70 and 50 would go
        /// negative and clamp to 0. Too few fields end in the catch.
        /// </summary>
        public void ConclusionSetProfile(string profile)
        {
            string[] fillings = profile.Split(',');

            try
            {
                float.TryParse(fillings[1], out _agressiveFillingPercent);
                float.TryParse(fillings[2], out _defensiveFillingPercent);

                _otherFillingPercent = 100.0f - (_agressiveFillingPercent + _defensiveFillingPercent);

                if (_otherFillingPercent < 0)
                    _otherFillingPercent = 0.0f;
            }
            catch
            {
                Debug.LogError("Fail to set profile.");
            }
        }
        #endregion Conclusions

        #region Generation

        /// <summary>
        /// Combines a user modelled on the player, its spirit, the three constructor slots and a
        /// random weapon and shield.
        /// </summary>
        protected void GenerateBaseFighter(FighterInfo player)
        {
            UserNetwork user = GenerateBaseUser(player);

            UserSpirit userSpirit = GenerateBaseUserSpirit(ref user);

            _fighterInfo = new FighterInfo(user,
                                           userSpirit,
                                           _jinrais[0],
                                           _jinrais[1],
                                           _jinrais[2],
                                           GameManager.instance.userWeapons.GetRandomEquipment(),
                                           GameManager.instance.userShields.GetRandomEquipment());
        }

        protected UserNetwork GenerateBaseUser(FighterInfo player)
        {
            UserNetwork user = new UserNetwork();

            user.userId = -1;
            user.creator = false;
            user.userName = NameGenerator.GenerateRandomMarkovPseudo();
            user.title = string.Empty;

            // Below level 50, a player at level 5 or lower gets a level from 1 to level + 4 (level
            // 3 gives 1 to 7), and levels 6 to 49 shift by -5 to +4. Level 50 and above keep the
            // player's level. Any result below 1 becomes 1.
            int genLvl = player.user.level.Level;

            if (genLvl < 50)
            {
                if (5 - genLvl >= 0)
                {
                    genLvl = Random.Range(1, player.user.level.Level + 5);
                }
                else
                {
                    genLvl += Random.Range(-5, 5);
                }
            }

            if (genLvl <= 0)
                genLvl = 1;

            user.level = new PlayerLevelMgr(genLvl);
            user.level.AddXpPercent(Random.Range(0.0f, 0.99f));

            // Stats start from a clone of the player's stats, and only the rank is changed below.
            user.stats = (StatS)player.user.stats.Clone();

            int rank = user.stats.Rank;

            // At a generated level of 10 or lower, rank is drawn from 0 to the player's rank + 9;
            // higher levels shift the player's rank by -10 to +9.
            if (10 - genLvl >= 0)
            {
                rank = Random.Range(0, user.stats.Rank + 10);
            }
            else
            {
                rank += Random.Range(-10, 10);
            }

            user.stats.Rank = rank;

            user.passiveId = _gameManager.passiveBonuses.GetRandomPassive().id;

            // -1 marks ids and currencies that a generated user does not have.
            user.spiritId = -1;
            user.playerState = PlayerState.Offline;
            user.energy = -1;
            user.gems = -1;
            user.battlePoint = -1;
            // The integer range gives 1 to the avatar count minus 1.
            user.avatarId = Random.Range(1, GameManager.instance.avatars.list.Count);

            return user;
        }

        /// <summary>
        /// Builds the spirit from _forcedSpiritId with a random jinrai affinity and a random weapon
        /// and shield, each -1 when none is returned. user.spiritId receives the user spirit's id,
        /// which is -1.
        /// </summary>
        protected UserSpirit GenerateBaseUserSpirit(ref UserNetwork user)
        {
            Spirit spirit = _gameManager.spirits.GetFromId(_forcedSpiritId);
            UserSpirit userSpirit = new UserSpirit();
            userSpirit.jinRaiAffinity = _gameManager.JinraiTypes.GetRandomType().id;
            userSpirit.spiritId = spirit.id;
            userSpirit.id = -1;
            userSpirit.name = spirit.name;
            user.spiritId = userSpirit.id;

            Equipment weapon = _gameManager.weapons.GetRandomWeapon();

            userSpirit.SetWeaponId((weapon != null ? weapon.id : -1));

            weapon = _gameManager.shields.GetRandomWeapon();

            userSpirit.SetShieldId((weapon != null ? weapon.id : -1));

            return userSpirit;
        }

        /// <summary>
        /// One entry per jinrai item. The level is drawn from 0 to max - 1, because the int Range
        /// excludes its max, and a 0 is raised to 1.
        /// </summary>
        protected UserJinRai[] GenerateBaseUserJinrais(UserNetwork user)
        {
            List<UserJinRai> userJinrais = new List<UserJinRai>();

            foreach(JinRai jinrai in _gameManager.JinraisItems.list)
            {
                UserJinRai userJinrai = new UserJinRai();
                userJinrai.jinRaiId = jinrai.id;
                userJinrai.userId = user.userId;
                userJinrai.level = Mathf.CeilToInt((float) Random.Range(0,jinrai.maxJinRaiLevel));
                if (userJinrai.level == 0)
                    userJinrai.level = 1;
                userJinrai.favorite = false;

                userJinrais.Add(userJinrai);
            }

            return userJinrais.ToArray();
        }

        /// <summary>
        /// Picks the symbol the player's spirit resists least, settling a two-way tie with a coin
        /// flip. For example, paper 10, rock 20 and scissors 10 give Paper or Scissors. A three-way
        /// tie takes the first branch and flips between Rock and Paper.
        /// </summary>
        protected Symbol.SymbolType GetRandomWeakness(Spirit playerSpirit)
        {
            Symbol.SymbolType symbol = Symbol.SymbolType.None;

            if (playerSpirit.paperRes <= playerSpirit.rockRes &&
                playerSpirit.paperRes <= playerSpirit.scissorsRes)
            {
                if (playerSpirit.paperRes == playerSpirit.rockRes)
                    symbol = GetRandomSymbol(Symbol.SymbolType.Rock, Symbol.SymbolType.Paper);
                else if (playerSpirit.paperRes == playerSpirit.scissorsRes)
                    symbol = GetRandomSymbol(Symbol.SymbolType.Scissors, Symbol.SymbolType.Paper);
                else
                    symbol = Symbol.SymbolType.Paper;
            }
            else if (playerSpirit.rockRes <= playerSpirit.paperRes &&
                    playerSpirit.rockRes <= playerSpirit.scissorsRes)
            {
                if (playerSpirit.rockRes == playerSpirit.paperRes)
                    symbol = GetRandomSymbol(Symbol.SymbolType.Paper, Symbol.SymbolType.Rock);
                else if (playerSpirit.rockRes == playerSpirit.scissorsRes)
                    symbol = GetRandomSymbol(Symbol.SymbolType.Scissors, Symbol.SymbolType.Rock);
                else
                    symbol = Symbol.SymbolType.Rock;
            }
            else if (playerSpirit.scissorsRes <= playerSpirit.paperRes &&
                     playerSpirit.scissorsRes <= playerSpirit.rockRes)
            {
                if (playerSpirit.scissorsRes == playerSpirit.paperRes)
                    symbol = GetRandomSymbol(Symbol.SymbolType.Paper, Symbol.SymbolType.Scissors);
                else if (playerSpirit.scissorsRes == playerSpirit.rockRes)
                    symbol = GetRandomSymbol(Symbol.SymbolType.Rock, Symbol.SymbolType.Scissors);
                else
                    symbol = Symbol.SymbolType.Scissors;
            }

            return symbol;
        }

        protected Symbol.SymbolType GetRandomSymbol(Symbol.SymbolType firstSymbol, Symbol.SymbolType secondSymbol)
        {
            // The integer Range(0, 2) yields 0 or 1, an even split.
            return Random.Range(0, 2) == 0 ? firstSymbol : secondSymbol;
        }

        #endregion Generation
    }
}
