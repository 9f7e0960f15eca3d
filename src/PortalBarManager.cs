/*
 * Scene navigation buttons: each public method loads one scene by its name through SceneLoader,
 * and Start and Update are empty.
 */
using UnityEngine;

public class PortalBarManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void PortalToFightSystem()
    {
        SceneLoader.LoadSceneStatic("Phase0");
    }

    public void PortalToEquipment()
    {
        SceneLoader.LoadSceneStatic("EquipmentSelector");
    }

    public void PortalToSpirit()
    {
        SceneLoader.LoadSceneStatic("SpiritSelector");
    } 

    public void PortalToMainMenu()
    {
        // Scene names are passed as literal strings and must match the scene names exactly,
        // including the space in this one.
        SceneLoader.LoadSceneStatic("Main Menu");
    }

    public void PortalToShop()
    {
        SceneLoader.LoadSceneStatic("Shop");
    }

    public void PortalToFriends()
    {
        SceneLoader.LoadSceneStatic("Friends");
    }

}
