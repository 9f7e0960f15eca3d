/*
 * Curse effect placed at a named bone of the target's Spine skeleton plus an offset, and bound to
 * that target.
 */
using UnityEngine;

public class Curse : FXTarget
{
	public void Init(Fighterz target, string boneName, Vector3 position)
	{
		base.transform.position = target.GetComponent<Spine.Unity.SkeletonUtility>().GetBoneTransform(boneName).position + position;
		this.target = target;
	}
}
