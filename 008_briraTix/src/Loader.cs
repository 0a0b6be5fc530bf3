/*
 * Waits one frame, then loads the "Dalnodex" scene asynchronously.
 */
using System.Collections;
using UnityEngine.SceneManagement;

public class Loader : UnityEngine.MonoBehaviour
{
    IEnumerator Start()
    {
        yield return null;
        yield return SceneManager.LoadSceneAsync("Dalnodex");
    }
}
