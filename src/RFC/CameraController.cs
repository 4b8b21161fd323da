/*
 * Switches between a die-following main camera and a secondary camera with the C key, keeping the
 * choice in PlayerPrefs under "camera" (0 main, 1 secondary) and restoring it in Start.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Camera main;
    public Camera secondary;

    [SerializeField]
    private Vector3 offset;

    public GameObject dieObject;
    private bool onMain = true;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            onMain = !onMain;

            main.enabled = onMain;
            secondary.enabled = !onMain;

            PlayerPrefs.SetInt("camera", onMain ? 0 : 1);
        }

        if (dieObject != null && onMain)
        {
            // Follows the die only in x and z, so offset alone sets the camera height.
            main.gameObject.transform.position = new Vector3(dieObject.transform.position.x, 0, dieObject.transform.position.z) + offset;
        }
        
    }

    private void Start()
    {
        onMain = PlayerPrefs.GetInt("camera", 0) == 0;
        
        main.enabled = onMain;
        secondary.enabled = !onMain;
    }
}
