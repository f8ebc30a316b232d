/*
 * Drives one bidding NPC during an auction: its name label, a speech bubble, and animations for
 * raising a bid, agreeing, losing and winning. CurrentBidder marks it as the top bidder and spawns
 * a pooled price label. NotOldBidder and BidDone then change its state, and after a random delay
 * SadAnim picks a sad or agree reaction. The flags inAuction, isLast and currentBidder carry this
 * state between the calls.
 */
using System.Collections.Generic;
using DG.Tweening;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization.Scripts;

public class BidderNpcController : MonoBehaviour
{
    public BidderProfileData profileData;
    [SerializeField] Animator animator;
    List<string> happyAnimList = new List<string>();
    List<string> sadAnimList = new List<string>();
    /// <summary>
    /// Blend values for the animator's Idle float, picked at random by ChangeIdleAnim.
    /// </summary>
    List<float> idleAnimValues = new List<float>();

    [SerializeField] Sound laughSound = Sound.Wlaugh;
    [SerializeField] TextMeshProUGUI _textMeshPro;
    [SerializeField] TextMeshProUGUI messageText;
    [SerializeField] GameObject messageBox;
    [SerializeField] Image messageImg;

    public string currentName;

    bool currentBidder;
    private void Awake()
    {
        messageImg = messageBox.GetComponent<Image>();

        happyAnimList.Add("Celebrate");
        happyAnimList.Add("Celebrate 0");
        happyAnimList.Add("Celebrate 1");
        happyAnimList.Add("Celebrate 2");
        happyAnimList.Add("Celebrate 3");
        happyAnimList.Add("Celebrate 4");
        happyAnimList.Add("Celebrate 5");

        sadAnimList.Add("Sad");
        sadAnimList.Add("Sad 0");
        sadAnimList.Add("Sad 1");

        idleAnimValues.Add(0);
        idleAnimValues.Add(0.25f);
        idleAnimValues.Add(0.5f);

        // The bubble's resting local position, restored whenever a message is reset after drifting
        // upward.
        messageBoxPosition = messageBox.transform.localPosition;
    }

    Vector3 messageBoxPosition;

    bool isLast;

    bool inAuction;

    /// <summary>
    /// Resets the bubble fully before showing the localized name: it cancels the pending close,
    /// kills fades and moves, restores color, alpha and position, and hides it. It then turns the
    /// name label toward the player on a level plane.
    /// </summary>
    public void SetProfileData(Transform playerT)
    {
        CancelInvoke("CloseMessageBox");
        messageImg.DOKill();
        messageText.DOKill();
        messageBox.transform.DOKill();
        messageText.color = Color.white;
        // A zero-duration fade sets alpha to 1 at once.
        messageImg.DOFade(1, 0);
        messageBox.transform.localPosition = messageBoxPosition;
        messageBox.SetActive(false);

        _textMeshPro.text = LocalizationManager.Localize(currentName);

        Vector3 plr = playerT.position; 
        plr.y = transform.position.y;
        _textMeshPro.transform.parent.LookAt(plr);
    }

    public void CurrentBidder(float value)
    {
        inAuction = true;
        // isLast survives the first NotOldBidder call after this bid and is cleared by the second
        // call or by SadAnim.
        isLast = true;
        SoundManager.Instance.PlayAuctionSound(laughSound);
        Transform t = ObjectPooler.instance.SpawnFromPool("BidPriceUi", transform.position).transform;
        // Places the label 0.7 units up and 0.5 units forward of the NPC.
        t.position += Vector3.up * 0.7f + transform.forward * 0.5f;
        t.GetComponent<BidPriceUi>().ShowValue(value);
        currentBidder = true;
        animator.SetTrigger("HandsUp");
    }

    /// <summary>
    /// Kills running fades and a pending drift and close first so a quick second message restarts
    /// the full cycle: 2 s shown, 2 s drift and fade, then hidden at 4 s.
    /// </summary>
    public void GetMessage()
    {
        messageImg.DOKill();
        messageText.DOKill();
        messageBox.transform.DOKill();
        messageText.color = Color.white;
        messageImg.DOFade(1, 0);
        messageBox.transform.localPosition = messageBoxPosition;
        CancelInvoke("MakeAnim");
        CancelInvoke("CloseMessageBox");
        messageText.text = LocalizationManager.Localize(profileData.dialogues[Random.Range(0, profileData.dialogues.Count)]);
        messageBox.SetActive(true);
        Invoke("MakeAnim", 2f);
        Invoke("CloseMessageBox", 4f);
    }

    void MakeAnim()
    {
        // Moves the bubble to local y 900 while the text and background fade out over the same 2
        // s.
        messageBox.transform.DOLocalMoveY(900, 2f).SetEase(Ease.Linear);
        messageText.DOFade(0, 2f);
        messageImg.DOFade(0, 2f);
    }

    void CloseMessageBox()
    {
        messageBox.SetActive(false);
    }

    /// <summary>
    /// The first call after this NPC's own bid only clears currentBidder and plays an agree clip,
    /// keeping isLast. A later call clears isLast.
    /// </summary>
    public void NotOldBidder()
    {
        if(currentBidder)
        {
            currentBidder = false;
            // Integer Random.Range(0, 4) returns 0 to 3, so one of Agree0 to Agree3 plays.
            animator.Play("Agree" + Random.Range(0, 4));
            return;
        }

        isLast = false;
    }

    public void BidDone()
    {
        currentBidder = false;
        
        if (inAuction)
        {
            // Only NPCs that bid in this auction react, each after its own random delay of 0.1 to
            // 0.7 s.
            Invoke("SadAnim", Random.Range(0.1f, 0.7f));
        }
    }

    void SadAnim()
    {
        inAuction = false;
        // Random.Range(0, 4) == 1 holds one time in four, so a last bidder looks sad with that
        // chance. In every other case, including an NPC that was not last, an agree clip plays.
        if(isLast && Random.Range(0,4) == 1)
        {
            // r is 0 or 1, choosing between the first two sad clips. When r is 1 the NPC first
            // turns to face the player.
            int r = Random.Range(0, 2);
            if (r == 1)
            {
                transform.LookAt(PlayerController.instance.transform);
            }
            animator.Play(sadAnimList[r]);
        }
        else
        {
            animator.Play("Agree" + Random.Range(0, 4));
        }
        isLast = false;
    }

    public void Winner()
    {
        animator.Play(happyAnimList[Random.Range(0, happyAnimList.Count)]);
    }

    public void ChangeIdleAnim()
    {
        animator.SetFloat("Idle", idleAnimValues[Random.Range(0, idleAnimValues.Count)]);
    }
}
