// Missing game type, written from its callers: switches scenes through the `Loading` scene, where the memory of the scene left is freed.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SmoothSceneLoader : MonoBehaviour
{
    public static SmoothSceneLoader instance;

    /// Raised with the scene's build index once a switch has reached its scene.
    public event Action<int> sceneLoaded;

    private string _targetScene = string.Empty;
    private readonly List<TextureMemoryManager> _textureManagers = new List<TextureMemoryManager>();

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// Goes to the `Loading` scene, frees memory there, loads the scene, then (after `delay` seconds) calls callback(userState).
    public static void SwitchToScene(string scene, Action<object> callback, float delay = 0f, object userState = null)
    {
        if (instance == null)
            new GameObject("SmoothSceneLoader").AddComponent<SmoothSceneLoader>();
        instance._targetScene = scene;
        instance.StartCoroutine(instance.Switch(scene, callback, delay, userState));
    }

    /// The scene the last switch goes (or went) to.
    public static string GetTargetScene()
    {
        return instance != null ? instance._targetScene : string.Empty;
    }

    /// Texture managers announce themselves when `Loading` opens; their textures are released before the next scene.
    public void AddTextureMemoryManager(TextureMemoryManager manager)
    {
        if (!_textureManagers.Contains(manager))
            _textureManagers.Add(manager);
    }

    private IEnumerator Switch(string scene, Action<object> callback, float delay, object userState)
    {
        SceneLoader.StartLoading("Loading");
        yield return SceneLoader.WaitLoaded("Loading");

        foreach (TextureMemoryManager manager in _textureManagers)
        {
            if (manager != null)
                manager.UnloadTextures();
        }
        _textureManagers.Clear();
        Resources.UnloadUnusedAssets();
        GC.Collect();

        SceneLoader.StartLoading(scene);
        yield return SceneLoader.WaitLoaded(scene);
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        if (sceneLoaded != null)
            sceneLoaded(SceneManager.GetActiveScene().buildIndex);
        if (callback != null)
            callback(userState);
    }
}
