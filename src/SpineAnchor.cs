/*
 * Serializable anchor: a parent bone name, a position, a spirit flag and id, and a bone selector
 * id.
 */
using UnityEngine;
using Spine.Unity;

[System.Serializable]
public class SpineAnchor : BaseC
{
    public string parentBone;
    public bool spiritAnchor;
    public int spiritId;
    public Vector3 position;
    public int boneSelectorId;
}
