/*
 * Shows the splash for two seconds, then loads the Loading scene asynchronously and waits until
 * its progress reaches 0.9.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashPanel : MonoBehaviour
{
    // Use this for initialization
    System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds(2);
        AsyncOperation loading = SceneManager.LoadSceneAsync("Loading");
        while (loading.progress < 0.9f)
        {
            yield return new WaitForEndOfFrame();
        }
    }
}
