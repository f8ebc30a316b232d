/*
 * Forwards an animation event to the announcer so it resumes sound and rotation.
 */
using UnityEngine;

public class AnnouncerAnimator : MonoBehaviour
{
    [SerializeField] Announcer announcer;
    public void FixRotation()
    {
        announcer.AnimDone();
    }
}
