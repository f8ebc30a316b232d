using Managers;
using UnityEngine;

/// <summary>
/// One loan at a time, paid back in four weekly parts or all at once; the loan state lives in
/// gameData.
/// </summary>
public class BankManager : MonoBehaviour
{
    public static BankManager Instance;

    [SerializeField] private GameData gameData;
    [SerializeField] private BankUiController bankUiController;
    [SerializeField] private float minLoan = 500f;
    [SerializeField] private float maxLoan = 5000f;

    private const int WeekLength = 7;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public bool IsLoanActive()
    {
        return gameData.loanIsActive;
    }

    public (float, float) GetLoanValues()
    {
        return (minLoan, maxLoan);
    }

    public LoanData GetLoanData()
    {
        LoanData loanData = new LoanData();
        loanData.loan = gameData.loan;
        loanData.currenetLoan = gameData.currentLoan;
        loanData.day = gameData.loanDay;
        return loanData;
    }

    public bool CanPayWeeklyLoan()
    {
        return MoneyManager.Instance.GetMoney() >= WeeklyPayment();
    }

    public bool CanPayAllLoan()
    {
        return MoneyManager.Instance.GetMoney() >= gameData.currentLoan;
    }

    public void SetLoan(float value)
    {
        gameData.loanIsActive = true;
        gameData.loan = value;
        gameData.currentLoan = value;
        gameData.loanDay = 0;
        MoneyManager.Instance.MoneyIncrease(value);
        bankUiController.Refresh();
    }

    public void PayLoan()
    {
        Pay(WeeklyPayment());
        bankUiController.Refresh();
    }

    public void PayAllLoan()
    {
        Pay(gameData.currentLoan);
        bankUiController.Refresh();
    }

    /// <summary>
    /// A week after the loan or the last payment, the weekly part is taken even when the money
    /// is short.
    /// </summary>
    public void DayChanged()
    {
        if (!gameData.loanIsActive)
            return;

        gameData.loanDay++;
        if (gameData.loanDay >= WeekLength)
        {
            Pay(WeeklyPayment());
        }
    }

    /// <summary>
    /// A quarter of the loan, or what is left when that is less.
    /// </summary>
    private float WeeklyPayment()
    {
        return Mathf.Min(gameData.loan / 4f, gameData.currentLoan);
    }

    private void Pay(float value)
    {
        MoneyManager.Instance.MoneyDiscount(value);
        gameData.currentLoan -= value;
        gameData.loanDay = 0;
        if (gameData.currentLoan <= 0)
        {
            gameData.loanIsActive = false;
            gameData.loan = 0;
            gameData.currentLoan = 0;
        }
    }
}
