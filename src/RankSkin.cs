/*
 * Serializable rank skin with a skin range and two flags. Its icon is loaded from the configured
 * path, falling back to GetObject with the key "icon" when that yields null.
 */
using UnityEngine;
[System.Serializable]
public class RankSkin : BaseC
{
    public int minSkinRange;
    public int maxSkinRange;
    public bool level;
    public bool endStep;

    #region

    public Sprite icon
    {
        get
        {
            Sprite sprite = GetPathObject<Sprite>();
            if (sprite == null)
                sprite = GetObject<Sprite>("icon");
            return sprite;
        }
    }

    #endregion

}
