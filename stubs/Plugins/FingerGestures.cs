// Stand-in for the FingerGestures 3.x input plug-in (global namespace): plain state; gestures are raised only if something sends them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    [Flags]
    public enum SwipeDirection
    {
        None = 0,
        Right = 1,
        Left = 2,
        Up = 4,
        Down = 8,
        UpperLeftDiagonal = 16,
        UpperRightDiagonal = 32,
        LowerRightDiagonal = 64,
        LowerLeftDiagonal = 128
    }

    private static FingerGestures instance;

    // The scene's FingerGestures object; one persistent object is made when none exists.
    public static FingerGestures Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("FingerGestures");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<FingerGestures>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null) instance = this;
    }
}

public enum GestureRecognitionState
{
    Ready,
    Started,
    InProgress,
    Failed,
    Ended
}

public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended
}

public class Gesture
{
    public GestureRecognitionState State { get; set; }

    public static implicit operator bool(Gesture gesture)
    {
        return (object)gesture != null;
    }
}

public class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; set; }
}

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove { get; set; }
}

public class SwipeGesture : Gesture
{
    public FingerGestures.SwipeDirection Direction { get; set; }
}

public class GestureRecognizer : MonoBehaviour
{
}

// Would send OnDrag(DragGesture) to its object while a finger drags; there are no fingers here.
public class DragRecognizer : GestureRecognizer
{
}

public class PointCloudGestureTemplate : ScriptableObject
{
    public List<Vector2> points = new List<Vector2>();

    public int PointCount { get { return points.Count; } }

    public Vector2 GetPosition(int pointIndex)
    {
        return points[pointIndex];
    }
}
