	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	#pragma warning disable 612, 618
	
	/// <summary>
	/// Add Buttons actions to each scene and script
	/// </summary>
	public class FightOptions : MonoBehaviour, IGoogleEvent
	{
		public static FightOptions instance;

		PopUpInfo popup;

		public Image backgroundImg;

		public Image victoryP1Image;
		public Image victoryP2Image;

		public Sprite victorySprite;
		public Sprite victoryBackgroundSprite;
		
		public Sprite defeatSprite;
		public Sprite defeatBackgroundSprite;

		public Button dojoButton;
		public Button revengeButton;
		public Button addFriend;
		public Button homeButton;

		private int _rankP1Diff;
		private int _rankP2Diff;

		private bool _revenge = false;
		private bool _alreadyLaunch;
		public Image spiritImage;
		public RewardAnimator rewardsAnimator;
		public Phase4Bonus bonusManager;

		public PlayerInfo player1Infos;
		public PlayerInfo player2Infos;

		/// <summary>
		/// Return the Rank Difference for Player 1
		/// </summary>
		/// <value>The rank p1 diff.</value>
		public int RankP1Diff
		{
			get { return _rankP1Diff; }
		}

		/// <summary>
		/// Return the Rank Difference for Player 2
		/// </summary>
		/// <value>The rank p2 diff.</value>
		public int RankP2Diff
		{
			get { return _rankP2Diff; }
		}

		private void Awake()
		{
			instance = this;
			popup = null;
            _revenge = false;
        }

		private void Start()
		{
            if (GameManager.instance == null)
            {
                Debug.LogError("FightOption::Start : GameManager is null");
                return;
            }

            TutorialManager.TutorialNextStep("OnP4Start");

            if (EnergyMgr.instance == null || (EnergyMgr.instance != null && EnergyMgr.instance.Empty))
            {
                DisableRevenge();
            }

            if(IALogic.BaseBot.baseInstance != null && IALogic.BaseBot.baseInstance.Started)
            {
                addFriend.interactable = false;
                Destroy(IALogic.BaseBot.baseInstance.gameObject);
                GameManager.instance.fightSymbolSequences.Save(false,(OnFightSymbolSequenceSaved));
            }

            UserNetwork user = Player2Mgr.instance.player2.user;
            if(user == null)
            {
                Debug.LogError("FightOption::Start : Player2Mgr.instance.player2.user is null");
                return;
            }
            if (GameManager.instance.friends.GetFromId(user.userId) != null)
            {
                addFriend.interactable = false;
            }

            if (TutorialManager.TutorialQuestion("HideArena"))
            {
                dojoButton.interactable = false;
            }

            //Adversary previous rank
            StatS adversaryStats = user.stats;
            int previousAdversaryRank = adversaryStats.Rank;

            if (FighterManager.instance == null && PhotonGameNetwork.instance == null)
            {
                Debug.LogError("FightOption::Start : FighterManager.instance or PhotonGameNetwork.instance is null");
                return;
            }

            UserNetwork currentPlayer = PhotonGameNetwork.instance.playerProfil.user;
            if (currentPlayer == null)
            {
                Debug.LogError("FightOption::Start : PhotonGameNetwork.instance.playerProfil.user is null");
                return;
            }
            //We deal with the player's status update
            StatS playerStats = currentPlayer.stats;
            playerStats.Rank = playerStats.Rank + FighterManager.instance.LossedRank;
            int previousPlayerRank = playerStats.Rank;


            Debug.Log("Player 1 : " + (FighterManager.instance.IsP1Winner ? "Win" : "Loose") + ", Player 2 : " + (FighterManager.instance.IsP2Winner ? "Win" : "Loose"));
            if (FighterManager.instance.IsP1Winner && FighterManager.instance.IsP2Winner)
            {
                if(!ConnectionManager.instance.FriendDuel)
                {
                    playerStats.Rank += Mathf.RoundToInt((currentPlayer.RankCalculator(adversaryStats.Rank, true) / 2f));
                    adversaryStats.Rank += Mathf.RoundToInt((user.RankCalculator(playerStats.Rank, true) / 2f));
                }

                backgroundImg.sprite = victoryBackgroundSprite;

                victoryP1Image.sprite = victorySprite;
                victoryP2Image.sprite = victorySprite;
            }
            else if (FighterManager.instance.IsP1Winner)
            {
                playerStats.Victory++;
                if (!ConnectionManager.instance.FriendDuel)
                {
                    playerStats.Rank += currentPlayer.RankCalculator(adversaryStats.Rank, true);
                    adversaryStats.Rank -= user.RankCalculator(playerStats.Rank, true);
                }

                backgroundImg.sprite = victoryBackgroundSprite;

                victoryP1Image.sprite = victorySprite;
                victoryP2Image.sprite = defeatSprite;
            }
            else
            {
                playerStats.Defeat++;

                if(!ConnectionManager.instance.FriendDuel)
                {
                    playerStats.Rank -= currentPlayer.RankCalculator(adversaryStats.Rank, false);
                    adversaryStats.Rank += user.RankCalculator(playerStats.Rank, false);
                }

                if (playerStats.Rank < 0)
                {
                    playerStats.Rank = 0;
                }

                backgroundImg.sprite = defeatBackgroundSprite;

                victoryP1Image.sprite = defeatSprite;
                victoryP2Image.sprite = victorySprite;
            }



            if (!ConnectionManager.instance.FriendDuel)
            {
                _rankP1Diff = playerStats.Rank - previousPlayerRank;
                _rankP2Diff = adversaryStats.Rank - previousAdversaryRank;
            }

            Spirit playerASpirit = FighterManager.instance.Fighters[0].Spirit;
            if (playerASpirit != null)
            {
                spiritImage.sprite = playerASpirit.GetSkin(FighterManager.instance.Fighters[0].ChoosenSpirit.GetSelectedSkinName());
            }
            else Debug.LogError("Spririt not found...");

            player1Infos.FillInfo(PhotonGameNetwork.instance.FighterInfo);
            player2Infos.FillInfo(PhotonGameNetwork.instance.OpponentFighterInfo);

            if(IALogic.MainBot.mainInstance != null)
            {
                StartCoroutine(MainBotRelaunch());
            }
        }

        private void OnFightSymbolSequenceSaved(SaveManager.SaveStatus status, string message, object userState)
        {
            Debug.Log("OnFightSymbolSequenceSaved : Status :" + status + " Message : " + message);
        }

        private IEnumerator MainBotRelaunch()
        {
            yield return new WaitForSeconds(5);
            DestroyAll();
            SceneLoader.LoadSceneStatic("Main Menu", (object userState) => { PhasePre0Manager.StartStaticGame(); PhasePre0Manager.P4AskArena = true; MenusNavigator.ChangeStateStatic(MenuHolder.Menus.Arena); }, 0.1f, null);
        }

        public void StartShowReward()
		{
			if(!_alreadyLaunch)
			{
				_alreadyLaunch = true;
				rewardsAnimator.StartShowReward();
			}
		}

		/// <summary>
		/// Disable the Play Again button
		/// </summary>
		public void DisableRevenge()
		{
            revengeButton.interactable = false;
		}

		/// <summary>
		/// Go to the Fighter quick seeker
		/// </summary>
		public void GoToFighersSeeker()
		{
			DestroyAll();
            SceneLoader.LoadSceneStatic("Main Menu", (object userState) => { PhasePre0Manager.P4AskArena = true; MenusNavigator.ChangeStateStatic(MenuHolder.Menus.Arena); }, 0.1f, null);
        }

		private void LoadPhase0Scene(bool success)
		{
			if(success)
			{
				SceneLoader.LoadSceneStatic("Phase0");
			}
			else
			{
				Debug.LogError("Fail to spend energy after adversary");
			}
		}

        public void MarkWanted()
        {

        }

		/// <summary>
		/// Ask if the Opponent want to play against us
		/// </summary>
		public void AskRevenge()
		{
            if(EnergyMgr.CheckMaxEnergy(true) && popup == null)
            {
			    PhotonGameNetwork.instance.SendRevengeRequest();

                popup = PopUpManager.Instance.Show(PopUpManager.PopUpType.LoadBar, TranslationManager.GetTranslationStatic("RevengeRequestMessage", "Phase4"), TranslationManager.GetTranslationStatic("RevengeTitle", "Phase4")) as PopUpInfo;
            }
		}

		/// <summary>
		/// Treat the Ask to revenge
		/// </summary>
		/// <param name="isYes">If set to <c>true</c> is yes.</param>
		public void ReceiveRevenge(bool isYes)
		{
            if(popup != null)
            {
                if(isYes)
                {
                    popup.SetCloseCallBack(GoToRevenge);
                }
                else
                {
                    popup.SetCloseCallBack(WarnPlayAgain);
                }

                popup.Hide();
            }
            else
            {
                if (isYes)
                {
                    GoToRevenge();
                }
                else
                {
                    WarnPlayAgain();
                }
            }
        }

        private void WarnPlayAgain()
        {
            revengeButton.interactable = false;

            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("RevengeRejectMessage", "Phase4"), TranslationManager.GetTranslationStatic("RevengeTitle", "Phase4"));
        }

        private void ReceivePlayAgain(bool isYes)
		{
			if (isYes)
			{
				GoToFighersSeeker();
			}
			else
			{
				GoToMainMenu();
			}
		}

		/// <summary>
		/// Go to the main menu
		/// </summary>
		public void GoToMainMenu()
		{
			DestroyAll();
            SceneLoader.LoadSceneStatic("Main Menu");
        }

		/// <summary>
		/// Prepare revenge launch
		/// </summary>
		public void GoToRevenge()
		{
            bonusManager.callback = GoToRevengeCallback;
            bonusManager.Open();
		}

		public void GoToRevengeCallback()
		{
#if UNITY_EDITOR
            Debug.Log("GoToRevengeCallback");
#endif

            _revenge = true;
            DestroyAll();
			EnergyMgr.instance.SpendEnergy(1, LoadRevengeScene);
		}

		/// <summary>
		/// Switch to fight scene
		/// </summary>
		private void LoadRevengeScene(bool success)
		{
			if(success)
			{
                DestroyAll();
                SmoothSceneLoader.SwitchToScene("SystemFight", (object userState) => { FightSystemUI.instance.LaunchIntro(); });
            }
			else
			{
				Debug.LogError("Fail to spend energy after revenge");
			}
		}

		/// <summary>
		/// Request to the opponent a friend request
		/// </summary>
		public void SendFriendRequest()
		{
			if(Player2Mgr.instance != null)
			{
                GameManager.instance.friends.RequestFriend(Player2Mgr.instance.player2.user.userId);
			}
		}

		/// <summary>
		/// Destroy all
		/// </summary>
		public void DestroyAll()
		{
			if(FighterManager.instance != null)
			{
				Destroy(FighterManager.instance.gameObject);
				FighterManager.instance = null;
			}
            if(FightSystemMusic.instance != null)
            {
                Destroy(FightSystemMusic.instance.gameObject);
                FightSystemMusic.instance = null;
            }
			if(_revenge)
			{
                GameManager.instance.destroyAfterLoad = false;
                Player2Mgr.instance.Reset();
			}
			else
			{
                GameManager.instance.destroyAfterLoad = true;
				if(Player2Mgr.instance != null)
				{
					Destroy(Player2Mgr.instance.gameObject);
					Player2Mgr.instance = null;
				}
                if(IALogic.BaseBot.baseInstance != null)
                {
                    Destroy(IALogic.BaseBot.baseInstance.gameObject);
                    IALogic.BaseBot.baseInstance = null;
                }
                ConnectionManager.Destroy();
			}
		}

		private void OnDestroy()
		{
			instance = null;

            popup = null;

            backgroundImg.sprite = null;
            victoryP1Image.sprite = null;
            victoryP2Image.sprite = null;
            
            spiritImage.sprite = null;

            backgroundImg = null;
            victoryP1Image = null;
            victoryP2Image = null;

            spiritImage = null;

            victorySprite = null;
            victoryBackgroundSprite = null;

            defeatSprite = null;
            defeatBackgroundSprite = null;

            dojoButton = null;
            revengeButton = null;
            addFriend = null;
            homeButton = null;

            rewardsAnimator = null;
            bonusManager = null;

            player2Infos = null;
            player1Infos = null;
        }

        public static void SetInteractableButtons(bool interactable)
        {
            if (instance == null)
                return;

            instance.dojoButton.interactable = interactable;
            instance.revengeButton.interactable = interactable;
            instance.addFriend.interactable = interactable;
            instance.homeButton.interactable = interactable;
        }

        public bool CheckEventCompleted(GoogleEvents.GoogleEventType eventType)
        {
            if (eventType == GoogleEvents.GoogleEventType.PlayFriendVSGame)
            {
                return Player2Mgr.instance.hostID != -1;
            }
            return Player2Mgr.instance.hostID == -1;
        }

        public event System.Action<GoogleEvents.GoogleEventType, int> checkGoogleEvent;

    }
