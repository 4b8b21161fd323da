/*
 * Plays the inspector-assigned AudioSource on demand; assign it before calling PlaySound.
 */
using UnityEngine;

public class HBAudioManager : MonoBehaviour
{
    public AudioSource wrong;

    public void PlaySound()
    {
        wrong.Play();
    }
}
