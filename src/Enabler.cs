/*
 * Switches customGameObject on or off, or its own GameObject when none is assigned; Disable and
 * Enable forward to EnableAction.
 */
using UnityEngine;

public class Enabler : MonoBehaviour
{
    public GameObject customGameObject;

    public void Disable()
    {
        EnableAction(false);
    }

    public void Enable()
    {
        EnableAction(true);
    }

    public void EnableAction(bool val)
    {
        if (customGameObject == null)
        {
            gameObject.SetActive(val);
        }
        else
        {
            customGameObject.SetActive(val);
        }
    }

}
