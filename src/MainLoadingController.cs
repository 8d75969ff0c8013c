/*
 * As soon as this object wakes, starts loading the "SWORDS_GAME" scene asynchronously, then yields
 * each frame until loading completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainLoadingController : MonoBehaviour
{
    private void Awake()
    {
        StartCoroutine(LoadNewScene());
    }

    IEnumerator LoadNewScene()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync("SWORDS_GAME");
 
        while (!async.isDone)
        {
            yield return null;
        }
    }
}
