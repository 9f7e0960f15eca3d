/*
 * Moves this object in the XY plane from drag gestures, then keeps it drifting along the last drag
 * direction with decaying speed after the finger lifts. OnDrag stores the latest gesture, and
 * Update reads its state each frame. Each step is clamped to the bounds of an optional box
 * collider. While a drag is in progress, the listed buttons are made non-interactable, and they
 * are re-enabled when the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(DragRecognizer))]
public class MainMenuIslandsMovement : MonoBehaviour
{
    public float            velocityFactor = 1.0f;
    public float            inertiaFactor = 1.0f;
    public float            inertiaDamping = 1.0f;
    public BoxCollider      constrains;

    /// <summary>
    /// Stays null until the first OnDrag, and is set back to null when the tutorial blocks
    /// movement; while null, MovementUpdate does nothing, so any inertia in progress also freezes.
    /// </summary>
    private DragGesture     _gesture = null;
    private float           _velocity = 0f;
    private bool            _applyInertia = false;
    private Vector3         _lastDirection = Vector3.zero;
    public bool             inverseAxis = false;
    public Button[]         buttons;

    /// Update this instance.
    void    Update()
    {
        MovementUpdate();
    }

    /// Movement manager with inertia
    void    MovementUpdate()
    {
        if (_gesture)
        {
            float delta_time = Time.deltaTime;
            Vector3 position = transform.position;
            Vector3 direction = new Vector3(_gesture.DeltaMove.x, _gesture.DeltaMove.y, 0f);

            if (inverseAxis)
                direction *= -1;
            if (_gesture.State == GestureRecognitionState.InProgress)
            {
                // Drag speed is scaled by delta time, so the same DeltaMove covers the same
                // distance whatever the frame rate.
                position += (direction * velocityFactor * delta_time);
                position = ConstrainToMoveArea(position);
                // The drag's magnitude becomes the starting inertia speed, and its normalized
                // direction is kept for the drift after release.
                _velocity = direction.magnitude * inertiaFactor;
                _lastDirection = direction.normalized;
            }
            else
            {
                // Inertia starts when the gesture ends or fails, and is cancelled when a new
                // gesture starts, so a fresh touch stops the drift.
                if (_gesture.State == GestureRecognitionState.Ended ||
                    _gesture.State == GestureRecognitionState.Failed)
                    _applyInertia = true;
                else if (_gesture.State == GestureRecognitionState.Started)
                    _applyInertia = false;
            }
            if (_applyInertia)
            {
                // Each frame the drift moves by speed = _velocity * dt, then loses speed *
                // inertiaDamping; for example, velocity 10, dt 0.02 and damping 1 give a step of
                // 0.2 and leave a velocity of 9.8.
                float speed = _velocity * delta_time;
                position += (_lastDirection * speed);
                position = ConstrainToMoveArea(position);
                _velocity -= speed * inertiaDamping;

                // StopMovement sets _velocity to 0, so on the next frame this check clears the
                // inertia flag.
                if (_velocity <= 0f)
                    _applyInertia = false;
            }
            transform.position = position;
        }
    }

    /// Ons the drag.
    /// <param name="_Gesture">_ gesture.</param>
    void    OnDrag(DragGesture _Gesture)
    {
        // When the tutorial blocks movement, the gesture is dropped entirely, which stops both
        // dragging and inertia.
        if (TutorialManager.TutorialQuestion("BlockIslandMovement") == true)
        {
            _gesture = null;
            return;
        }
        _gesture = _Gesture;
        // The gesture is already stored at this point, so the islands still move, but the button
        // states are left as they were.
        if (TutorialManager.TutorialQuestion("BlockIslandsInteractibility") == true)
            return;
        if (_gesture.Phase == ContinuousGesturePhase.Ended)
        {
            for (int it = 0; it < buttons.Length; it++)
                buttons[it].interactable = true;
        }
        else
        {
            for (int it = 0; it < buttons.Length; it++)
                buttons[it].interactable = false;
        }
    }

    /// Constrains to move area.
    /// <returns>The to move area.</returns>
    /// <param name="_Position">_ position.</param>
    public Vector3    ConstrainToMoveArea(Vector3 _Position)
    {
        // Without a collider the position is returned unchanged; with one, each axis is clamped on
        // its own to the collider's world-space bounds.
        if (constrains)
        {
            Vector3 min = constrains.bounds.min;
            Vector3 max = constrains.bounds.max;

            _Position.x = Mathf.Clamp(_Position.x, min.x, max.x);
            _Position.y = Mathf.Clamp(_Position.y, min.y, max.y);
            _Position.z = Mathf.Clamp(_Position.z, min.z, max.z);
        }
        return (_Position);
    }

    /// Stops the movement.
    public void     StopMovement()
    {
        // _applyInertia is left as it is; a zero velocity makes the next MovementUpdate move by
        // nothing and then clear the flag.
        _velocity = 0f;
        _lastDirection = Vector3.zero;
    }
}
