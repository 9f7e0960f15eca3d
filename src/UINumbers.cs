// Missing game type, written from its callers: writes a number with digit images under a RectTransform
// (hit counter, damage points, drawing-game score).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UINumbers : MonoBehaviour
{
    // Sprites of the digits 0 to 9.
    public Sprite[] digits = new Sprite[10];

    private readonly List<GameObject> _displayed = new List<GameObject>();

    public void DisplayNumbers(int number, RectTransform parent)
    {
        foreach (char c in number.ToString())
        {
            int digit = c - '0';
            if (digit < 0 || digit > 9)
                continue;
            GameObject digitObject = new GameObject(c.ToString());
            digitObject.transform.SetParent(parent, false);
            digitObject.AddComponent<Image>().sprite = digits[digit];
            _displayed.Add(digitObject);
        }
    }

    /// Removes the digits displayed so far.
    public void Reset()
    {
        foreach (GameObject digitObject in _displayed)
        {
            if (digitObject != null)
                Destroy(digitObject);
        }
        _displayed.Clear();
    }
}
