/*
 * Shows a status icon whose fill image tracks the remaining duration in round slots. Duration with
 * init sets the maximum. After that, each slotEnded event from RoundSetter except the first lowers
 * the duration by one, and every change starts a half-second animation of durationImg toward 1
 * minus duration over maximum. After Disable, the next Duration call forces the fill to full and
 * then deactivates the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStateInfo : MonoBehaviour, ITooltipValue {
    #region Public Content

    public Image image;
    public Image durationImg;

    #endregion

    #region Private Content

    private StateType _stateType;
    private string _tooltip;
    private int _duration;
    private int _lastMaxDuration;
    private bool _first;
    private bool _disable;
    private float _currentAnimationTime = -1;
    private const float animateStateTime = 0.5f;

    #endregion

    #region Get Set

    public string TooltipStringValue {
        get { return _tooltip.Replace("%duration%", _duration.ToSpaceString()); }
        set { _tooltip = value; }
    }

    #endregion

    #region Duration

    public int Duration() {
        return _duration;
    }

    public void Duration(int duration, bool init = false) {
        _duration = duration;

        if (init) {
            _lastMaxDuration = _duration;
            _first = true;
            _disable = false;
            durationImg.fillAmount = 0;
        }

        if ((_lastMaxDuration > 0) || _disable) {
            _currentAnimationTime = animateStateTime;
            if (_disable) {
                _lastMaxDuration = 1;
                _duration = 0;
            }
        }
    }

    public void Disable() {
        _disable = true;
    }

    #endregion

    #region Unity Functions

    private void Update() {
        // t runs down from 0.5 to 0, so the fill starts halfway between the previous and the new
        // level and settles on the new one; e.g., maximum 4 and duration 3 move the fill from
        // 0.125 to 0.25.
        if ((_currentAnimationTime != -1) && (_lastMaxDuration != 0)) {
            durationImg.fillAmount =
                Mathf.Lerp(1 - (float) _duration / _lastMaxDuration,
                    1 - (float) (_duration + 1) / _lastMaxDuration, _currentAnimationTime);
            _currentAnimationTime -= Time.deltaTime;
            if (_currentAnimationTime < 0) {
                _currentAnimationTime = -1;
                if (_disable) {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnEnable() {
        RoundSetter.instance.slotEnded += OnSlotEnded;
    }

    private void OnSlotEnded(int slot) {
        // The slot end right after init does not count.
        if (_first == false) {
            Duration(_duration - 1);
        }

        _first = false;
    }

    private void OnDisable() {
        RoundSetter.instance.slotEnded -= OnSlotEnded;
        _first = false;
    }

    #endregion
}
