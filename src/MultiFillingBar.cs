/*
 * Splits one 0–1 fill value across stacked images, each clipped at its own cap, and maps the value
 * to a category index and value. Start shows each bar at its cap, then Update shows each at the
 * smaller of its cap and fillAmount. fillingCap needs an entry per bar, and categoryValues one per
 * cap.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MultiFillingBar : MonoBehaviour {
    #region Public Vars

    public float[] fillingCap;
    public Image[] fillBars;
    public float[] categoryValues;

    #endregion

    #region Private Vars

    [Range(0, 1)] public float fillAmount;
    public float CategoryValue {
        get { return GetCategoryValueAt(fillAmount); }
    }

    public int Category {
        get { return GetCategoryAt(fillAmount); }
    }

    #endregion

    void Start() {
        for (int i = 0; i < fillBars.Length; ++i) {
            fillBars[i].fillAmount = fillingCap[i];
        }
    }
	
    private void Update() {
        for (int i = 0; i < fillBars.Length; ++i) {
            fillBars[i].fillAmount = fillingCap[i] <= fillAmount ? fillingCap[i] : fillAmount;
        }
    }

    /***
     * Gets category value at given filling amount.
     * */
    public float GetCategoryValueAt(float fillingValue) {
        return categoryValues[GetCategoryAt(fillingValue)];
    }

    /***
     * Gets category at given filling amount.
     * */
    public int GetCategoryAt(float fillingValue) {
        // Keeps the lowest index whose cap reaches the value, or 0 if none does; e.g., caps 0.3,
        // 0.6, 1.0 and value 0.5 give 1.
        int category = 0;
        for (int i = fillingCap.Length - 1; i >= 0; --i) {
            if (fillingCap[i] >= fillingValue) {
                category = i;
            }
        }

        return category;
    }
}
