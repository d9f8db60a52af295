/*
 * Loads a scene by name. When a callback is given, it runs the callback a frame later from a
 * coroutine. This object persists across loads through its SingletonMonoAwake base, so the
 * coroutine keeps running.
 */
using System;
using System.Collections;
using UnityEngine.SceneManagement;

public class SceneFader : SingletonMonoAwake<SceneFader>
{
    public void LoadScene(string sceneName, Action onLoaded)
    {
        SceneManager.LoadScene(sceneName);
        if (onLoaded != null)
        {
            StartCoroutine(CallAfterLoad(onLoaded));
        }
    }

    private IEnumerator CallAfterLoad(Action onLoaded)
    {
        yield return null;
        onLoaded();
    }
}
