/*
 * Runs the end-of-day report and moves the game to the next day. When a report exists,
 * ShowDailyReport animates spendings, earnings and the day's random event one after another. Each
 * row fades in and counts up, then the summed profit counts up, and ChangeDay follows. Without a
 * report the day changes after one second. The animating flag links tween completions to the
 * coroutine's waits, and a click finishes the running tweens. ChangeDay advances the day, clears
 * the report, saves item positions, and then shows the demo end screen or reloads the scene.
 */
using System.Collections;
using Assets.SimpleLocalization.Scripts;
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DailyReportUiController : MonoBehaviour
{
    public static DailyReportUiController instance;

    [SerializeField] GameObject panel;
    [SerializeField] GameObject loadingPanel;
    [SerializeField] Text earningsText;
    [SerializeField] Text spendingsText;
    [SerializeField] Text dailyRandomText;
    [SerializeField] Text totalText;

    Transform earnings;
    Transform spendings;
    Transform dailyRandom;
    Transform total;

    Vector3 earningsPos;
    Vector3 spendingsPos;
    Vector3 dailyRandomPos;
    Vector3 totalPos;

    bool animating;

    /// <summary>
    /// Running profit built by ShowText. It is never reset in this class, and each new day reloads
    /// the scene.
    /// </summary>
    float totalIncome;

    Tween moveTween;
    Tween colorTween;
    Tween totalTextTween;
    Tween textTween;

    DailyData dailyData;
    GameData gameData;
    int currentBedId;

    bool demoDone;

    private void Awake()
    {
        // Keeps the first instance as the shared one and destroys any later copy.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        loadingPanel.SetActive(false);

        earnings = earningsText.transform;
        spendings = spendingsText.transform;
        dailyRandom = dailyRandomText.transform;
        total = totalText.transform;

        panel.SetActive(false);

        // Resting positions captured here let ShowText tell which row it is filling by comparing
        // positions.
        earningsPos = earnings.localPosition;
        spendingsPos = spendings.localPosition;
        dailyRandomPos = dailyRandom.localPosition;
        totalPos = total.localPosition;
    }

    private void Start()
    {

    }

    public void ShowDailyReport(int bedId)
    {
        gameData = SaveManager.Instance.GetGameData();

        gameData.currentBedId = bedId;

        if (DailyReportManager.instance.IsThereADailyReport())
        {          
            dailyData = DailyReportManager.instance.GetDailyReport();

            earnings.gameObject.SetActive(false);
            spendings.gameObject.SetActive(false);
            dailyRandom.gameObject.SetActive(false);
            total.gameObject.SetActive(false);

            panel.SetActive(true);

            earningsText.text = LocalizationManager.Localize("Earnings") + " 0";
            spendingsText.text = LocalizationManager.Localize("Spendings") + " 0";
            dailyRandomText.text = LocalizationManager.Localize(dailyData.dailyRandom.description);
            totalText.text = LocalizationManager.Localize("Profit") + " 0";

            StartCoroutine(Animation());
        }
        else
        {
            earningsText.text = LocalizationManager.Localize("Earnings") + " 0";
            spendingsText.text = LocalizationManager.Localize("Spendings") + " 0";
            dailyRandom.gameObject.SetActive(false);
            totalText.text = LocalizationManager.Localize("Profit") + " 0";

            panel.SetActive(true);

            Invoke("DelayForChangeDay", 1f);
        }
    }

    void DelayForChangeDay()
    {
        StartCoroutine(ChangeDay());
    }

    private void Update()
    {
        // A click completes the color tween first, whose completion creates the count tween; that
        // tween is then completed too. Its OnComplete clears animating, so one click finishes a
        // whole row and lets the coroutine move on.
        if (animating && Input.GetMouseButtonDown(0))
        {
            moveTween.Complete();
            colorTween.Complete();
            totalTextTween.Complete();
            textTween.Complete();
        }
    }

    void ShowText(Transform _transform, Vector3 pos, Text text, float value, string desc)
    {
        _transform.gameObject.SetActive(true);

        // The text starts as fully transparent white, and the 0.7 s DOColor fades it in before the
        // count starts.
        text.color = Color.white - new Color(0, 0, 0, 1);

        float _value = 0;

        bool minus = false;

        // Spendings count as a loss whatever their sign, while other rows lose only when negative.
        // Example: spending 120 subtracts 120, and a random value of -50 subtracts 50.
        if (value < 0 || pos == spendingsPos)
        {
            minus = true;
        }

        value = Mathf.Abs(value);

        string _desc;
        if (minus)
        {
            totalIncome -= value;
        }
        else
        {
            totalIncome += value;
        }

        //COLOR CHANGE
        _desc = pos == earningsPos ? "<color=green> +$" :
               pos == spendingsPos ? "<color=red> -$" :
               pos == dailyRandomPos && minus ? "<color=red> -$" :
               "<color=green> +$";

        // The row reads the description followed by a colored, signed amount: earnings are always
        // green plus, spendings always red minus, and the random row is red minus only when
        // negative.
        colorTween = text.DOColor(Color.white, 0.7f).OnComplete(() =>
        {
            // Counts _value from 0 up to the absolute value over 1 s, rewriting the text on each
            // update. Its completion clears animating for the waiting coroutine.
            textTween = DOTween.To(() => _value, x => _value = x, value, 1f).OnUpdate(() =>
            {
                text.text = desc + _desc + _value.ToString("F0") + "</Color>";
            }).OnComplete(() =>
            {
                animating = false;
            });
        });
        //COLOR CHANGE END
    }

    IEnumerator Animation()
    {
        yield return new WaitForSeconds(0.5f);

        animating = true;

        // Completes any tween left from the previous row before the next row starts.
        moveTween.Complete();
        colorTween.Complete();

        //ADD SPENDINGS
        ShowText(spendings, spendingsPos, spendingsText, dailyData.spending, LocalizationManager.Localize("Spendings"));

        yield return new WaitUntil(() => !animating);
        //ADD SPENDINGS END

        animating = true;

        moveTween.Complete();
        colorTween.Complete();

        //ADD EARNINGS
        ShowText(earnings, earningsPos, earningsText, dailyData.earning, LocalizationManager.Localize("Earnings"));

        yield return new WaitUntil(() => !animating);
        //ADD EARNINGS END

        animating = true;

        moveTween.Complete();
        colorTween.Complete();

        //ADD DAILY RANDOM
        ShowText(dailyRandom, dailyRandomPos, dailyRandomText, dailyData.dailyRandom.value, LocalizationManager.Localize(dailyData.dailyRandom.description));
        // In this report only the random value is added to money; the earnings and spendings rows
        // are only displayed.
        MoneyManager.Instance.MoneyIncrease(dailyData.dailyRandom.value);

        yield return new WaitUntil(() => !animating);
        //ADD DAILY RANDOM END

        animating = true;

        //ADD TOTAL
        totalText.color = Color.white - new Color(0, 0, 0, 1);
        total.gameObject.SetActive(true);

        float currentTotalIncome = 0;
        colorTween = totalText.DOColor(Color.white, 0.7f).OnComplete(() =>
        {
            totalTextTween = DOTween.To(() => currentTotalIncome, x => currentTotalIncome = x, totalIncome, 1f).OnUpdate(() =>
            {
                // Zero shows in white with no sign. A negative running total shows in red with its
                // absolute value, e.g. -30 as -$30.
                string totalDesc = currentTotalIncome == 0 ? "<color=white> " :
                                   currentTotalIncome < 0 ? "<color=red> -$" : "<color=green> +$";
                float shownTotal = currentTotalIncome < 0 ? Mathf.Abs(currentTotalIncome) : currentTotalIncome;
                totalText.text = LocalizationManager.Localize("Profit") + totalDesc + shownTotal.ToString("F0") + "</Color>";
            }).OnComplete(() =>
                {
                    animating = false;
                });
        });

        yield return new WaitUntil(() => !animating);
        //ADD TOTAL END

        yield return new WaitForSeconds(1f);

        // The report's end leads straight into the same day change that the no-report path uses.
        StartCoroutine(ChangeDay());
    }

    IEnumerator ChangeDay()
    {
        // The quick-sell count and day are written, the demo day count advanced, the report
        // cleared and the bank notified, and item positions saved, before either ending branch
        // runs.
        gameData.quickSellCount = SkillManager.Instance.GetQuickSellCount();

        gameData.day += 1;
        // True once the demo day count reaches the playable limit.
        demoDone = DemoManager.Instance.ChangeCountOfDay();

        DailyReportManager.instance.ClearData();
        BankManager.Instance.DayChanged();

        SaveManager.Instance.SavePosAndRotOfItems(true);

        // The demo's last day ends on its end screen instead of the next day's scene.
        if (demoDone)
        {
            DemoManager.Instance.DemoDone();
            yield break;
        }

        loadingPanel.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        // Reloading the active scene starts the next day, after a 0.5 s wait with the loading
        // panel shown.
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
    }
}
