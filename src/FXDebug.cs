/*
 * Logs the effect name every frame, with the tracked transform's x/y position and its
 * displacement.
 */
using UnityEngine;

public class FXDebug : MonoBehaviour
{
	public Transform trackerPosition;
	public string fxName = string.Empty;

	/// <summary>
	/// This is set once in Start and never updated, so the logged Velocity is the total
	/// displacement since Start.
	/// </summary>
	private Vector3 lastPosition = Vector3.zero;

	private void Start()
	{
		lastPosition = trackerPosition.position;
	}

	private void Update()
	{
		var vel = trackerPosition.position - lastPosition;
		Debug.Log("/!\\/!\\/!\\/!\\ FX " + fxName +
		          "\nPosition (x=" + trackerPosition.position.x + ", y=" + trackerPosition.position.y + ")" +
		          "\nVelocity (x=" + vel.x + ", y=" + vel.y +
		          "\nTransform = " + trackerPosition.ToString());
    }
}
