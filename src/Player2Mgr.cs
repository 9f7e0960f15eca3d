/*
 * Keeps the opponent's data alive from the search screen into the fight and counts how many
 * fighters are ready. Join notices are queued, and Update starts one per frame as a coroutine that
 * waits, fills the opponent panel and plays its show animation. Ready compares the count with the
 * fighter manager's fighter count.
 */
using IALogic;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class Player2Mgr : MonoBehaviour
{
	public delegate IEnumerator JoinedHandler();

	public static Player2Mgr instance;

	public FighterInfo player2;
	public PlayerInfo playerInfo;

	public float timeToWait = 3;

	public int hostID = -1;
	private bool _spiritEmpty;

	private Queue<JoinedHandler> joinedQueue = new Queue<JoinedHandler>();

	private EmailsS.Attachment _specialReward;

	private int _ready;

	public bool Ready
	{
		get
		{
			return _ready == FighterManager.instance.fighterCount;
		}
	}

	public EmailsS.Attachment SpecialReward
	{
		get
		{
			return _specialReward;
		}
	}

	private void Awake()	
	{				
		// If an instance already exists, a new one created in Phase0 takes over the static
		// reference and persists, while one created anywhere else destroys itself. The counters
		// are reset only when no instance existed before.
		if (instance != null)		
		{						
			if (SceneManager.GetActiveScene().name == "Phase0") {				
				instance = this;								
				DontDestroyOnLoad(this.gameObject);								
				this.tag = "Destroy-Zone";
			} else {
				Destroy(this.gameObject);
			}								
		}		
		else		
		{						
			instance = this;			
			DontDestroyOnLoad(this.gameObject);			
			this.tag = "Destroy-Zone";
			_ready = 0;
			hostID = -1;
		}
		_specialReward = null;
	}				
	
	void OnLevelWasLoaded(int id)	
	{				
		// Loading the main menu destroys this object.
		if (SceneManager.GetActiveScene().name == "Main Menu")
		{			
			Destroy(this.gameObject);
		}
	}			
	
	public void Connector_OnJoined(FighterInfo user)
    {
		player2 = user;

		// A first join with spirit id 0 asks the opponent to send the profile again. A join after
		// that request shows an error pop-up, and closing it returns to the arena menu.
		if(!_spiritEmpty)
		{
			if (player2.userSpirit.spiritId==0) {
				// ProfilEmpty on Phase 0. Direct drop (before arrival in Phase 1/Connected) by the Player2
				_spiritEmpty = true;
                PhotonGameNetwork.instance.AskForSendProfil();
			} else {
                joinedQueue.Enqueue(RaiseJoined);
			}
		}
		else
		{
            PopUpInfo loadPopUpError = PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("SendProfilError", "Errors"), TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"), string.Empty, null, null) as PopUpInfo;
			loadPopUpError.SetCloseCallBack(OnClosedPopUpError);
		}
    }

	private void OnClosedPopUpError()
	{
        SmoothSceneLoader.SwitchToScene("Main Menu", delegate(object o) {
            MenusNavigator.ChangeStateForceSync(MenuHolder.Menus.Arena);
            PhasePre0Manager.OpenAsUsual();
        }, 0f, null);
	}

	/// <summary>
	/// Waits timeToWait seconds before showing the opponent. The opponent-found handling is skipped
	/// for AI matches.
	/// </summary>
	public IEnumerator RaiseJoined()
	{
		yield return new WaitForSeconds(timeToWait);
		Phase0Manager.instance.HideLoading();

		playerInfo.FillInfo(player2);

		if (!Phase0Manager.instance.IsIA)
		{
			Phase0Manager.instance.OnOpponentFinded();
		}

		ShowAnimation();
	}

	public void ShowAnimation()
	{
		playerInfo.GetComponent<Animator>().SetTrigger("Show");
	}

	public void HideAnimation()
	{
		playerInfo.GetComponent<Animator>().SetTrigger("Hide");
	}

	public void SetReady()
	{
		_ready++;

		// Launches the fight once every fighter is ready; otherwise it starts waiting for the
		// other player.
		if(Ready)
		{
			FightSystemUI.instance.LaunchFight();
		}
		else
		{
			StartCoroutine(FightSystemUI.instance.WaitForPlayer());
		}
	}
	
	public void SetSpecialReward( EmailsS.Attachment reward)
	{
		_specialReward = reward;
	}
	
	public void Connector_OnQuit(){}

    void Update()
    {
        if (joinedQueue.Count > 0)
        {
            // Starts at most one queued join per frame.
            StartCoroutine(joinedQueue.Dequeue()());
        }
    }

	public void Reset()
	{
		_ready = 0;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
		player2 = null;
		playerInfo = null;
		joinedQueue.Clear();
	}
}
