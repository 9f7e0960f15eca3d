// Missing game type, written from its callers: a design curve asset (the volume slider to decibel curve), data/FloatCurve.json.
using UnityEngine;

public class FloatCurve : ScriptableObject
{
	public AnimationCurve curve = new AnimationCurve();
}
