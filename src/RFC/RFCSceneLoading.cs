/*
 * Loads a scene by build index through Unity's SceneManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RFCSceneLoading : MonoBehaviour
{
    public static void LoadScene(int scene)
    {
        SceneManager.LoadScene(scene);
    }
}
