/*
 * Keyboard toggles for the scene view. C applies the next background color and wraps at the array
 * end. B flips the bonus objects, D flips the damage canvases, and U flips each UI holder's
 * Canvas, or the object itself when it has no Canvas. Start calls Destroy on its own game object,
 * so these handlers only run while that object still exists.
 */
using UnityEngine;

public class PechTools : MonoBehaviour {

    public SpriteRenderer background;
    public int indexColor;
    public Color[] backgroundColors = { Color.green, Color.magenta, Color.blue, Color.black, Color.white, new Color(0,0,0,0) };
    public GameObject[] holderBonus = new GameObject[0];
    public Canvas[] holderDamage = new Canvas[0];
    public GameObject[] holderUI = new GameObject[0];

    public void Start()
    {
        Destroy(gameObject);
    }

    void Update () {

		// The color at indexColor is applied before the increment. With six colors, index 5
		// applies the transparent entry and then wraps to 0.
		if(Input.GetKeyDown(KeyCode.C))
        {
            background.color = backgroundColors[indexColor];
            indexColor++;
            if(indexColor >= backgroundColors.Length)
            {
                indexColor = 0;
            }
        }
        if(Input.GetKeyDown(KeyCode.B))
        {
            for(int i = 0; i < holderBonus.Length; i++)
            {
                // The new state is the inverse of activeInHierarchy, which also reflects the
                // parents, not of the object's own active flag.
                holderBonus[i].SetActive(!holderBonus[i].activeInHierarchy);
            }
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            foreach(Canvas canvas in holderDamage)
            {
                canvas.enabled = !canvas.enabled;
            }
            
        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            foreach (GameObject uiholder in holderUI)
            {
                Canvas isCanvas = uiholder.GetComponent<Canvas>();
                if (isCanvas != null)
                {
                    isCanvas.enabled = !isCanvas.enabled;
                }
                else
                {
                    uiholder.SetActive(!uiholder.activeInHierarchy);
                }
            }

        }
	}
}
