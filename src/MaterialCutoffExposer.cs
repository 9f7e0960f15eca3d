using UnityEngine;

public class MaterialCutoffExposer : MonoBehaviour
{
    public float cutoffMaterialValue;
    private Material _sharedMat;

	// Use this for initialization
	void Start ()
    {
        // sharedMaterial, so the cutoff changes every renderer that uses this material.
        _sharedMat = GetComponent<Renderer>().sharedMaterial;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Set every frame so animated changes to the field take effect.
        _sharedMat.SetFloat("_Cutoff", cutoffMaterialValue);
    }
}
