using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Trigger tooltip.
/// </summary>
public class TooltipTrigger : MonoBehaviour,  IPointerDownHandler, IPointerUpHandler {

	// Value
	[Header("Value")]
	[InterfaceExposer("Tooltip", typeof(ITooltipValue))]
	public Component tooltipComponent;
	private ITooltipValue _tooltipValue;

	// Display
	[Header("Display")]
	public RectTransform tooltipAnchor;
	public RectTransform tooltipParent;
	public Text tooltipText;

	// Press time
	[Header("Press time")]
	public float delay = 0.5f;
	private float _timerPressed;
	private bool _isPressed;

	void Start () 
	{
		// A null component gives a null value, which Update treats as "no tooltip". A component
		// that is not an ITooltipValue throws here.
		_tooltipValue = (ITooltipValue)tooltipComponent;
	}

	void Update()
	{
		if ( _tooltipValue == null ) {

			return;
		}

		// Update timer
		if ( _isPressed ) 
		{
			_timerPressed += Time.deltaTime;
		}

		// Check if displayed
		if ( _timerPressed > delay )
		{
			// Show tooltip
			tooltipParent.gameObject.SetActive( true );
			// SetParent keeps the world transform by default, so scale, position and rotation are
			// reset afterwards to snap the tooltip onto the anchor.
			tooltipParent.SetParent( tooltipAnchor );
			tooltipParent.localScale = Vector3.one;
			tooltipParent.localPosition = Vector3.zero;
			tooltipParent.rotation = Quaternion.identity;

			// Define text
			tooltipText.text = _tooltipValue.TooltipStringValue;
		}
	}

	/// <summary>
	/// Raises the pointer down event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerDown( PointerEventData eventData ) 
	{	
		_isPressed = true;
		_timerPressed = 0;
	}


	/// <summary>
	/// Raises the pointer up event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerUp( PointerEventData eventData ) 
	{	
		// Timer
		_isPressed = false;
		_timerPressed = 0;
		
		// Hide tooltip
		tooltipParent.gameObject.SetActive( false );
	}

	/// <summary>
	/// Same reset as pointer up, so a hold cut short by disabling does not resume and show the
	/// tooltip on re-enable.
	/// </summary>
	public void OnDisable()
	{
		// Timer
		_isPressed = false;
		_timerPressed = 0;
		
		// Hide tooltip
		tooltipParent.gameObject.SetActive( false );
	}
}
