/*
 * Holds inspector references to an animator and a hips rigidbody, with no behaviour of its own.
 */
using UnityEngine;

public class NpcSetupLiving : MonoBehaviour
{
    public Animator animator;

    public Rigidbody hips;
}
