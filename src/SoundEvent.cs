/*
 * Plays its inspector-chosen sound through the sound manager whenever PlaySound runs.
 */
using UnityEngine;

public class SoundEvent : MonoBehaviour
{
    [SerializeField]
    private Sound sound;

    public void PlaySound()
    {
        Managers.SoundManager.Instance.PlaySound(sound);
    }
}
