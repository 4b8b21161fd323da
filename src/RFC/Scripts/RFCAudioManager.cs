/*
 * Plays the inspector-assigned AudioSource on demand; assign it before calling PlaySound.
 */
using UnityEngine;

public class RFCAudioManager : MonoBehaviour
{
    public AudioSource wrong;

    public void PlaySound()
    {
        wrong.Play();
    }
}
