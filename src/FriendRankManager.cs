using UnityEngine;

/// <summary>
/// Empty component. It holds no state and runs no per-frame logic.
/// </summary>
public class FriendRankManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
