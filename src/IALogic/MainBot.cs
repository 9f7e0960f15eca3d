/*
 * Runs a scene bot that plays against the player with a profile id set in the editor. Awake stores
 * the static instance and the BehaviorTree, and Start hooks behaviourEnabled and starts the bot.
 * Once the behavior is enabled, symbol and react panel events feed the opponent's symbol and the
 * current slot's fight data into the base bot. In a draw fight a coroutine pushes gesture
 * completion in small steps. The static ChooseSymbol and ReactSymbol calls drive the panels for
 * the bot.
 */
using System.Collections;
using UnityEngine;

namespace IALogic
{
    /// <summary>
    /// Main/Last Bot class
    /// Match against the player for his last games
    /// </summary>
    public class MainBot : BaseBot
    {
        /// <summary>
        /// Overwritten by each Awake, so the last MainBot awakened is the one reached here.
        /// </summary>
        public static MainBot mainInstance;

        // To set from editor
        public int mainBotProfilID = 3;

        #region Begin Methods

        protected override void Awake()
        {
            // Set instance
            mainInstance = this;

            // BehaviorTree
            _behaviorTree = GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
            _started = false;
        }

        private void Start()
        {
            // Hooked before StartBot runs.
            behaviourEnabled += OnBehaviourEnabled;
            StartBot(mainBotProfilID);
        }

        #endregion

        #region Virtual Methods

        protected override void SendProfil(FighterInfo profil)
        {

        }

        protected override FighterInfo GenerateProfil(object[] parametters)
        {
            return null;
        }
        #endregion

        #region Panel states
        private void OnBehaviourEnabled()
        {
            SymbolPanelAnimation.instance.SymbolDisplayed += OnSymbolDisplayed;
            ReactPanelAnimation.instance.onPanelShow += OnReactPanelDisplayed;
        }

        private void OnSymbolDisplayed()
        {
            ReceiveSymbol(FightSystem.instance.LastChoosenSymbolP2, false);
        }

        private void OnReactPanelDisplayed()
        {
            // Invoked by method name, so renaming ReceiveReactPanelDisplayed breaks the delay
            // without a compile error.
            Invoke("ReceiveReactPanelDisplayed", 0.1f); // Tweak : Wait for gamemanager fightstats calculation
        }

        private void ReceiveReactPanelDisplayed()
        {
            SymFightStatsNetwork profil = new SymFightStatsNetwork() { symbolsFights = FightSystem.instance.ConvertForNetwork(FightSystem.instance.CurrentSlot), statMod = GameManager.instance.statsManager._modifierStats[1] };
            ReceiveSymbolFightAndStats(profil);

            if (profil.symbolsFights.fightType == SymbolFightNetwork.FightType.Draw)
                StartCoroutine(IncrementDrawGameplay());
        }

        private IEnumerator IncrementDrawGameplay()
        {
            // Spreads rnd increments over 0.95 s: with rnd 5 the wait between steps is 0.19 s, and
            // each step adds 0.3 to 1. A count of 0 or less skips the loop.
            int rnd = DrawGameplayManager.GetMainBotCompletionRange(_iaDifficulty);
            float totalTime = 0.95f;
            for(int i = 0; i < rnd; i ++)
            {
                DrawGameplayManager.IncrementCompletionGesture(Random.Range(0.3f, 1f));
                yield return new WaitForSeconds(totalTime / rnd);
            }
        }

        public static void ChooseSymbol(Symbol.SymbolType symbol, Symbol.SymbolType jinrai)
        {
            SymbolPanelAnimation.instance.LockSymbol(symbol, true);
            SymbolPanelAnimation.instance.LockJinrai(jinrai);
        }

        public static void ReactSymbol(SymbolFight.ActionType action, float time)
        {
            ReactPanelAnimation.instance.LockReact(action, time);
        }

        #endregion

    }
}
