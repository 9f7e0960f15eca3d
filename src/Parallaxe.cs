/*
 * Moves a list of background planes by a fraction of this object's movement each frame. Update
 * compares the position with lastPosition, shifts each assigned plane by the x/y change times that
 * plane's distance / 100, then stores the new position. ParallaxePlane holds the per-plane
 * settings edited in the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ParallaxePlane
{
    #region Editor Inspector
    public Texture2D texture;
    public GameObject plane;
    public float speedPercent;
    public int planeSize;
	public float distance;

	public float speed = 1.0f;
    #endregion
}

public class ParallaxeCodeBehind : MonoBehaviour {

    public enum ParallaxeMode
    {
        Custom,
        Ascendant,
        Descendant,
        FirstLast100,
        All100,
        All0
    }

    #region Editor Inspector
    public int distance = 5;
    public int nbScreen = 2;
    public List<ParallaxePlane> parallaxePlanes = new List<ParallaxePlane>();
    public List<GameObject> planes = new List<GameObject>();
    public List<Texture2D> textures = new List<Texture2D>();
    public float speed = 1.0f;
    public List<float> speeds = new List<float>();

    public ParallaxeMode mode = ParallaxeMode.Descendant;
    #endregion

    #region Private Tools
    public int countOfPlane;
    public int countOfPlaneTmp;

    public float screenWidth;
    public float screenHeight;

    public float planeHeight;
    public float planeWidth;
    #endregion

    public Vector3 lastPosition;

    public bool limit;

    // Use this for initialization
    void Start ()
    {
        lastPosition = this.transform.position;
    }
	
	// Update is called once per frame
	void Update ()
    {
		if(lastPosition != this.transform.position)
        {
            for (int i = 0; i < parallaxePlanes.Count; i++)
            {
                if (parallaxePlanes[i].plane != null)
                {
                    // z is dropped so planes keep their depth. With distance 50, a 0.2 x move
                    // shifts the plane 0.1; distance 100 moves it with this object and 0 leaves it
                    // still.
                    Vector3 delta = this.transform.position - lastPosition;
                    delta.z = 0;
                    Vector3 velocite = new Vector3(delta.x * (parallaxePlanes[i].distance / 100), delta.y * (parallaxePlanes[i].distance/100), 0);
                    parallaxePlanes[i].plane.transform.position = parallaxePlanes[i].plane.transform.position +velocite;
                }
            }
			// speed holds this frame's absolute x change.
			speed = Mathf.Abs(this.transform.position.x - lastPosition.x);
            lastPosition = this.transform.position;
        }
	}
}
