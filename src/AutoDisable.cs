/*
 * Deactivates its own GameObject one second after every enable.
 */
using UnityEngine;

public class AutoDisable : MonoBehaviour
{
    float ttl = 1;

    void OnEnable()
    {
        Invoke("Disable", ttl);
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }
}
