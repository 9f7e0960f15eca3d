/*
 * Each LaunchParticles call activates the next object in particles and advances iterator.
 */
using UnityEngine;

public class ParticleLauncher : MonoBehaviour {

    public GameObject[] particles;
    public int iterator = 0;

	void Start ()
    {
        
	}
	
	void Update ()
    {
	}

    public void LaunchParticles()
    {
        particles[iterator].SetActive(true);
        iterator++;
    }
}
