/*
 * Offers a static helper that loads a scene by build index, replacing open scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoading : MonoBehaviour
{
    public static void LoadScene(int scene)
    {
        SceneManager.LoadScene(scene);
    }
}
