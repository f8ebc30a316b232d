using UnityEngine;
using UnityEngine.UI;

namespace Managers
{
    /// <summary>
    /// Keeps the player's money in gameData and its text; an increase is added to the day's
    /// earnings and a discount to its spendings, except the tool upgrades and the travel fee.
    /// </summary>
    public class MoneyManager : MonoBehaviour
    {
        public static MoneyManager Instance;

        [SerializeField] private GameData gameData;
        [SerializeField] private Text moneyText;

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

        private void Start()
        {
            RefreshMoneyText();
        }

        public float GetMoney()
        {
            return gameData.money;
        }

        public void MoneyIncrease(float value)
        {
            gameData.money += value;
            DailyReportManager.instance.AddEarning(value);
            RefreshMoneyText();
        }

        /// <summary>
        /// With addToSpendings false the money is taken but kept out of the day's spendings, as the
        /// tool upgrades and the travel fee do.
        /// </summary>
        public void MoneyDiscount(float value, bool addToSpendings = true)
        {
            gameData.money -= value;
            if (addToSpendings)
            {
                DailyReportManager.instance.AddSpending(value);
            }
            RefreshMoneyText();
        }

        private void RefreshMoneyText()
        {
            moneyText.text = "$" + gameData.money.ToString("F0");
        }
    }
}
