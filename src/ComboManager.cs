/*
 * Drives the fight's combo display and the floating point numbers. Start builds a pool of point
 * texts and the hit, combo and break panels, all hidden. AddSubCombo counts single hits and shows
 * the count for one second, while ComboPlus and AddCombo count combos and show "xN" from the third
 * on. BreakSubCombo, when the shared _reset flag is set, shows the break summary and zeroes both
 * counters. InstantiatePoint takes an inactive pooled text, growing the pool when needed, and
 * tracks it per player.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ComboManager : MonoBehaviour 
{
	public static ComboManager Instance;

	/// <summary>
	/// Heal is shown as a positive number with healUINumber. Critic and Damage are shown negated,
	/// and Doki positive, all three with damageUINumber.
	/// </summary>
	public enum PointState {Heal,Critic,Damage,Doki};

    private PointState pointState = PointState.Heal;
    public PointState StatePoint
    {
        get { return pointState; }
        set
        {
            pointState = value;
        }
    }
    public float speedMovePoint;
	public float speedNumberCount;

    public GameObject HitPref;
    public GameObject ComboPref;
    public GameObject BreakPref;

    public GameObject TextPointPref;
	public Canvas comboCanvas;

	/// <summary>
	/// Counted by ComboPlus; CallCombo and CallBreak print it as "xN".
	/// </summary>
	private int _CurrentComboNumber;
	/// <summary>
	/// Hit count shown by AddSubCombo; CallBreak prints it as the break panel's main number.
	/// </summary>
	private int _CurrentSubComboNumber;
	private RectTransform _textSubCombo;
	private List<PointText> pointTexts;
    private List<PointText> _pointListP1 = new List<PointText>();
    private List<PointText> _pointListP2 = new List<PointText>();

	/// <summary>
	/// Set by the bool overloads of BreakSubCombo and read and cleared by the parameterless one. A
	/// second timed call made before the first one fires overwrites it.
	/// </summary>
	private bool _reset;

	private GameObject _hitGO;
	public GameObject pointTextCanvas;

    public int pointTextPoolNumber = 5;
    
	public UINumbers damageUINumber;
	public UINumbers hitUINumber;
	public UINumbers healUINumber;
    
    private Text _comboTxt;
    private Text _breakComboTxt;
    private Text _breakHitsTxt;

    private Animator _subComboAnimator;

    private Player _lastPlayerPoint;


    /// <summary>
    /// Instance is assigned here in Start, not in Awake, so scripts that read it in their own Awake
    /// find it unset.
    /// </summary>
    IEnumerator Start () 
	{	
		Instance = this;

        pointTexts = new List<PointText>();

        InstantiatePointPool(pointTextPoolNumber);

        _hitGO = Instantiate(HitPref) as GameObject;
        _hitGO.transform.SetParent(comboCanvas.transform, false);
        _hitGO.transform.localScale = Vector3.one;
		// The digit container is the first grandchild of the hit panel; AddSubCombo clears and
		// refills its children.
		_textSubCombo = _hitGO.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
		_hitGO.SetActive(false);
        _subComboAnimator = _hitGO.GetComponent<Animator>();

        GameObject breakPrefab = Instantiate(BreakPref) as GameObject;
        breakPrefab.transform.SetParent(comboCanvas.transform, false);
        // In the break panel, child 0 holds the hit count text and child 2 the "xN" text.
        // CallBreak shows the panel by going two parents up from the hit count text.
        _breakComboTxt = breakPrefab.transform.GetChild(0).GetComponentInChildren<Text>();
        _breakHitsTxt = breakPrefab.transform.GetChild(2).GetComponentInChildren<Text>();
        breakPrefab.SetActive(false);

        GameObject comboPrefab = Instantiate(ComboPref) as GameObject;
        comboPrefab.transform.SetParent(comboCanvas.transform, false);
        _comboTxt = comboPrefab.transform.GetChild(0).GetComponentInChildren<Text>();
        comboPrefab.SetActive(false);

		yield return null;
	}

	private void InstantiatePointPool(int count)
	{
		GameObject point = null;
		for (int x = 0; x < count; ++x)
		{
			// Each pooled text is parented to this object, keeping its world position, and starts
			// inactive; InstantiatePoint picks the first inactive one.
			point = Instantiate(TextPointPref, new Vector3(1000, 1000, 0f), Quaternion.identity) as GameObject;
			point.name = "PointText " + x;
			point.transform.SetParent(transform, true);
			point.transform.localScale = Vector3.one;
			pointTexts.Add(point.GetComponent<PointText>());
			point.SetActive(false);
		}

	}

	public void ComboPlus()
	{
		_CurrentComboNumber += 1;

		// The combo panel appears from the third combo on: counts 1 and 2 show nothing, and 3
		// shows "x3".
		if(_CurrentComboNumber >= 3)
		{
			CallCombo();
		}
	}
	/// <summary>
	/// Calls ComboPlus once per unit so the threshold check runs at every step; zero or a negative
	/// count adds nothing.
	/// </summary>
	public void AddCombo(int combo = 1)
	{
		for (int x = 0; x < combo; ++x)
		{
			ComboPlus();
		}
	}
	
	public void AddSubCombo(int combo = 1)
	{
		// Each new hit cancels the pending DisableCombo, so the panel stays visible until one
		// second after the last hit.
		CancelInvoke("DisableCombo");
		
		_hitGO.SetActive(true);
		int childs = _textSubCombo.childCount;
		Transform child;
		// childs is read once and GetChild(0) is taken on each pass, because detaching a child
		// shifts the remaining ones down. Indexing by x would skip entries.
		for(int x = 0 ; x < childs ; ++x)
		{
			child = _textSubCombo.GetChild(0);
			child.SetParent(null, true);
			child.gameObject.SetActive(false);
		}

		// The counter is pre-incremented, so the first hit after a reset displays 1.
		hitUINumber.DisplayNumbers(_CurrentSubComboNumber+=1, _textSubCombo);
        _subComboAnimator.SetTrigger("StartTextNumber");
        
        Invoke("DisableCombo", 1f);
	}

    private void DisableCombo()
    {
        _hitGO.SetActive(false);
    }

    private void CallBreak()
    {
        _breakComboTxt.text = _CurrentSubComboNumber.ToString();
        _breakHitsTxt.text = "x" + _CurrentComboNumber.ToString();
        _breakComboTxt.transform.parent.parent.gameObject.SetActive(true);
    }

    private void CallCombo()
    {
        _comboTxt.text = "x" + _CurrentComboNumber.ToString();
        _comboTxt.transform.parent.parent.gameObject.SetActive(true);
    }
	
	public void BreakSubCombo()
	{
		// Example: with _reset true and a combo count of 4, the break panel shows the hit count
		// and "x4", then both counters return to 0. With _reset false the counts carry on.
		if(_reset)
		{
            if(_CurrentComboNumber >= 3)
            {
                CallBreak(); 
            }
			_CurrentSubComboNumber = 0;
			_CurrentComboNumber = 0;
            
		}
		// Cleared on every call, so a reset applies to one break only.
		_reset = false;	
	}

	public void BreakSubCombo(bool reset)
	{
		_reset = reset;
		BreakSubCombo();
    }

	public void BreakSubCombo(float time, bool reset = false )
	{
		_reset = reset;
		// The method is invoked by name after time seconds. When it fires, it reads _reset as it
		// stands at that moment.
		Invoke("BreakSubCombo" , time);
	}

    public void InstantiatePoint(float point, Vector3 start, PointState pointState, Vector3 direction, float distance, Player player)
    {
        // Also stores the state in the field that StatePoint returns.
        this.pointState = pointState;
        // The player's current newest text gets its destroy flag set before a new text is added.
        if (_pointListP1.Count > 0 && player == Player.Player1)
        {
            _pointListP1[_pointListP1.Count - 1].destroy = true;
        }
        if (_pointListP2.Count > 0 && player == Player.Player2)
        {
            _pointListP2[_pointListP2.Count - 1].destroy = true;
        }

        // Takes the first inactive pooled text; if every text is in use, the pool grows by one and
        // the new entry is used.
        PointText text = pointTexts.Find(p => !p.gameObject.activeInHierarchy);
        if (text == null)
        {
            InstantiatePointPool(1);
            text = pointTexts[pointTexts.Count - 1];
        }


        text.transform.SetParent(pointTextCanvas.transform, false);
        text.gameObject.SetActive(true);

        // Any player other than Player1 goes to the second list.
        if (player == Player.Player1)
        {
            _pointListP1.Add(text);
            _pointListP1[_pointListP1.Count - 1].dirTarget = direction;
            _pointListP1[_pointListP1.Count - 1].distTarget = distance;
        }
        else
        {
            _pointListP2.Add(text);
            _pointListP2[_pointListP2.Count - 1].dirTarget = direction;
            _pointListP2[_pointListP2.Count - 1].distTarget = distance;
        }
        
        // The text is reparented without keeping its world position, then start is applied as a
        // world position.
        text.transform.position = start;
		text.transform.localScale = Vector3.one;
        switch (pointState)
        {
			case PointState.Heal:	
				text.Customize(healUINumber, Mathf.RoundToInt(point));
				break;
			case PointState.Critic:
                // Rounded, then negated: a point value of 12.6 becomes 13 and is shown as -13.
                text.Customize(damageUINumber, -Mathf.RoundToInt(point));
				break;
			case PointState.Damage:
                text.Customize(damageUINumber, -Mathf.RoundToInt(point));
				break;
			case PointState.Doki:
				text.Customize(damageUINumber, Mathf.RoundToInt(point));
				break;
			default:
				break;
        }
        _lastPlayerPoint = player;
    }



    /// <summary>
    /// Clears Instance along with the other references so the static field does not keep pointing
    /// at this destroyed manager.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        HitPref = null;
        ComboPref = null;
        BreakPref = null;
        _hitGO = null;
        TextPointPref = null;
        pointTextCanvas = null;
        comboCanvas = null;

        _pointListP1 = null;
        _pointListP2 = null;
        _textSubCombo = null;
        pointTexts = null;

        damageUINumber = null;
        hitUINumber = null;
        healUINumber = null;
        
        _comboTxt = null;
        _breakComboTxt = null;
        _breakHitsTxt = null;
        _subComboAnimator = null;
    }
}
