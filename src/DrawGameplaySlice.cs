/*
 * Tracks a press on this object and, every frame while it is held, turns the mouse position into a
 * world point, moves a trail there and tests the stroke against a box built from ColliderToSlice's
 * offset and size. A cut is counted when an armed stroke (CanSlice) enters the box, or when the
 * segment from the previous point to the current one crosses a box edge with both ends outside.
 * Each cut needs the manager's permission, places one of three reused effects and calls
 * manager.OnSlice. sliceData.LastPosition carries the previous point between OnDrag calls.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class DrawGameplaySlice : DrawGameplayObject, IPointerDownHandler, IPointerUpHandler
{
    [Serializable]
    public class SliceData
    {
        public BoxCollider2D Threshold;
        public GameObject ObjectToSlice;
        public BoxCollider2D ColliderToSlice;
        /// <summary>
        /// Arming flag: set once the finger is seen outside the box, and cleared on press start and
        /// after each slice; while it is set, just entering the box cuts.
        /// </summary>
        public bool CanSlice;

        /// <summary>
        /// Previous OnDrag point, used as the start of the stroke segment.
        /// </summary>
        public Vector2 LastPosition;
    }

    public SliceData sliceData;

    [Header("Internal Only")]
    public DrawGameplayManager manager;
    public bool isSlicing;
    /// <summary>
    /// Index of the next effect in slices to reuse, cycling 0, 1, 2.
    /// </summary>
    int _currentSlice = 0;

    public TrailRenderer trailRenderer;

    [Header("FX")]
    public Transform[] slices = new Transform[3];

    /// <summary>
    /// Detection runs once per frame while the press is held, not once per pointer event.
    /// </summary>
    public void Update()
    {
        if (isSlicing)
        {
            OnDrag(ContinuousGesturePhase.Updated);
        }
    }

    /// <summary>
    /// Expects slices to hold at least three entries.
    /// </summary>
    public void Reset()
    {
        slices[0].gameObject.SetActive(false);
        slices[1].gameObject.SetActive(false);
        slices[2].gameObject.SetActive(false);

        trailRenderer.sortingLayerName = "DrawGames";
        trailRenderer.sortingOrder = 1;

        sliceData.LastPosition = Vector2.zero;
        sliceData.CanSlice = false;
        isSlicing = false;
    }

    public void ActiveTrail()
    {
        if (!trailRenderer.gameObject.activeInHierarchy)
        {
            trailRenderer.gameObject.SetActive(true);
        }
    }

    public void DeactiveTrail()
    {
        if (trailRenderer.gameObject.activeInHierarchy)
        {
            trailRenderer.gameObject.SetActive(false);
        }
    }

    public void FollowTrail(Vector2 _FingerPosition)
    {
        trailRenderer.transform.position = _FingerPosition;
    }

    public void OnSlice(Vector2 _CurrentFingerPosition)
    {
        // Vector2.Angle treats the point as a vector from the origin and gives 0 to 180; for
        // example, (0,1) gives 90, plus 120 gives a rotation of 210 about z.
        float _SliceAngle = Vector2.Angle(Vector2.right, _CurrentFingerPosition);
        _SliceAngle += 120;

        Bounds _Bounds = new Bounds(sliceData.ColliderToSlice.offset, sliceData.ColliderToSlice.size);

        Vector2 _NewPosition = new Vector2();
        // Keeps the effect on the box even when the finger overshoots; for example, with offset
        // (0,0), size (2,2) and finger (3,0.5), the effect lands at (1,0.5).
        _NewPosition.x = Mathf.Clamp(_CurrentFingerPosition.x, _Bounds.min.x, _Bounds.max.x);
        _NewPosition.y = Mathf.Clamp(_CurrentFingerPosition.y, _Bounds.min.y, _Bounds.max.y);

        slices[_currentSlice].localPosition = _NewPosition;
        slices[_currentSlice].localRotation = Quaternion.AngleAxis(_SliceAngle, Vector3.forward);
        slices[_currentSlice].gameObject.SetActive(true);

        // After the third effect the index wraps to 0, so the oldest effect is moved and reused.
        _currentSlice++;
        if (_currentSlice >= 3)
            _currentSlice = 0;
    }

    public void OnPointerDown(PointerEventData eventData)
    {   
        // Started is sent only on the first down, so a repeat down while held does not disarm.
        if (!isSlicing)
            OnDrag(ContinuousGesturePhase.Started);

        isSlicing = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isSlicing)
            OnDrag(ContinuousGesturePhase.Ended);

        isSlicing = false;
    }

    void OnDrag(ContinuousGesturePhase phase)
    {
        // Reads Input.mousePosition instead of eventData; the Vector2 conversion drops z.
        Vector2 _FingerPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        FollowTrail(_FingerPosition);

        if (phase == ContinuousGesturePhase.Started)
        {
            sliceData.CanSlice = false;
        }
        
        else if (phase == ContinuousGesturePhase.Updated)
        {
            // Trail visibility follows the manager's permission every frame.
            if (manager.CanDoAction(DrawGameplayManager.GesturesNames.Slice))
            {
                ActiveTrail();
            }
            else
            {
                DeactiveTrail();
            }
            
            Vector2 _LastPosition = sliceData.LastPosition;
            Vector2 _CurrentPosition = _FingerPosition;

            Bounds _Bounds = new Bounds(sliceData.ColliderToSlice.offset, sliceData.ColliderToSlice.size);
            Bounds _BoundsTh = new Bounds(sliceData.Threshold.offset, sliceData.Threshold.size);
            
            if (sliceData.CanSlice && _Bounds.Contains(_CurrentPosition))
            {
                Slice(sliceData, _FingerPosition);
            }
            else if (!_Bounds.Contains(_LastPosition) && !_Bounds.Contains(_CurrentPosition))
            {
                // Both ends are outside the box, so only a segment that crosses an edge counts.
                Vector2 _Center = _Bounds.center;
                Vector2 _Extents = _Bounds.extents;

                Vector2 _A = _Bounds.min; //Down-left
                Vector2 _B = _Center + new Vector2(_Extents.x, -_Extents.y); //Down-right
                Vector2  _C = _Bounds.max;//Up-right
                Vector2 _D = _Center + new Vector2(-_Extents.x, _Extents.y); //Up-Left

                bool _ToSlice = false;

                // Stops at the first of the four edges that the segment strictly crosses.
                if (CollisionSegSeg(_A, _B, _LastPosition, _CurrentPosition))
                {
                    _ToSlice = true;
                }
                else if (!_ToSlice && CollisionSegSeg(_B, _C, _LastPosition, _CurrentPosition))
                {
                    _ToSlice = true;
                }
                else if (!_ToSlice && CollisionSegSeg(_C, _D, _LastPosition, _CurrentPosition))
                {
                    _ToSlice = true;
                }
                else if (!_ToSlice && CollisionSegSeg(_D, _A, _LastPosition, _CurrentPosition))
                {
                    _ToSlice = true;
                }

                if (_ToSlice)
                {
                    Slice(sliceData, _FingerPosition);
                }
                else
                {
                    // No crossing, so the stroke arms and a later entry will cut.
                    sliceData.CanSlice = true;
                }
            }
            else if (!_Bounds.Contains(_CurrentPosition) && !_BoundsTh.Contains(_CurrentPosition))
            {
                // Reached when the previous point was inside and the current one is outside; the
                // stroke arms only if the point is also clear of Threshold.
                sliceData.CanSlice = true;
            }

        }
        
        else if (phase == ContinuousGesturePhase.Ended)
        {
            DeactiveTrail();
        }

        // Stored in every phase, so the press point becomes the segment start for the first
        // Updated frame.
        sliceData.LastPosition = _FingerPosition;
    }

    void Slice(SliceData _SliceData, Vector2 _FingerPosition)
    {
        // Without permission, nothing changes and CanSlice keeps its value.
        if (!manager.CanDoAction(DrawGameplayManager.GesturesNames.Slice))
            return;

        manager.DeactiveHand();

        // Disarms, so the finger must be seen outside again before the next cut.
        sliceData.CanSlice = false;
        
        OnSlice(_FingerPosition);

        manager.OnSlice();
    }

    /// <summary>
    /// Uses the signs of the cross products AB×AP and AB×AO: a negative product means O and P lie
    /// strictly on opposite sides of line AB, and a zero counts as no hit. For example, A(0,0),
    /// B(2,0), O(1,-1), P(1,1) gives 2 × -2 = -4, so the result is true.
    /// </summary>
    bool CollisionLineSegment(Vector2 A, Vector2 B, Vector2 O, Vector2 P)
    {
        Vector2 AB = new Vector2();
        Vector2 AP = new Vector2();
        Vector2 AO = new Vector2();

        AB.x = B.x - A.x;
        AB.y = B.y - A.y;

        AP.x = P.x - A.x;
        AP.y = P.y - A.y;

        AO.x = O.x - A.x;
        AO.y = O.y - A.y;

        float _Value_1 = (AB.x * AP.y - AB.y * AP.x);
        float _Value_2 = (AB.x * AO.y - AB.y * AO.x);

        if (_Value_1 * _Value_2 < 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The segments cross only if each one's ends straddle the other's line, so touching or
    /// collinear segments return false.
    /// </summary>
    bool CollisionSegSeg(Vector2 A, Vector2 B, Vector2 O, Vector2 P)
    {
        if (!CollisionLineSegment(A, B, O, P))
        {
            return false;
        }
        if (!CollisionLineSegment(O, P, A, B))
        {
            return false;
        }

        return true;
    }
}
