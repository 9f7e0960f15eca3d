/*
 * Helpers called from animation: LaunchParticle spawns the prefab at a given index and skips
 * indexes out of range, LaunchAnim fires an animator trigger, and HideFighterz moves the manager's
 * fighter to x = 40 while keeping its y and z.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public class Invocation : MonoBehaviour
{
    public GameObject[] particles;

    public Animator animator;

	public Invocation()
	{
		
	}

	public virtual void LaunchParticle(int index)
	{
        if (particles.Length > 0 && index >= 0 && index < particles.Length)
            Instantiate(particles[index]);
	}

	public virtual void LaunchAnim (string trigger)
	{
        animator.SetTrigger(trigger);
	}

    public void HideFighterz()
    {
        InvocationManager.instance.fighterz.transform.position = new Vector3(40, InvocationManager.instance.fighterz.transform.position.y, InvocationManager.instance.fighterz.transform.position.z);
    }
}
