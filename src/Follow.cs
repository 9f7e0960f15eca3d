// Missing game type, written from its callers: keeps a particle on the spirit bone it was launched from.
using UnityEngine;

public class Follow : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target != null)
            transform.position = target.position;
    }
}
