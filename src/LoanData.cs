/*
 * Serializable loan record with an amount, a current amount and a day counter.
 */
using UnityEngine;

[System.Serializable]
public class LoanData
{
    public float loan;
    public float currenetLoan;
    public int day;
}
