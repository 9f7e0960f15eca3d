// Missing game type, written from its callers: the arrows beside a carousel; their direction is what the carousel moves by.
using UnityEngine;

public class ArrowsContentMover : MonoBehaviour
{
	public enum Direction
	{
		Left,
		Right
	}
}
