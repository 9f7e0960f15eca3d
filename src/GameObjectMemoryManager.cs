/*
 * Keeps one holder of GameObject references that survives scene loads. Awake publishes the
 * component as the static instance and marks its object to persist. AddObject and AddObjectStatic
 * append a reference only if it is not already listed. UnloadObects empties the list, clears the
 * static instance and destroys the holder, after which AddObjectStatic returns without doing
 * anything.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameObjectMemoryManager : MonoBehaviour
{
    public static GameObjectMemoryManager instance = null;

    public List<GameObject> objectReferences;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        
        tag = "Destroy-Zone";
    }

    void OnLevelWasLoaded(int level)
    {
        if (SceneManager.GetActiveScene().name == "Loading")
        {
            
        }
    }

    public void UnloadObects()
    {
        for (int i = 0; i < objectReferences.Count; i++)
        {
            if (objectReferences[i] != null)
            {
                objectReferences[i] = null;
            }
        }

        objectReferences.Clear();
        objectReferences = null;
        instance = null;

        Destroy(this.gameObject);
    }

    public void AddObject (GameObject gameObject)
    {
        // Find returns null when no element matches, so an object already in the list is not added
        // a second time.
        if (objectReferences.Find(match => match == gameObject) == null)
        {
            objectReferences.Add(gameObject);
        }
    }

    public static void AddObjectStatic(GameObject gameObject)
    {
        if (instance == null)
            return;

        if (instance.objectReferences.Find(match => match == gameObject) == null)
        {
            instance.objectReferences.Add(gameObject);
        }
    }
}
