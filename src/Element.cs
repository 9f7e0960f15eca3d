/*
 * A BaseC entry that adds a Sprite used as its icon.
 */
using UnityEngine;

[System.Serializable]
public class Element : BaseC {
    public Sprite icon;
}
