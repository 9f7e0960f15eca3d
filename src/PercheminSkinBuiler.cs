/*
 * Declares empty Start and Update callbacks on a MonoBehaviour.
 */
using UnityEngine;

public class PercheminSkinBuiler : MonoBehaviour
{	
	void Start ()
    {

	}
	
	void Update ()
    {
	
	}
}
