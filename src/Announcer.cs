/*
 * Turns the announcer toward a given point, mutes the announcer audio and plays one of two
 * pointing clips at random. AnimDone, reached through an animation event, resumes the audio and
 * turns the announcer back to its stored facing.
 */
using System.Collections.Generic;
using DG.Tweening;
using Managers;
using UnityEngine;

public class Announcer : MonoBehaviour
{
    [SerializeField] Animator animator;

    List<string> pointingAnims = new List<string>();

    bool check;

    Vector3 rot;

    private void Awake()
    {
        pointingAnims.Add("Point");
        pointingAnims.Add("Point 0");

        rot = Vector3.zero;
    }

    public void SignCharacter(Vector3 pos)
    {
        SoundManager.Instance.MuteAnnouncer();

        // The facing before pointing is stored only while the stored y angle is zero, so later
        // calls keep the first captured rotation.
        if (rot.y == 0)
        {
            rot = transform.eulerAngles;
        }

        // Levelling the target height makes the turn happen only around the vertical axis.
        pos.y = transform.position.y;
        transform.DOLookAt(pos , 0.3f);
        animator.Play(pointingAnims[Random.Range(0, pointingAnims.Count)]);
        check = true;
    }

    public void AnimDone()
    {
        SoundManager.Instance.ContinueAnnouncer();
        transform.DORotate(rot , 0.3f);
    }
}
