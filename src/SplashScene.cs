/*
 * Loads the scene named "main" asynchronously as soon as the splash scene starts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashScene : MonoBehaviour {

	void Start ()
    {
        StartCoroutine(LoadMenuSceneAsync());
    }

    IEnumerator LoadMenuSceneAsync()
    {
      
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("main");
        // Yields once per frame until the load finishes.
        while (!asyncLoad.isDone)
            yield return null;
    }    
}
