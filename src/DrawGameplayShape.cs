/*
 * Recognises laps traced around originPoint. A press records the start direction and gives each
 * relay point a perpendicular. While the pointer is held and the manager allows Shape input,
 * Update samples the mouse in world space and marks each relay once the path crosses the ray
 * toward it. Each newly passed relay adds how close the path was to the ideal radius at that
 * moment. When all relays are passed and the start ray is crossed again, the mean goes to
 * manager.OnShapeTraced and the relays restart for the next lap, while particles, a trail and the
 * circle sprite's color give feedback.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DrawGameplayShape : DrawGameplayObject, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// prime is the relay's direction from originPoint turned 90 degrees and is used to detect the
    /// path crossing that direction; isPassed stays true until ResetRelays.
    /// </summary>
    [System.Serializable]
    public struct RelayPoint
    {
        public Transform transform;
        public float angleFromStart;
        public bool isPassed;
        public Vector2 prime;
    }

    public PointCloudGestureTemplate template;
    public LineRenderer lineRenderer;
    public DrawGameplayManager manager;

    private bool _isContructed;

    [Header("FX")]
    public ParticleSystem fx;
    public TrailRenderer trail;
    private bool _isFxPlaying;
    public SpriteRenderer circleSprite;
    public Transform originPoint;

    private bool isTracing = false;

    /// <summary>
    /// Squared distance from originPoint to the first relay, taken as the ideal radius;
    /// distanceAccepted and distanceMinFromOrigin are compared in the same squared units.
    /// </summary>
    private float distancePerfect;
    public float distanceAccepted;
    /// <summary>
    /// Sum of the ratioPerfect values earned by relays this lap; it is divided by the relay count
    /// when the lap completes.
    /// </summary>
    private float distanceSum;

    [Header("Tracing")]
    private Vector2 lastPosition = Vector2.zero;
    private Vector2 currentPosition = Vector2.zero;
    private Vector2 startPosition = Vector2.zero;
    private Vector2 startPositionPrime = Vector2.zero;

    public RelayPoint[] relayPoints = new RelayPoint[0];
    public float distanceMinFromOrigin = 1f;

    /// <summary>
    /// Lays out the line renderer from the template points scaled by 6, once per object.
    /// </summary>
    public void Construct()
    {
        if (_isContructed)
            return;

        lineRenderer.SetVertexCount(template.PointCount);

        for (int i = 0; i < template.PointCount; ++i)
        {
            lineRenderer.SetPosition(i, (Vector3)(template.GetPosition(i) * 6));
        }

        _isContructed = true;
    }

    /// <summary>
    /// The flag keeps the particles from restarting every frame, and clearing the trail drops
    /// points left from an earlier stroke.
    /// </summary>
    public void ActiveFX()
    {
        if (!_isFxPlaying)
        {
            fx.Play();
			trail.Clear();
            _isFxPlaying = true;
        }
    }

    public void DeactiveFX()
    {
		fx.Stop();
        _isFxPlaying = false;
    }

    /// <summary>
    /// Also runs from OnDisable, so switching the recognizer off ends any stroke and stops the
    /// particles.
    /// </summary>
    public void Reset()
    {
        trail.sortingLayerName = "DrawGames";
        trail.sortingOrder = 2;

        DeactiveFX();
        isTracing = false;
    }

    void OnDisable()
    {
        Reset();
    }

    /// <summary>
    /// Sampling only happens while the press is held and Shape input is allowed; otherwise
    /// positions keep their last values. FX start once input becomes allowed, such as after the
    /// intro unfreezes time, and then follow the last sampled point.
    /// </summary>
    void Update()
    {
        if (!isTracing)
        {
            DeactiveFX();
            circleSprite.color = Color.white;
        }

        if (isTracing)
        {
            bool isAuthorized = manager.CanDoAction(DrawGameplayManager.GesturesNames.Shape);
            if (isAuthorized)
            {
                UpdateTracing();
            }

            if (_isFxPlaying)
            {
                fx.transform.position = currentPosition;
                trail.transform.position = currentPosition;
            }
            else
            {
                if (!isAuthorized)
                {
                    DeactiveFX();
                }
                else
                {
                    ActiveFX();
                }
            }
        }
    }

    public void OnTraceFinished()
    {
    }

    private void UpdateTracing()
    {
        lastPosition = currentPosition;
        // lastPosition keeps the previous sample so each relay check can tell whether the step
        // between the two samples crossed a line.
        currentPosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Vector2 originPos = originPoint.position;
        float distanceFromOrigin = Vector2.SqrMagnitude(originPos - currentPosition);

        // With an ideal squared radius of 4 and the pointer at radius 1.5 (2.25), the deviation is
        // 1.75; with distanceAccepted 0.5 the ratio is about 0.29. Any deviation up to
        // distanceAccepted gives 1, and the tint below fades from white toward red as the ratio
        // drops.
        float distanceFromPerfect = Mathf.Abs(distancePerfect - distanceFromOrigin);
        float ratioPerfect = Mathf.Clamp01(distanceAccepted / distanceFromPerfect);

        CheckAllRelays(distanceFromOrigin, ratioPerfect);

        // Being too close to originPoint shows solid red, and in CheckAllRelays a relay passed
        // there earns nothing.
        if (distanceFromOrigin < distanceMinFromOrigin)
        {
            circleSprite.color = Color.red;
        }
        else
        {
            circleSprite.color = new Color(1f, ratioPerfect, ratioPerfect, 1f);
        }

        if (IsCircleCompleted())
        {
            float averageDistance = (distanceSum / relayPoints.Length);
            manager.OnShapeTraced(averageDistance);
            // Re-running the check after the reset lets a relay crossed on this same sample count
            // toward the next lap.
            ResetRelays();
            CheckAllRelays(distanceFromOrigin, ratioPerfect);
        }
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!manager.CanDoAction(DrawGameplayManager.GesturesNames.Shape))
        {
            DeactiveFX();
        }
        else
        {
            ActiveFX();
        }

        // Start direction relative to originPoint; the line along it, through its 90-degree turn,
        // is what later closes a lap.
        startPosition = (Vector2)Camera.main.ScreenToWorldPoint(eventData.position) - (Vector2)originPoint.position;
        startPositionPrime = startPosition;
        RotateVector(ref startPositionPrime, 90);

        ResetRelays();
        InitRelays();

        circleSprite.color = Color.white;
        isTracing = true;
    }

    /// <summary>
    /// Lifting the pointer drops the lap in progress; the next press resets all relays.
    /// </summary>
    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        isTracing = false;
        DeactiveFX();
    }

    /// <summary>
    /// Relay vectors are taken relative to originPoint at press time, and relay 0 also sets
    /// distancePerfect.
    /// </summary>
    private void InitRelays()
    {
        Vector2 relayPosition = Vector2.zero;
        for (int i = 0; i < relayPoints.Length; ++i)
        {
            relayPosition = relayPoints[i].transform.position - originPoint.position;
            relayPoints[i].isPassed = false;
            relayPoints[i].angleFromStart = Get360Angle(startPosition, relayPosition);
            relayPoints[i].prime = relayPosition;
            RotateVector(ref relayPoints[i].prime, 90);
        }

        if (relayPoints.Length > 0)
        {
            distancePerfect = Vector2.SqrMagnitude(originPoint.position - relayPoints[0].transform.position);
        }

        distanceSum = 0;
    }

    private void ResetRelays()
    {
        for (int i = 0; i < relayPoints.Length; ++i)
        {
            relayPoints[i].isPassed = false;
        }

        distanceSum = 0;
    }

    /// <summary>
    /// Adds ratioPerfect once per relay, on the sample where it first becomes passed. A relay
    /// passed too close to originPoint still counts as passed but adds 0, which pulls the lap
    /// average down.
    /// </summary>
    private void CheckAllRelays(float distanceFromOrigin, float ratioPerfect)
    {
        bool prevRelayPassed = false;
        bool isRelayPassed = false;
        for (int i = 0; i < relayPoints.Length; ++i)
        {
            prevRelayPassed = relayPoints[i].isPassed;
            isRelayPassed = CheckRelay(i);

            // 1st run passes condition
            if (!prevRelayPassed && isRelayPassed)
            {
                // 2nd condition check distance
                if (distanceFromOrigin >= distanceMinFromOrigin)
                {
                    distanceSum += ratioPerfect;
                }
            }
        }
    }

    /// <summary>
    /// Passes when the step from the last to the current sample crosses the line along the relay
    /// direction, either way round, with the current sample on the relay's side. For a relay at
    /// (1,0), moving from (1,-0.1) to (1,0.1) passes, while the same move at x = -1 does not.
    /// </summary>
    private bool CheckRelay(int IndexRelay)
    {
        bool passRelay = false;

        Vector2 originPos = originPoint.position;
        Vector2 relayPosition = relayPoints[IndexRelay].transform.position - originPoint.position;
        float dotRelayEnd = Vector2.Dot(relayPosition, currentPosition - originPos);
        float dotPrimeEnd = Vector2.Dot(relayPoints[IndexRelay].prime, currentPosition - originPos);

        float dotPrimePrev = Vector2.Dot(relayPoints[IndexRelay].prime, lastPosition - originPos);

        if (dotRelayEnd >= 0)
        {
            if (dotPrimeEnd >= 0 && dotPrimePrev <= 0)
            {
                passRelay = true;
            }
            else if (dotPrimeEnd <= 0 && dotPrimePrev >= 0)
            {
                passRelay = true;
            }
        }

        // The |= keeps a relay passed for the rest of the lap even when later samples no longer
        // cross it.
        relayPoints[IndexRelay].isPassed |= passRelay;

        return relayPoints[IndexRelay].isPassed;
    }

    /// <summary>
    /// Same crossing test as CheckRelay against the start direction; it is only true on the sample
    /// that makes the crossing.
    /// </summary>
    private bool CheckStartPosition()
    {
        Vector2 originPos = originPoint.position;
        float dotRelayEnd = Vector2.Dot(startPosition, currentPosition - originPos);
        float dotPrimeEnd = Vector2.Dot(startPositionPrime, currentPosition - originPos);

        float dotPrimePrev = Vector2.Dot(startPositionPrime, lastPosition - originPos);

        if (dotRelayEnd >= 0)
        {
            if (dotPrimeEnd >= 0 && dotPrimePrev <= 0)
            {
                return true;
            }
            else if (dotPrimeEnd <= 0 && dotPrimePrev >= 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Every relay must be passed before the start ray counts, so lingering near the start does
    /// nothing until a full lap is done.
    /// </summary>
    private bool IsCircleCompleted()
    {
        for (int i = 0; i < relayPoints.Length; ++i)
        {
            if (relayPoints[i].isPassed == false)
                return false;
        }

        return CheckStartPosition();
    }

    /// <summary>
    /// Counterclockwise angle from A to B in 0..360; a DeltaAngle of -90 becomes 180 + 90 = 270.
    /// </summary>
    private float Get360Angle(Vector2 A, Vector2 B)
    {
        float angleA = Mathf.Atan2(A.y, A.x) * Mathf.Rad2Deg;
        float angleB = Mathf.Atan2(B.y, B.x) * Mathf.Rad2Deg;

        float angle = Mathf.DeltaAngle(angleA, angleB);

        if (angle < 0)
            angle = 180 + (180 - Mathf.Abs(angle));

        return angle;
    }

    private float GetSignedAngle(Vector2 A, Vector2 B)
    {
        float angleA = Mathf.Atan2(A.y, A.x) * Mathf.Rad2Deg;
        float angleB = Mathf.Atan2(B.y, B.x) * Mathf.Rad2Deg;

        return Mathf.DeltaAngle(angleA, angleB);
    }

    /// <summary>
    /// Counterclockwise rotation by angle degrees; at 90 it turns (x, y) into (-y, x), up to float
    /// rounding.
    /// </summary>
    private void RotateVector(ref Vector2 vector, float angle)
    {
        float alpha = Mathf.Deg2Rad * angle;
        float cosAlpha = Mathf.Cos(alpha);
        float sinAlpha = Mathf.Sin(alpha);

        float x = vector.x;
        float y = vector.y;

        vector.x = x * cosAlpha - y * sinAlpha;
        vector.y = x * sinAlpha + y * cosAlpha;
    }

}
