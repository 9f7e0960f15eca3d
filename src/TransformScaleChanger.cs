/*
 * Sets a RectTransform's scale to defaultScale multiplied component-wise by the canvas transform's
 * local scale, at Start and on each UpdateTransformSize call.
 */
using UnityEngine;

public class TransformScaleChanger : MonoBehaviour {

	public RectTransform canvasTransform;
	public RectTransform rectTransform;
	public Vector3 defaultScale = Vector3.one;

	void Start () 
	{
		UpdateTransformSize();
	}

	public void UpdateTransformSize()
	{
		rectTransform.localScale = Multiply( defaultScale, canvasTransform.transform.localScale);	
	}
	
	Vector3 Multiply( Vector3 V1, Vector3 V2 )
	{
		Vector3 V3;
			
		V3.x = V1.x * V2.x;
		V3.y = V1.y * V2.y;
		V3.z = V1.z * V2.z;
			
		return V3;
	}
}
