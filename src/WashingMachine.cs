/*
 * Puts particle objects at the current fighter's x and activates them; on disable, the first
 * camera goes back to local position (0, 0, -10).
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public class WashingMachine : MonoBehaviour
{
    public GameObject[] particles;
    public Transform firstCamera;

    void OnDisable()
    {
        firstCamera.localPosition = new Vector3(0f, 0f, -10f);
    }

    public void InstantiateCrow (int index)
    {
        // Only x follows the fighter; y and z keep their set values.
        particles[index].transform.position = new Vector3(InvocationManager.instance.fighterz.transform.position.x, particles[index].transform.position.y, particles[index].transform.position.z);
        particles[index].SetActive(true);
    }
}
