/*
 * Lays out a scrolling strip of items built from a data list and slides the whole strip so a
 * chosen item lines up with an aiming target. Build creates one prefab per non-null entry and
 * attaches a CarouselItemController to each. It then sizes the content, and EndBuild measures the
 * item spacing a tenth of a second later to derive the detection and selection zones. SelectItem
 * records a start and an end position on the active axis, and Update moves the strip between them
 * over selectedTime seconds. The _building, _inTranslation and _isScrolling flags expose this
 * state through read-only properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Carousel : MonoBehaviour
{

	/// <summary>
	/// Set in Awake, so it points to the last Carousel that woke.
	/// </summary>
	public static Carousel instance;

	public GameObject prefab;
	public RectTransform aimingTarget;
	public float aimingSpeed;

	public float percentDetectionZone;
	public float percentSelectionZone;
	public float selectedTime;
	public bool horizontal = true;

	/// <summary>
	/// Start and end coordinates of the strip on the active axis for the current slide.
	/// _curentSelectingTime runs from 0 to 1 between them.
	/// </summary>
	private float _initSelectedContentPosition;
	private float _endSelectedContentPosition;
	private float _curentSelectingTime;

	/// <summary>
	/// Index of the item the strip is moving to or resting on. Arrow moves step it, and item
	/// selection events overwrite it.
	/// </summary>
	private int _indexInTranslation;
    private int _lastIndexInTranslation;

    public GameObject confirmSelectionPopUp;
    public float confirmPopUpTime;

	protected bool _building;
	protected bool _inTranslation;
	protected bool _isScrolling;

	public List<CarouselComponent> components = new List<CarouselComponent>();
	public int selectedItemIndex;
	public float detectionZone;
    public float selectionZone;

	public float rollAimingDistance = float.NegativeInfinity;
	public string rollAimingName;
	
	public bool IsScrolling 
	{
		get { return _isScrolling; }
	}

	public bool InTranslation
	{
		get { return _inTranslation; }
	}

	public bool Building 
	{
		get { return _building; }
	}

	public void Awake ()
	{
		instance = this;
	}

	/// <summary>
	/// Index of the middle item, rounding up for even counts: 5 items give ceil(2.5) - 1 = 2, 4
	/// items give 1, and an empty list gives -1.
	/// </summary>
	public int GetCenter ()
	{
		return Mathf.CeilToInt (components.Count / 2f) - 1;
	}

	/// <summary>
	/// Turning on clears the building flag and reselects the current item. Turning off sets the
	/// flag and unselects every item.
	/// </summary>
	public void SetActive (bool state)
	{
		if (state) {
			_building = false;
            components[_indexInTranslation].GetComponent<CarouselItemController>().Select();
        }else{
			_building = true;
            components.ForEach(c => c.GetComponent<CarouselItemController>().Unselect());
		}
	}

	// ========= MONOBEHAVIOUR =========
	void Update ()
	{
		if (_inTranslation) {
			UpdateItemPosition ();
		}
		
		// Scrolling ends on the frame the left mouse button is released.
		if (_isScrolling && Input.GetMouseButtonUp(0)) {
			_isScrolling = false;
		}
	}
	// =================================

	public void OnScrolling()
	{
		// The flag is set only while the left button is held down.
		if (Input.GetMouseButton(0))
		{
			_isScrolling = true;
		}
	}

	private void UpdateItemPosition ()
	{
		// Adds this frame's share of selectedTime. With selectedTime 0.5 and 0.1 s frames,
		// progress grows by 0.2, so the slide ends after five frames. Lerp clamps progress above
		// 1, so the last frame lands exactly on the end position.
		_curentSelectingTime += Time.deltaTime / selectedTime;
		
		float nextPosition = Mathf.Lerp (_initSelectedContentPosition, _endSelectedContentPosition, _curentSelectingTime);
		
		if (horizontal) {
			transform.position = new Vector3 (nextPosition, transform.position.y, transform.position.z);
		} else {
			transform.position = new Vector3 (transform.position.x, nextPosition, transform.position.z);
		}
		
		if (_curentSelectingTime >= 1.0f) {
			_inTranslation = false;
		}
	}
	
	public IEnumerator SelectItemLate (int index, float seconds)
	{
		yield return new WaitForSeconds (seconds);
		SelectItem (index);
	}
	
	/// <summary>
	/// Looks the controller up in children because AddItemController attaches it to the component's
	/// own object, which that search also covers.
	/// </summary>
	public void SelectItem (int index)
	{
		SelectItem (components [index].GetComponentInChildren<CarouselItemController> ());
	}
	
	/// <summary>
	/// Moves the strip by the item's distance to its target on the active axis. With target x 400,
	/// item x 250 and strip x 100, the difference is 150, so the strip slides from 100 to 250.
	/// </summary>
	public void SelectItem (CarouselItemController carouselItem)
	{
		float vectorDifference = 0.0f;
		
		if (horizontal) {
			vectorDifference = carouselItem.target.position.x - carouselItem.transform.position.x;
			_initSelectedContentPosition = transform.position.x;
		} else {
			vectorDifference = carouselItem.target.position.y - carouselItem.transform.position.y;
			_initSelectedContentPosition = transform.position.y;
		}
		
		_endSelectedContentPosition = _initSelectedContentPosition + vectorDifference;
		_curentSelectingTime = 0.0f;
		_inTranslation = true;
	}

	/// <summary>
	/// Steps one item right or left and starts a slide. At either end of the list the index stays
	/// the same and nothing moves.
	/// </summary>
	public void SelectItemDirection (ArrowsContentMover.Direction direction)
	{
		bool selectedStatut = false;

		if (direction == ArrowsContentMover.Direction.Right && _indexInTranslation < components.Count - 1) {
			_indexInTranslation++;
			selectedStatut = true;
		}
		
		if (direction == ArrowsContentMover.Direction.Left && _indexInTranslation > 0) {
			_indexInTranslation--;
			selectedStatut = true;
		}

		if (selectedStatut) {
			SelectItem (components [_indexInTranslation].GetComponent<CarouselItemController> ());
		}
	}

	/// <summary>
	/// Marks the carousel as building, then creates one component per non-null item. The index
	/// counts only those items, so each controller's itemIndex follows the order in which this call
	/// adds them.
	/// </summary>
	public void Build<T> (List<T> data)
	{
		_building = true;
		float lastItemWidth = 0;

		int index = 0;
		foreach (T item in data) {
			if(item != null) {
				CarouselComponent carouselComponent = Instantiate (prefab).GetComponent<CarouselComponent> ();
				
				InitCarouselComponent (carouselComponent);
				AddItemController(carouselComponent, index);
				
				// The size of the last item built is the one SetContentSize uses for every item.
				if (horizontal) {
					lastItemWidth = carouselComponent.GetComponent<LayoutElement> ().minWidth;
				}else{
					lastItemWidth = carouselComponent.GetComponent<LayoutElement> ().minHeight;
				}

                carouselComponent.confirmPopUpHandGo = confirmSelectionPopUp;
                carouselComponent.confirmPopUpHandTime = confirmPopUpTime;

				carouselComponent.BuildItem<T> (item);
				
				components.Add (carouselComponent);
				index++;
			}
		}

		SetContentSize (data.Count, lastItemWidth);

		// The zones are measured after a delay so the layout group has placed the new items first.
		StartCoroutine (EndBuild ());
	}

	IEnumerator EndBuild ()
	{
		yield return new WaitForSeconds (.1f);
		
		if (components.Count >= 2) {
			if (horizontal) {
				// The zone is a percentage of the gap between the first two items: items 300 units
				// apart with percentDetectionZone 50 give 150.
				detectionZone = Mathf.Abs (components [0].transform.position.x - components [1].transform.position.x) * (percentDetectionZone / 100.0f);
			} else {
				detectionZone = Mathf.Abs (components [0].transform.position.y - components [1].transform.position.y) * (percentDetectionZone / 100.0f);
			}
		} else {
			// With fewer than two items there is no gap to measure, so a fixed zone of 1 is used.
			detectionZone = 1.0f;
		}

		// The selection zone is a percentage of the detection zone: 150 with percentSelectionZone
		// 20 gives 30.
		selectionZone = detectionZone * (percentSelectionZone / 100.0f);

		_building = false;
	}

	private void InitCarouselComponent (CarouselComponent component)
	{
		// Parenting without keeping the world position lets the reset anchored position and unit
		// scale apply in the strip's own space.
		component.transform.SetParent (transform, false);
		RectTransform rect = component.GetComponent<RectTransform> ();
		rect.anchoredPosition3D = Vector3.zero;
		rect.localScale = Vector3.one;
	}
	
	private void AddItemController (CarouselComponent component, int index)
	{
		CarouselItemController item = component.gameObject.AddComponent<CarouselItemController> ();
		item.target = aimingTarget;
		item.carouselScript = this;
		item.aimingSpeed = aimingSpeed;
		item.itemIndex = index;
		// Selection events raised by the item update _indexInTranslation through OnItemSelected.
		item.selectedEvent += new CarouselItemHandler (OnItemSelected);
	}
	
	/// <summary>
	/// Size is (count - 1) × (item size + spacing) + the parent's size. For example, 5 items of 200
	/// with spacing 20 in an 800-wide parent give 4 × 220 + 800 = 1680.
	/// </summary>
	private void SetContentSize (int nbItem, float lastItemWidth)
	{
		float lastSize = 0.0f;
		
		if (horizontal) {
			float transformWidth = transform.parent.GetComponent<RectTransform> ().rect.width;
			lastSize = (nbItem - 1) * (lastItemWidth + GetComponent<HorizontalLayoutGroup> ().spacing) + transformWidth;
			GetComponent<RectTransform> ().SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, lastSize);
		} else {
			float transformHeight = transform.parent.GetComponent<RectTransform> ().rect.height;
			lastSize = (nbItem - 1) * (lastItemWidth + GetComponent<VerticalLayoutGroup> ().spacing) + transformHeight;
			GetComponent<RectTransform> ().SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, lastSize);
		}
	}
	
	private void OnItemSelected (CarouselItemController item)
	{
        _indexInTranslation = item.itemIndex;
	}

	/// <summary>
	/// Reads selectedItemIndex, which the selection methods here do not update; they track
	/// _indexInTranslation instead.
	/// </summary>
	public CarouselComponent GetSelectedItem()
	{
		return components[selectedItemIndex].GetCarouselComponent();
	}
}
