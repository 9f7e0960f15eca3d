// Missing game type, written from its callers: loads a scene, then calls back once it is running.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    private static SceneLoader _runner;
    private static string _previousScene = string.Empty;

    /// Loads the scene; once it has started (and after `delay` more seconds) calls onLoaded(userState).
    public static void LoadSceneStatic(string scene, Action<object> onLoaded = null, float delay = 0f, object userState = null)
    {
        if (_runner == null)
        {
            var go = new GameObject("SceneLoader");
            DontDestroyOnLoad(go);
            _runner = go.AddComponent<SceneLoader>();
        }
        _runner.StartCoroutine(Load(scene, onLoaded, delay, userState));
    }

    /// The scene that was active before the last load.
    public static string GetPreviousSceneName()
    {
        return _previousScene;
    }

    /// Asks for the scene (it replaces the current one at the end of the frame) and remembers the one left.
    public static void StartLoading(string scene)
    {
        _previousScene = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene(scene);
    }

    /// Waits until the scene asked by StartLoading runs: it is built at the end of a frame and started at the
    /// beginning of the next one (a few frames at most; a scene that fails to load is not waited for longer).
    public static IEnumerator WaitLoaded(string scene)
    {
        int frames = 0;
        do
        {
            yield return null;
        }
        while (SceneManager.GetActiveScene().name != scene && ++frames < 3);
    }

    private static IEnumerator Load(string scene, Action<object> onLoaded, float delay, object userState)
    {
        StartLoading(scene);
        yield return WaitLoaded(scene);
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        if (onLoaded != null)
            onLoaded(userState);
    }
}
