using UnityEngine;

public class KOInfoTestAccess : MonoBehaviour
{
    public InfoText infoText;  //Reference to text fade infos resolver class

    /// <summary>
    /// infoText must be assigned in the inspector before Init is called.
    /// </summary>
    public void Init()
    {
        infoText.Init();
    }
}
