/*
 * Relays an animation event from a child model to the BidderNpcController on its parent, which
 * picks a new idle blend value.
 */
using UnityEngine;

public class BidderNpcAnimationEvent : MonoBehaviour
{
    BidderNpcController controller;

    void Awake()
    {
        // If the parent has no controller, ChangeAnim does nothing.
        transform.parent.TryGetComponent(out controller);
    }
    public void ChangeAnim()
    {
        if (controller)
        {
            controller.ChangeIdleAnim();
        }
    }
}
