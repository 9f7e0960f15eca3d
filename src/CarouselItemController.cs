/*
 * Drives one item of a carousel. Each frame it measures the item's signed offset from a shared
 * target along the carousel's axis and scrubs its Animator by that offset. While the carousel is
 * idle, the item also competes with the other items for the shared aiming record kept on the
 * Carousel (rollAimingName, rollAimingDistance). The item holding that record slides the parent
 * container so that it moves toward the target, and entering or leaving the selection zone raises
 * selectedEvent or unselectedEvent. Clicks select the item through the Carousel and raise
 * clickEvent, and destroying an item empties the shared record.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Animator))]
public class CarouselItemController : MonoBehaviour, IPointerClickHandler
{
    public Carousel carouselScript;
    public int itemIndex;
    /// <summary>
    /// Point the item is measured against; offsets are target minus item, so a positive value means
    /// the item lies before the target on the axis.
    /// </summary>
    public RectTransform target;
    public float aimingSpeed;

    private Animator _animator;

    private float animEnd = 1;
    private float animStart;

    /// <summary>
    /// Set only in Start, so UpdateAnimation runs whenever the item is anywhere other than where it
    /// started.
    /// </summary>
    private Vector3 _lastPosition;
    private bool _selected;

    public event CarouselItemHandler clickEvent;
    public event CarouselItemHandler selectedEvent;
    public event CarouselItemHandler unselectedEvent;

    public bool Selected
    {
        get
        {
            return _selected;
        }
    }

    public void Select()
    {
        _selected = true;
    }

    public void Unselect()
    {
        _selected = false;
    }

    // Use this for initialization
    void Start()
    {
        _animator = GetComponent<Animator>();

        _lastPosition = transform.position;

        // Negative infinity marks the shared record as empty, and OnDestroy writes it back; the
        // first item to start seeds the record with its own distance, before the index suffix is
        // added to name.
        if (carouselScript.rollAimingDistance == Mathf.NegativeInfinity)
        {
            carouselScript.rollAimingName = name;
            carouselScript.rollAimingDistance = Mathf.Abs(Vector2.Distance(transform.position, target.position));
        }

        name = name + (" " + itemIndex);
    }
	
	// Update is called once per frame
	private void Update ()
    {
        float position = 0;

        if (carouselScript.horizontal)
            position = target.position.x - transform.position.x;
        else
            position = target.position.y - transform.position.y;

        if (!carouselScript.Building)
        {
            // While the carousel translates or scrolls, no aiming happens and the item drops its
            // selection, raising unselectedEvent only if it had been selected.
            if (!carouselScript.InTranslation && !carouselScript.IsScrolling)
                UpdateAiming(position);
            else
            {
                bool wasSelected = _selected;
                _selected = false;
                if (wasSelected && unselectedEvent != null)
                    unselectedEvent(this);
            }
        }

        UpdateAnimation(position);
    }

    void UpdateAnimation(float position)
    {
        if (_lastPosition != transform.position)
        {
            // Sets the DefaultState clip on layer 0 to a normalized time from LinearFunc, so the
            // pose follows the offset: 1 at the target, 0 at or beyond the detection zone.
            _animator.Play("DefaultState", 0, LinearFunc(position));
        }
    }

    void UpdateAiming(float position)
    {
        float distance = Mathf.Abs(Vector2.Distance(transform.position, target.position));

        //Determine if item is closer than previous item and set him as new item
        if (carouselScript.rollAimingDistance > distance)
        {
            // The match is strict, so on a tie the item already holding the record keeps it.
            carouselScript.rollAimingName = name;
            carouselScript.rollAimingDistance = distance;

            carouselScript.selectedItemIndex = itemIndex;
        }

        //Is item in selectionZone (center)?
        if (Mathf.Abs(position) < carouselScript.selectionZone)
        {
            //Is item selected?
            if (!_selected && selectedEvent != null)
            {
                // _selected changes here only when a handler is attached; with no selectedEvent
                // subscriber the item never becomes selected in this branch.
                _selected = true;

                selectedEvent(this);

                if (SoundManager.instance != null)
                    SoundManager.instance.Play(SoundManager.UISounds.Selected, SoundManager.AudioGroup.UI);
            }
        }
        else
        {
            if (_selected && unselectedEvent != null)
            {
                _selected = false;

                unselectedEvent(this);
            }
        }

        //Rolling to the item?
        if (carouselScript.rollAimingName == name)
        {
            // The pull toward the target waits until the left mouse button is released, so it does
            // not act during a drag.
            if (!Input.GetMouseButton(0))
            {
                float speed = CalculateAimingSpeed(aimingSpeed);

                // Outside ±0.9 × selectionZone but inside detectionZone, the parent moves so the
                // item approaches the target. For example, with selectionZone 20 and detectionZone
                // 200, an offset of -50 moves the parent by -speed·deltaTime and an offset of 10
                // leaves it still.
                if (position <= -(carouselScript.selectionZone * 0.9f) && position >= carouselScript.detectionZone * -1)
                {
                    if (carouselScript.horizontal)
                        transform.parent.Translate(new Vector3(-speed * Time.deltaTime, 0));
                    else
                        transform.parent.Translate(new Vector3(0, -speed * Time.deltaTime));
                }
                else if (position >= (carouselScript.selectionZone * 0.9f) && position <= carouselScript.detectionZone)
                {
                    if (carouselScript.horizontal)
                        transform.parent.Translate(new Vector3(speed * Time.deltaTime, 0));
                    else
                        transform.parent.Translate(new Vector3(0, speed * Time.deltaTime));
                }


                // Refreshes the record with this item's current distance every frame, so another
                // item takes over only when it is strictly closer than this one is now.
                carouselScript.rollAimingDistance = distance;
            }
        }
    }

    private float CalculateAimingSpeed(float speed)
    {
        float distance = 0;

        if (carouselScript.horizontal)
            distance = Mathf.Abs(target.position.x - transform.position.x);
        else
            distance = Mathf.Abs(target.position.y - transform.position.y);

        if (distance > carouselScript.detectionZone)
            distance = carouselScript.detectionZone;

        // Quadratic ease: with aimingSpeed 0.01, an axis distance of 50 gives 25 units per second
        // and 10 gives 1; distances beyond detectionZone are capped at it.
        return Mathf.Pow(distance, 2) * speed;
    }

    public float LinearFunc(float position)
    {
        float animPos = animStart;

        // With animStart 0 and animEnd 1, both branches reduce to 1 - |position| / detectionZone.
        // For example, detectionZone 200 and position -50 give 0.75; outside the zone the result
        // stays 0.
        if (position <= 0 && position >= carouselScript.detectionZone * -1)
            animPos = ((animStart - animEnd) / (-carouselScript.detectionZone)) * position + animEnd;
        else if (position >= 0 && position <= carouselScript.detectionZone)
            animPos = ((animStart - animEnd) / carouselScript.detectionZone) * position + animEnd;

        if (animPos != 0)
            return animPos;

        return animStart;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored while the carousel is building; an unselected item is handed to
        // Carousel.SelectItem before clickEvent fires.
        if (!carouselScript.Building)
        {
            if (!_selected)
                carouselScript.SelectItem(this);

            if (clickEvent != null)
                clickEvent(this);

            if (SoundManager.instance != null)
                SoundManager.instance.Play(SoundManager.UISounds.Click, SoundManager.AudioGroup.UI);
        }
    }

    void OnDestroy()
    {
        // Returns the shared record to its empty marker, which the Start of any item created later
        // checks for to seed it again.
        carouselScript.rollAimingDistance = Mathf.NegativeInfinity;
        carouselScript.rollAimingName = string.Empty;
    }
}
