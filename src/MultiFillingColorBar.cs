/*
 * Drives images from one clamped 0–1 fill value, optionally tinting them by the cap band the value
 * falls in, and maps the value to a category value. Start sorts the caps. GetCategoryAt gives the
 * band and GetCategoryPercent the position inside it, and both the value lookup and the color
 * lookup use these two. Update writes fill and color to every bar each frame. colorSwaps and
 * categoryValues are indexed by band, so each needs one entry per cap.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MultiFillingColorBar : MonoBehaviour {
    public float FillAmount {
        get { return fillAmount; }
        // Values written through the property are clamped to 0–1; the inspector Range on the field
        // limits editor edits the same way.
        set {
            fillAmount = value;
            if (fillAmount < 0) {
                fillAmount = 0;
            } else if (fillAmount > 1) {
                fillAmount = 1;
            }
        }
    }

    #region Public Vars

    public Image[] fillBars;
    public float[] fillingCap;
    public float[] categoryValues;
    public bool linearCategoryValues;

    public Color[] colorSwaps;
    public bool useColor;

    public GameObject helperPrefab;

    #endregion

    #region Private Vars

    public float CategoryValue {
        get { return GetCategoryValueAt(fillAmount); }
    }
    
    public float MinCategoryValue {
        get { return categoryValues.Min(); }
    }
    public float MaxCategoryValue {
        get { return categoryValues.Max(); }
    }

    public int Category {
        get { return GetCategoryAt(fillAmount); }
    }

    private RectTransform[] _categoryHelpers;

    [SerializeField] [Range(0, 1)] private float fillAmount;

    private float _barWidth;

    #endregion

    public bool displayHelper;

    void Start() {
        // Sort fillingCap
        fillingCap = fillingCap.OrderBy(f => f).ToArray();

        for (int i = 0; i < fillBars.Length; ++i) {
            fillBars[i].fillAmount = fillAmount;
            if (useColor) {
                fillBars[i].color = colorSwaps[GetCategoryAt(fillAmount)];
            }
        }
    }

    private void Update() {
        for (int i = 0; i < fillBars.Length; ++i) {
            if (useColor) {
                fillBars[i].color = GetColorAt(fillAmount);
            }

            fillBars[i].fillAmount = fillAmount;
        }
    }

    /***
     * Gets category value at given filling amount.
     * */
    public float GetCategoryValueAt(float fillValue) {
        int category = GetCategoryAt(fillValue);
        return linearCategoryValues
            ? GetLinearCategoryValueAt(fillValue, category)
            : categoryValues[category];
    }

    /// <summary>
    /// In linear mode, band 0 ramps from 0 to its own value and later bands ramp from the previous
    /// value to their own. E.g., caps 0.5 and 1 with values 10 and 30 at fill 0.75 give band 1,
    /// percent 0.5, result 20.
    /// </summary>
    private float GetLinearCategoryValueAt(float fillValue, int category) {
        float categoryValue = 0;
        float percentage = GetCategoryPercent(fillValue, category);
        
        if (category == 0) {
            categoryValue = categoryValues[category] * percentage;
        } else {
            categoryValue = ((categoryValues[category] - categoryValues[category - 1]) * percentage) + categoryValues[category - 1];
        }
        
        return categoryValue;
    }

    /***
     * Gets category at given filling amount.
     * */

    public int GetCategoryAt(float fillingValue) {
        int category = 0;
        for (int i = fillingCap.Length - 1; i >= 0; --i) {
            if (fillingCap[i] >= fillingValue) {
                category = i;
            }
        }

        return category;
    }

    private float GetCategoryPercent(float fillValue, int category) {
        // The band starts at the previous cap, or at 0 for band 0, so the result is 0 at the band
        // start and 1 at its cap.
        float startValue = category == 0 ? 0 : fillingCap[category - 1];
        return (fillValue - startValue) / (fillingCap[category] - startValue);
    }

    /***
     * Gets the color at given filling amount.
     * Linear swaps the colors.
     * */
    public Color GetColorAt(float fillValue) {
        Color c = Color.white;
        int category = GetCategoryAt(fillValue);

        float percentage = GetCategoryPercent(fillValue, category);

        // The upper half of a band blends toward the next color with weight 0 to 0.5, and the
        // lower half blends from the previous color with weight 0.5 to 1. So a value exactly at a
        // cap and one just past it both give the even mix of the two colors. The first and last
        // bands keep their own color on their outer half.
        if (percentage >= 0.5f) {
            if (category == fillingCap.Length - 1) // Maximum Category
            {
                c = colorSwaps[category];
            } else // Default
            {
                c = Color.Lerp(colorSwaps[category], colorSwaps[category + 1], percentage - 0.5f);
            }
        } else
        {
            if (category == 0) {
                c = colorSwaps[category];
            } else {
                c = Color.Lerp(colorSwaps[category - 1], colorSwaps[category], percentage + 0.5f);
            }
        }

        return c;
    }

    public struct FillingValues {
        public int category;
        public float categoryValue;
        public float minCategoryValue;
        public float maxCategoryValue;
        public float fillingValue;
    }
}
