// Missing game type, written from its callers: full-screen fades (flashes during fights and invocations).
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FaderIO : MonoBehaviour
{
    public enum FadeType
    {
        In,
        Out
    }

    public static FaderIO instance;

    // The full-screen image whose alpha is faded.
    public Image fader;

    void Awake()
    {
        instance = this;
    }

    /// In: the screen fades to the colour; Out: from the colour back to clear.
    public void Fade(FadeType type, Color color, float duration)
    {
        StopAllCoroutines();
        StartCoroutine(Fading(type == FadeType.In ? 0f : 1f, type == FadeType.In ? 1f : 0f, color, duration));
    }

    private IEnumerator Fading(float from, float to, Color color, float duration)
    {
        fader.enabled = true;
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            color.a = Mathf.Lerp(from, to, t / duration);
            fader.color = color;
            yield return null;
        }
        color.a = to;
        fader.color = color;
        fader.enabled = to > 0f;
    }
}
