/*
 * Applies the sky choice stored in PlayerPrefs under "sky", both at start and whenever SetSky
 * saves a new one, and keeps the dropdown showing the stored index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkyboxChanger : MonoBehaviour
{
    public List<Material> skies;
    public Dropdown dropdown;

    void Start()
    {
        ChangeSky();
    }

    public void SetSky(int i)
    {
        PlayerPrefs.SetInt("sky", i);
        ChangeSky();
    }

    public void ChangeSky()
    {
        // Defaults to 0 when nothing has been saved.
        int i = PlayerPrefs.GetInt("sky", 0);
        dropdown.value = i;
        Camera[] sceneCameras = FindObjectsOfType<Camera>();
        if (i == 0)  // No Skybox/Solid Color
        {
            foreach (Camera c in sceneCameras)
            {
                c.clearFlags = CameraClearFlags.SolidColor;
                c.backgroundColor = Color.black;
            }
            return;
        }
        foreach (Camera c in sceneCameras)
        {
            c.clearFlags = CameraClearFlags.Skybox;
        }
        // The index picks from skies directly, so entry 0 is never applied as a skybox.
        RenderSettings.skybox = skies[i];
    }
}
