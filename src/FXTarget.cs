/*
 * Base component for effects that keep the Fighterz they act on; CorpToCorp and Curse read or set
 * it.
 */
using UnityEngine;

public class FXTarget : MonoBehaviour
{
	public Fighterz target;
}
