/*
 * Builds a chat-style trade dialogue from UI prefabs: customer or seller messages and one thinking
 * bubble are created and placed under a shared parent, and FinishTrade clears them all.
 */
using Assets.SimpleLocalization.Scripts;
using UnityEngine.UI;
using UnityEngine;

public class DialogueController : MonoBehaviour
{
    [Header("Message Page Items")]
    [SerializeField] GameObject customerMessageBox;
    [SerializeField] GameObject sellerMessageBox;
    [SerializeField] Transform parentOfMassageBoxes;
    [SerializeField] GameObject thinkingMessageBox;
    GameObject currentThinkingMessage;
    /// <summary>
    /// Removes any earlier thinking bubble first, so at most one is shown.
    /// </summary>
    public void Thinking() {
        ThinkingDone();
        currentThinkingMessage = Instantiate(thinkingMessageBox);
        SetPos(currentThinkingMessage.transform);      
    }

    public void ThinkingDone() {
        if(currentThinkingMessage) {
            Destroy(currentThinkingMessage);
        }
    }

    public void SendMessage(bool isCustomer, string message, float price) {
        message = LocalizationManager.Localize(message);
        // A price of 0 adds nothing; otherwise F0 rounds to whole dollars, so 1799.6 becomes "
        // $1800".
        message += price == 0 ? "" : " $" + price.ToString("F0");
        GameObject messageObj = Instantiate(isCustomer ? customerMessageBox : sellerMessageBox);
        // The text sits on child 0 of the customer box and child 1 of the seller box.
        messageObj.transform.GetChild(isCustomer ? 0 : 1).GetComponent<Text>().text = LocalizationManager.Localize(message);
        SetPos(messageObj.transform);
    }

    void SetPos(Transform messageObj) {
        // SetParent keeps world position by default, so the local transform is reset to sit at the
        // parent's origin.
        messageObj.SetParent(parentOfMassageBoxes);
        messageObj.localPosition = Vector3.zero;
        messageObj.localScale = Vector3.one;
        messageObj.localEulerAngles = Vector3.zero;
    }

    public void FinishTrade() {
        // Removes every child, including any thinking bubble.
        for (int i = parentOfMassageBoxes.childCount - 1; i >= 0; i--) {
            Destroy(parentOfMassageBoxes.GetChild(i).gameObject);
        }
    }
}
