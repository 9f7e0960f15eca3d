// Missing game type, written from its callers: the doki gauge of a life bar, one slot per 100 doki points.
using UnityEngine;
using UnityEngine.UI;

public class DynamicHorizontalDokiBar : MonoBehaviour
{
    public Image fill;

    private float _fillAmount;
    // Slots shown (the gauge's width follows it).
    public int nbSlot = 1;

    public float fillAmount
    {
        get { return _fillAmount; }
        set
        {
            _fillAmount = Mathf.Clamp01(value);
            if (fill != null)
                fill.fillAmount = _fillAmount;
        }
    }

    public void SetNbSlot(int nbSlot)
    {
        this.nbSlot = Mathf.Max(1, nbSlot);
    }
}
