/*
 * Drives the bank window. Refresh shows a loading page and, half a second later, either the
 * borrowing page or the repayment page, depending on whether BankManager reports an active loan.
 * The borrowing page caches the allowed loan range in min and max, which BankInputChanges then
 * uses to gate the request button. The repayment page reads the current LoanData and asks
 * BankManager whether each payment is allowed. Close hides every page and cancels any pending
 * delayed page switch.
 */
using UnityEngine;
using UnityEngine.UI;

public class BankUiController : MonoBehaviour
{
    [SerializeField] private GameObject backGround;
    [SerializeField] private GameObject loanPage;
    [SerializeField] private GameObject bankPage;
    [SerializeField] private GameObject loadingPage;

    [Header("Bank Items")]
    [SerializeField] private InputField inputText;
    [SerializeField] private Button getLoanButton;

    [Header("Loan items")]
    [SerializeField] private Text currentLoanText;
    [SerializeField] private Text payLoanBtnText;
    [SerializeField] private Text payAllLoanBtnText;
    [SerializeField] private Button payAllButton;
    [SerializeField] private Button payButton;

    private float min;
    private float max;

    public void Close()
    {
        loadingPage.SetActive(false);
        loanPage.SetActive(false);
        bankPage.SetActive(false);
        backGround.SetActive(false);
        // Cancelling both pending invokes stops a page from reappearing if the window is closed
        // during the half-second loading delay.
        CancelInvoke(nameof(BankUi));
        CancelInvoke(nameof(LoanUi));
    }

    public void Refresh()
    {
        backGround.SetActive(true);
        loadingPage.SetActive(true);
        if (BankManager.Instance.IsLoanActive())
        {
            // Only the page that will not be shown is hidden here; the other one is switched on by
            // the delayed call.
            bankPage.SetActive(false);
            Invoke(nameof(LoanUi), 0.5f);
        }
        else
        {
            loanPage.SetActive(false);
            Invoke(nameof(BankUi), 0.5f);
        }
    }

    void BankUi()
    {
        bankPage.SetActive(true);
        loadingPage.SetActive(false);
        // min and max keep these values until the next BankUi call, and BankInputChanges,
        // GetMinLoan and GetMaxLoan all read them.
        min = BankManager.Instance.GetLoanValues().Item1;
        max = BankManager.Instance.GetLoanValues().Item2;
        Extension.clear(inputText);
        // The button starts disabled because the field was just cleared.
        getLoanButton.interactable = false;
    }

    void LoanUi()
    {
        loanPage.SetActive(true);
        loadingPage.SetActive(false);
        LoanData loanData = BankManager.Instance.GetLoanData();
        // The weekly payment shown is a quarter of the original loan, so a loan of 1000 shows
        // "-$250", while the pay-all button shows the remaining balance.
        payLoanBtnText.text = "-$" + (loanData.loan / 4f).ToString();
        currentLoanText.text = "$" + loanData.currenetLoan.ToString();
        payAllLoanBtnText.text = "-$" + loanData.currenetLoan.ToString();
        payButton.interactable = BankManager.Instance.CanPayWeeklyLoan();
        payAllButton.interactable = BankManager.Instance.CanPayAllLoan();
    }

    public void BankInputChanges()
    {
        string text = inputText.text;
        if (text == null || text == "")
        {
            getLoanButton.interactable = false;
        }
        else if (!float.TryParse(text, out float loan) || loan < min || loan > max)
        {
            // Both bounds are inclusive: with min 100 and max 1000, "100" and "1000" enable the
            // button, while "99.5" or "abc" disable it.
            getLoanButton.interactable = false;
        }
        else
        {
            getLoanButton.interactable = true;
        }
    }

    public void GetMinLoan()
    {
        inputText.text = min.ToString();
    }

    public void GetMaxLoan()
    {
        inputText.text = max.ToString();
    }

    public void GetLoan()
    {
        string text = inputText.text;
        if (!float.TryParse(text, out float loan))
        {
            // Only an unparsable field stops the request here; the range check lives in
            // BankInputChanges.
            return;
        }
        BankManager.Instance.SetLoan(loan);
    }

    public void PayWeeklyLoan()
    {
        BankManager.Instance.PayLoan();
    }

    public void PayAllLoan()
    {
        BankManager.Instance.PayAllLoan();
    }
}
