/*
 * On a press, if the manager allows TapTap, turns the mouse position into a world point, shows the
 * next of three reused markers there and calls manager.OnTap.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DrawGameplayTapFullscreen : DrawGameplayObject, IPointerDownHandler
{
    /// <summary>
    /// Index of the next marker in taps, cycling 0, 1, 2.
    /// </summary>
    int _currentSlice = 0;

    public DrawGameplayManager manager;
    public Transform[] taps = new Transform[3];
    float timeLastTap;

    public void Reset()
    {
        taps[0].gameObject.SetActive(false);
        taps[1].gameObject.SetActive(false);
        taps[2].gameObject.SetActive(false);

    }

    public void OnTap(Vector2 fingerPosition)
    {
        taps[_currentSlice].localPosition = fingerPosition;
        taps[_currentSlice].gameObject.SetActive(true);

        _currentSlice++;
        if (_currentSlice >= 3)
            _currentSlice = 0;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!manager.CanDoAction(DrawGameplayManager.GesturesNames.TapTap))
            return;

        float _TimeTap = Time.realtimeSinceStartup;

        // A press less than 0.016 seconds of real time after the last accepted one is ignored.
        if (_TimeTap < timeLastTap + 0.016f)
            return;

        timeLastTap = _TimeTap;

        Vector2 _FingerPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        OnTap(_FingerPosition);

        manager.OnTap();
    }
}
