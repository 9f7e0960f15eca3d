/*
 * Switches a set of GameObjects on or off together, or its own GameObject when the array is null,
 * and can also switch single entries by index.
 */
using UnityEngine;

public class MulitEnabler : MonoBehaviour
{
    public GameObject[] customGameObject;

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
        // A null array falls back to this GameObject, while an empty array does nothing.
        if (customGameObject == null)
        {
            gameObject.SetActive(val);
        }
        else if (customGameObject.Length > 0)
        {
            for (int i = 0; i < customGameObject.Length; ++i)
            {
                customGameObject[i].SetActive(val);
            }
        }
    }

    public void EnableID(int ID)
    {
        // Out-of-range indexes and null entries are ignored.
        if (ID < 0 || ID >= customGameObject.Length)
            return;

        if (customGameObject[ID] != null)
        {
            customGameObject[ID].SetActive(true);
        }
    }

    public void DisableID(int ID)
    {
        if (ID < 0 || ID >= customGameObject.Length)
            return;

        if (customGameObject[ID] != null)
        {
            customGameObject[ID].SetActive(false);
        }
    }
}
