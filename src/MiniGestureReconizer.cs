/*
 * Scrolls this object along x with one pointer: a held drag moves it against the pointer, after
 * release it glides by the last drag step, and while idle it is pulled toward the x of any magnet
 * in reach. Update runs these in that order each frame and then clamps x to limitLeft..limitRight.
 * The fields move, magnetic, start, end and _slerpTime carry state between frames, and Escape
 * quits the application.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniGestureReconizer : MonoBehaviour {

    Vector3 delta;

    public bool move;
    public float speed;

    public float timeDraggedStart;
    public float timeDraggedStop;

    public Vector3 start;
    public Vector3 end;

    public float velocity;

    public List<GameObject> magnets;
    public bool magnetic;

    public float limitLeft;
    public float limitRight;

    public float maxMagnetDist;
    public float scaleMagnetTime;
    /// <summary>
    /// Pull factor that grows each frame a magnet is in reach and resets to 0 on drag; Slerp clamps
    /// it, so once it reaches 1 the object lands on the magnet.
    /// </summary>
    float _slerpTime;

    // Use this for initialization
    void Awake () {
        _slerpTime = 0.0f;

        Input.multiTouchEnabled = false;
    }
	
	void Start () {

	}

	// Update is called once per frame
	void Update ()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        for (int i = 0; i < magnets.Count; i++)
        {
            if (!move)
            {
                // Both points share y and z, so this is the x gap alone; a gap between 0.01 and
                // maxMagnetDist starts the pull.
                if (Vector3.Distance(new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z),
                    new Vector3(magnets[i].transform.position.x, this.transform.position.y, this.transform.position.z)) > 0.01f)
                {
                    if (Vector3.Distance(new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z),
                    new Vector3(magnets[i].transform.position.x, this.transform.position.y, this.transform.position.z)) < maxMagnetDist)
                    {
                        magnetic = true;

                        _slerpTime += Time.deltaTime * scaleMagnetTime;

                        this.transform.position = Vector3.Slerp(this.transform.position, new Vector3(magnets[i].transform.position.x, this.transform.position.y, this.transform.position.z), _slerpTime);
                    }
                }
            }
        }


        if (Input.GetMouseButtonDown(0))
        {
            timeDraggedStart = Time.time;

            start = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            move = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            timeDraggedStop = Time.time;
            // Holds the press duration in seconds.
            velocity = timeDraggedStop - timeDraggedStart;

            end = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            move = false;
        }
        else if (Input.GetMouseButton(0) && start != Camera.main.ScreenToWorldPoint(Input.mousePosition))
        {
			Debug.Log("In");
            // The step is start.x minus pointer x, so the object moves against the drag: start 2,
            // pointer 1.5 and speed 1 move it +0.5. The limit test uses the unscaled step.
            if (this.transform.position.x + (start.x - Camera.main.ScreenToWorldPoint(Input.mousePosition).x) > limitLeft)
            {
                if (this.transform.position.x + (start.x - Camera.main.ScreenToWorldPoint(Input.mousePosition).x) < limitRight)
                {
                    this.transform.position = new Vector3(this.transform.position.x + (start.x - Camera.main.ScreenToWorldPoint(Input.mousePosition).x) * speed, this.transform.position.y, this.transform.position.z);
                }
            }
            // start follows the pointer, so each frame applies only its own step.
            start = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            magnetic = false;
            _slerpTime = 0.0f;
        }

        // start holds the last held frame's pointer and end the release point, so each frame adds
        // that step times speed/4: start 2, end 1.5 and speed 1 give +0.125 until a magnet engages
        // or x leaves the limits.
        if (!move && start != Camera.main.ScreenToWorldPoint(Input.mousePosition) && !magnetic)
        {
            if (this.transform.position.x > limitLeft)
            {
                if (this.transform.position.x < limitRight)
                {
                    this.transform.position = new Vector3(this.transform.position.x + (start.x - end.x) * (speed/4), this.transform.position.y, this.transform.position.z);
                }
            }
        }

		if(this.transform.position.x < limitLeft)
		{
			this.transform.position = new Vector3(limitLeft, this.transform.position.y, this.transform.position.z);
		}
		else if(this.transform.position.x > limitRight)
		{
			this.transform.position = new Vector3(limitRight, this.transform.position.y, this.transform.position.z);
		}
	}
}
