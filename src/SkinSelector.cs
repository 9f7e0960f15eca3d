// Missing game type, written from its callers: the skin choice panel of the spirit details.
using UnityEngine;

public class SkinSelector : MonoBehaviour
{
    public void Close(bool immediate)
    {
        gameObject.SetActive(false);
    }
}
