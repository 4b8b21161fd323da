/*
 * Static helper that loads a scene by build index, replacing the current one.
 */
using UnityEngine;

public class HBSceneLoading : MonoBehaviour
{
    public static void LoadScene(int scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
    }
}
