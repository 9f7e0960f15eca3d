/*
 * Shows a jinrai description tooltip once a press is held longer than delay seconds. Pointer-down
 * starts the timer. Update adds frame time while pressed and, once the timer passes delay,
 * reparents, resets and fills the tooltip panel every frame. Pointer-up resets the timer and hides
 * the panel. Update does nothing until SetLinkedJinrai has supplied a jinrai.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PhasePre0TooltipTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private PhasePre0JinraisSelection.JinraiInfo _linkedJinrai;
    private float _timerPressed = 0;
    private bool _isPressed;
    private bool _hasBeenAssigned;
    public RectTransform tooltipAnchor;
    public RectTransform tooltipParent;
    public Text tooltipText;
    public float delay = 0.5f;

    void Update()
    {
        if (!_hasBeenAssigned)
            return;

        if (_isPressed)
            _timerPressed += Time.deltaTime;

        // With the default delay of 0.5, a press held past half a second shows the tooltip;
        // positioning and text are reapplied every frame while the press lasts.
        if (_timerPressed > delay)
        {
            tooltipParent.gameObject.SetActive(true);
            tooltipParent.SetParent(tooltipAnchor);
            tooltipParent.localScale = Vector3.one;
            tooltipParent.localPosition = Vector3.zero;

            tooltipText.text = _linkedJinrai.description;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isPressed = true;
        _timerPressed = 0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _isPressed = false;
        _timerPressed = 0f;
        tooltipParent.gameObject.SetActive(false);
    }

    public void SetLinkedJinrai(PhasePre0JinraisSelection.JinraiInfo jinrai)
    {
        _linkedJinrai = jinrai;
        _hasBeenAssigned = true;
    }
}
