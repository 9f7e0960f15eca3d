/*
 * Drives one row of a jinrai selection list. RefreshItem fills the row from a JinraiInfo and
 * switches between learned and not-yet-learned layouts, while OnClick toggles a details panel and
 * records the row as the shared JinraiSelectorManager's current edit. Buying goes through a
 * purchase popup and UnlockJinrai, which adds a level-1 user record to the codex. Improving runs a
 * chain of callbacks: update the profile, check and spend parchment, commit, raise the level, then
 * trigger the ChangeLevel animation, with OnAnimLevelChange redrawing the row. The alreadyLearned
 * flag makes the row jump to the top of its list only once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class JinraiSelectorJinraiListItem : MonoBehaviour, IGoogleEvent
{
	[Header("Resources")]
	public Sprite backgroundSelected;
	public Sprite backgroundUnselected;
	
	/* References - Conditionnal internal use */
	[Header("Internal Use Only")]
	public JinraiSelectorManager		jinraiManager;
	public JinraiSelectorManager.JinraiInfo		jinraiInfo = null;

	//BackGround
	[Header("Background")]
	public Image		itemBackground;

	//Base Item
	[Header("Base Item")]
	public Image		jinraiSkin;
	public Text			jinraiDescription;
	public Text			jinraiName;
	public Text			jinraiLevel;
	public Image		newImage;

	/* New Item Option */
	[Header("Detail Item")]
	public GameObject	detailsObject;
	public ScrollZoneSelector	scrollSelector;
	public GameObject			learnedJinraiOptionsBasic;
	public GameObject			learnedJinraiOptionsDetails;
	public GameObject			newJinraiOptions;
    public Button improveButton;
    public Button assignButton;
	public Text			improveCost;
	public GlobalItemColorChanger colorChanger;
    public Animator animator;

    [Header("Unavailable")]
    public CanvasGroup				canvasGroup;
    public GameObject           jinraiAvailabilityTxt;

    /// <summary>
    /// Set true the first time the row is shown as learned or unlocked; it stops later refreshes
    /// from calling SetAsFirstSibling again and keeps SetAvailability from reshowing purchase
    /// options.
    /// </summary>
    private bool alreadyLearned = false;
    /// <summary>
    /// Refresh item visually
    /// </summary>
	public void		RefreshItem(JinraiSelectorManager.JinraiInfo	_Infos, bool learned = true)
	{
		jinraiInfo = _Infos;
		
		JinRai jinrai = GameManager.instance.JinraisItems.GetFromId(_Infos.allInfos.id);
		if (jinrai != null)
			jinraiSkin.sprite = jinrai.icon;
        jinraiDescription.text = _Infos.description + "\n";
		jinraiName.text = _Infos.allInfos.Name;
        // With no user record the level counts as 0 and the level text is left empty; otherwise
        // level 3 of max 5 reads as the translated LevelAbstract label followed by "3/5".
        int level = 0;
        if (_Infos.infos != null)
            level = _Infos.infos.level;
		jinraiLevel.text = level > 0 ? TranslationManager.GetTranslationStatic("LevelAbstract", "Common") + " " + level + "/" + _Infos.allInfos.maxJinRaiLevel : string.Empty;

		detailsObject.SetActive(false);
		if (learned == true)
		{
			learnedJinraiOptionsBasic.SetActive(true);
            // At or above the max level the improve options are hidden; below it the next improve
            // cost is shown.
            if (jinraiInfo.infos != null && jinraiInfo.infos.level >= jinraiInfo.allInfos.maxJinRaiLevel)
                learnedJinraiOptionsDetails.SetActive(false);
            else
            {
                improveCost.text = "x" + GetImproveCost();
                learnedJinraiOptionsDetails.SetActive(true);
            }
            newJinraiOptions.SetActive(false);
			newImage.gameObject.SetActive(false);

			colorChanger.globalImageColor = Color.white;
            // Moving the row to the first sibling puts learned rows ahead of the others, but only
            // on the first learned refresh.
            if (alreadyLearned == false)
            {
                transform.SetAsFirstSibling();
                alreadyLearned = true;
			}
		}
		else
		{
			learnedJinraiOptionsBasic.SetActive(false);
			learnedJinraiOptionsDetails.SetActive(false);
			newJinraiOptions.SetActive(true);
			newImage.gameObject.SetActive(true);
			
			colorChanger.globalImageColor = Color.gray;
		}
	}

    public void SetJinraiAssigned(bool assigned)
    {
        if (assignButton != null)
            assignButton.interactable = !assigned;
    }

    public void SetAvailability(bool state)
    {
        jinraiAvailabilityTxt.SetActive(!state);
        newImage.enabled = state;
        canvasGroup.alpha = state ? 1f : 0.7f;
        canvasGroup.interactable = state;
        canvasGroup.blocksRaycasts = state;
        // A learned row that becomes available again keeps its purchase options hidden; any row
        // made unavailable hides them.
        if(alreadyLearned == false || state == false)
            newJinraiOptions.SetActive(state);
    }

	/// <summary>
	/// On select, display details
	/// </summary>
	public void		Select()
	{
		detailsObject.SetActive(true);
		itemBackground.sprite = backgroundSelected;
		jinraiManager.jinraiSizeAdaptator.Resize();
	}
	
	/// <summary>
	/// On selection ended, hide details
	/// </summary>
	public void		Unselect()
	{
		detailsObject.SetActive(false);
		itemBackground.sprite = backgroundUnselected;
		jinraiManager.jinraiSizeAdaptator.Resize();
	}
	
	/// <summary>
	/// OnClick event : select if not selected, unselect else
	/// </summary>
	public void		OnClick()
	{
		// Whether the details panel is visible decides if this click closes or opens the row.
		if (detailsObject.activeInHierarchy == true)
		{
			jinraiManager.currentJinraiEditing = null;
			Unselect();
		}
		else
		{
			jinraiManager.currentJinraiEditing = this;
			Select();
			// SelectZone is called by name through Invoke after 0.01 seconds, so renaming that
			// method breaks this call.
			this.Invoke("SelectZone", 0.01f); 
		}
		
		// The manager's list is refreshed after both opening and closing.
		jinraiManager.RefreshJinraiList();
	}

    /// <summary>
    /// Buy new jinrai
    /// </summary>
    public void     UnlockJinrai()
    {
        UserJinRai uJinrai = new UserJinRai();
        uJinrai.jinRaiId = jinraiInfo.allInfos.id;
        uJinrai.level = 1;
        uJinrai.name = jinraiInfo.allInfos.Name;
        // The handler removes itself after its first call. It opens the details only if the codex
        // raises userJinraiChanged before alreadyLearned is set below, that is, during Add itself.
        GameManager.instance.JinraisCodex.userJinraiChanged += OnUserJinraiCommited;
        GameManager.instance.JinraisCodex.Add(uJinrai);
        // Pointing the local info at the new record lets GetImproveCost work; at level 1 the cost
        // shown is 7.
        jinraiInfo.infos = uJinrai;
        learnedJinraiOptionsBasic.SetActive(true);
        learnedJinraiOptionsDetails.SetActive(true);
        newJinraiOptions.SetActive(false);
        newImage.gameObject.SetActive(false);
        jinraiLevel.text = TranslationManager.GetTranslationStatic("LevelAbstract", "Common") + " 1/" + jinraiInfo.allInfos.maxJinRaiLevel;
        colorChanger.globalImageColor = Color.white;
        transform.SetAsFirstSibling();
        improveCost.text = "x" + GetImproveCost();
        alreadyLearned = true;
        if (checkGoogleEvent != null)
            checkGoogleEvent(GoogleEvents.GoogleEventType.JinraiBuyed, 1);
        SoundManager.PlayUI(SoundManager.UISounds.PurchaseSound);
    }

    private void OnUserJinraiCommited()
    {
        if (alreadyLearned == false)
            OnClick();
        GameManager.instance.JinraisCodex.userJinraiChanged -= OnUserJinraiCommited;
	}
	
	/// <summary>
	/// Invoked fonction : set item in the zone
	/// </summary>
	void	SelectZone()
	{
		scrollSelector.SelectZone();
	}
	
	/// <summary>
	/// On item selection : change Jinrai
	/// </summary>
	public void		OnEquipClick()
	{
		jinraiManager.LinkJinrai(ref jinraiInfo);
	}
	
	/// <summary>
    /// Improve jinrai level
	/// </summary>
	public void		OnImproveClick()
	{
        // A tutorial step can block improving entirely.
        if (TutorialManager.TutorialQuestion("BlockJinraiImprove"))
            return;
        if (jinraiInfo.infos != null)
        {
            // The button stays disabled until the chain ends: it is re-enabled when the
            // missing-resources popup closes, when the commit fails, or by the animation handlers.
            improveButton.interactable = false;
            ImproveJinrai();
        }
	}

    /// <summary>
    /// Buy new Jinrai
    /// </summary>
    public void     OnBuyClick()
    {
        PopUpJinraiPurchase popUpJinraiPurchase = PopUpManager.Instance.Show(PopUpManager.PopUpType.JinraiPurchase) as PopUpJinraiPurchase;
        popUpJinraiPurchase.Display(this);
        popUpJinraiPurchase.OnExchange += PurchaseCallback;
    }
    /// <summary>
    /// On success the selling cost in parchment is spent; a failed exchange changes nothing.
    /// </summary>
    public void     PurchaseCallback(bool success, int _SellingCost)
    {
        if (success)
        {
            RessourcesMgr.instance.jinraiParchment.Use(_SellingCost);
        }
    }

    /// <summary>
    /// Improve jinrai and update playerProfil
    /// </summary>
    private void    ImproveJinrai()
    {
        // The balance check and spending happen only in the callback of this profile update.
        GameManager.instance.playerProfil.UpdateSO(null, OnImprovePlayerUpdate);
    }
    /// <summary>
    /// Improve user jinrai
    /// </summary>
    private void OnImprovePlayerUpdate(object obj, Exception error, object userState)
    {
        int cost =  GetImproveCost();

        // Not enough parchment opens a popup with the shortfall; a cost of 7 with 4 owned reports
        // 3 missing.
        if (GameManager.instance.playerProfil.JinraiParchment < cost)
        {
            PopUpGoToGambling fightingintensity = PopUpManager.Instance.Show(PopUpManager.PopUpType.GoToGambling) as PopUpGoToGambling;
            fightingintensity.SetMissingRessources(cost - GameManager.instance.playerProfil.JinraiParchment, Currencies.Currency.JinraiParchment);
            fightingintensity.SetCloseCallBack(delegate
            {
                if (improveButton != null)
                    improveButton.interactable = true;
            });
            return;
        }
        else
        {
            // Parchment is spent locally first, then the profile is committed with only the
            // JinraiParchment tag.
            RessourcesMgr.instance.jinraiParchment.Use(cost);
            GameManager.instance.playerProfil.Commit(new object[] { new[] { UpdateTag.JinraiParchment }, true }, OnImprovePlayerSent);
        }
    }
    /// <summary>
    /// Save user jinrai
    /// </summary>
    private void OnImprovePlayerSent(object playerProfil, Exception ex, object userState)
    {
        // On failure the level is still unchanged, so GetImproveCost returns the same amount that
        // was spent, and it is credited back.
        if (ex != null)
        {
            GameManager.instance.playerProfil.JinraiParchment += GetImproveCost();
			improveButton.interactable = true;
		}
        else
        {
            // The level rises only after a successful commit; the shown cost then moves to the
            // next level, 28 when going from 1 to 2.
            jinraiInfo.infos.level += 1;
            GameManager.instance.JinraisCodex.CommitOne(jinraiInfo.infos);
            improveCost.text = "x" + GetImproveCost();
            animator.SetTrigger("ChangeLevel");
            if (checkGoogleEvent != null)
                checkGoogleEvent(GoogleEvents.GoogleEventType.JinraiUpgraded, 1);
            SoundManager.PlayUI(SoundManager.UISounds.PurchaseSound);
        }
    }

    /// <summary>
    /// Rebuilds the description with the new level, and because RefreshItem hides the details
    /// panel, Select reopens it afterwards.
    /// </summary>
    public void OnAnimLevelChange()
    {
        jinraiLevel.text = TranslationManager.GetTranslationStatic("LevelAbstract", "Common") + " " + jinraiInfo.infos.level + "/" + jinraiInfo.allInfos.maxJinRaiLevel;
        jinraiInfo.description = jinraiInfo.allInfos.Name + " (<color=yellow>" + jinraiInfo.allInfos.GetFinalPercentDokiCost().ToString("0.00") + " Doki bar</color>) : \n" + jinraiInfo.allInfos.GetFullDescription(jinraiInfo.infos.level);
        RefreshItem(jinraiInfo);
        if (jinraiManager.currentJinraiEditing == null)
            jinraiManager.currentJinraiEditing = this;
        Select();
        improveButton.interactable = true;
    }

    public void OnAnimLevelMoneyFinish()
    {
        improveButton.interactable = true;
    }

	
	/// <summary>
	/// Return the cost of Jinrai improvement
	/// </summary>
	private int		GetImproveCost()
	{
		// Cost is the square of level times 2.64, rounded up: level 1 gives 6.9696, so 7; level 2
		// gives 27.8784, so 28; level 3 gives 62.7264, so 63.
		float	x = jinraiInfo.infos.level * 2.64f;
		return (Mathf.CeilToInt(Mathf.Pow(x, 2)));
	}

    /// <summary>
    /// Raised with a count of 1 after a buy and after each upgrade, and only when it has
    /// subscribers.
    /// </summary>
    public event Action<GoogleEvents.GoogleEventType, int> checkGoogleEvent;

    public bool CheckEventCompleted(GoogleEvents.GoogleEventType eventType)
    {
        // Every event type is reported as completed.
        return true;
    }
}
