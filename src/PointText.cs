/*
 * Animates a popup number. Customize draws the digits, resets scale and colors and starts a timer;
 * when the timer ends, DestroyPoint unparents and hides the children and deactivates the object.
 * Meanwhile Update eases the scale toward 0.8 until the scale timer reaches 1 or destroy is set.
 * After that it drifts the rect along dirTarget while fading the images and shrinking toward 0.4.
 * Customize has to run before the fade, because it fills the image list.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PointText : MonoBehaviour {
    #region Public Var

    public float TimeAlpha {
        get { return timeAlpha; }
        set { timeAlpha = value; }
    }

    public float TimeToScale {
        get { return timeToScale; }
        set { timeToScale = value; }
    }

    public float TimeToDestroy {
        get { return timeToDestroy; }
        set { timeToDestroy = value; }
    }

    public Vector3 dirTarget;
    public float distTarget;
    public bool destroy;

    #endregion

    #region Private Var

    private Image[] _imageComponent;
    private RectTransform _pointRect;
    private float timeToDestroy = 0.8f;
    private float timeAlpha = 6;
    private float timeToScale = 10;
    private bool _init = false;
    private float _currentTime = 0;
    #endregion

    #region Unity Methods

    private void Awake() {
        _pointRect = transform.GetComponent<RectTransform>();
        destroy = false;
        _init = false;
    }

    private void OnDestroy() {
        _imageComponent = null;
        _pointRect = null;
    }

    // Update is called once per frame
    private void Update() {
        Changescale(new Vector3(0.8f, 0.8f, 1));
        if (destroy) {
            MoveToTarget(this.dirTarget, this.distTarget);
        }
    }

    #endregion

    #region Methods

    public void Changescale(Vector3 size) {
        if (_init) {
            if (!destroy) {
                // _currentTime reaches 1 after timeToScale seconds, 10 by default. That is longer
                // than the default 0.8 s DestroyPoint delay, so with default times the drift phase
                // starts only if destroy is set from outside.
                _currentTime += Time.deltaTime / timeToScale;
                transform.localScale = Vector3.Lerp(transform.localScale, size, _currentTime);
            }

            if (_currentTime >= 1) {
                destroy = true;
            }
        }
    }

    public void MoveToTarget(Vector3 direction, float distance) {
        // The target is recomputed from the current position each frame, so the rect moves at a
        // steady distance times speedMovePoint units per second rather than coming to rest.
        _pointRect.anchoredPosition3D = Vector3.Lerp(_pointRect.anchoredPosition3D,
            _pointRect.anchoredPosition3D + direction * distance, Time.deltaTime * ComboManager.Instance.speedMovePoint);
        ChangeAlpha(0f, ComboManager.Instance.speedMovePoint);
        transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(0.4f, 0.4f, 0.4f),
            Time.deltaTime * timeToScale);
    }

    public IEnumerator DestroyPoint() {
        yield return new WaitForSeconds(timeToDestroy);
        Transform child = null;
        int count = transform.childCount;
        for (int i = 0; i < count; i++) {
            // Index 0 every time, because unparenting a child shifts the remaining children down.
            child = transform.GetChild(0);
            child.SetParent(null, false);
            child.gameObject.SetActive(false);
        }

        _init = false;
        gameObject.SetActive(false);
    }

    public void ChangeAlpha(float alphaValue, float speed) {
        for (int j = 0; j < _imageComponent.Length; j++) {
            _imageComponent[j].color = Color.Lerp(_imageComponent[j].color,
                _imageComponent[j].color.SetAlpha(alphaValue), Time.deltaTime * speed);
        }
    }

    public void Customize(UINumbers uiNumberTool, int points) {
        uiNumberTool.DisplayNumbers(Mathf.Abs(points), _pointRect);
        _imageComponent = this.GetComponentsInChildren<Image>();
        StartCoroutine(DestroyPoint());
        destroy = false;
        transform.localScale = Vector3.one;
        for (int j = 0; j < _imageComponent.Length; j++) {
            _imageComponent[j].color = Color.white;
        }

        // As last sibling it draws on top of the other UI siblings.
        _pointRect.SetAsLastSibling();
        _currentTime = 0;
        _init = true;
    }
    #endregion

}
