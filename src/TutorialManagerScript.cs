/*
 * Steps through tutorialItems by the index kept in gameData, with only the current item shown.
 * Start hides every item and shows the current one unless the tutorial is marked played. Advancing
 * hides the current item, raises the index, and sets tutorialPlayed once the index passes the end.
 * Point items are moved to the last stored position before they are shown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the tutorial item of the saved step; the last step done marks the tutorial played.
/// </summary>
public class TutorialManagerScript : MonoBehaviour
{
    public static TutorialManagerScript Instance;

    [SerializeField] private GameData gameData;
    [SerializeField] private List<TutorialItem> tutorialItems = new List<TutorialItem>();

    /// <summary>
    /// Where point items are placed; kept so a step shown later still points at it.
    /// </summary>
    private Vector3 pointPosition;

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
        foreach (TutorialItem item in tutorialItems)
        {
            // Every item starts hidden, so only the current step's object is visible afterwards.
            item.tutorialObject.SetActive(false);
        }

        if (!gameData.tutorialPlayed)
        {
            ShowCurrentItem();
        }
    }

    public void ChangeCurrentTutorialProgress()
    {
        HideCurrentItem();
        gameData.tutorialIndex++;
        // With three items, advancing from index 2 makes it 3, so the tutorial is marked played
        // and nothing is shown.
        if (gameData.tutorialIndex >= tutorialItems.Count)
        {
            gameData.tutorialPlayed = true;
            return;
        }
        ShowCurrentItem();
    }

    public void ChangeCurrentTutorialProgress(Vector3 position)
    {
        // Set before advancing, so the next step, if it is a point item, appears here.
        pointPosition = position;
        ChangeCurrentTutorialProgress();
    }

    public void SetPositionForTutorial(Vector3 position)
    {
        pointPosition = position;
        // Past the last step, only the position is stored.
        if (gameData.tutorialIndex < tutorialItems.Count && tutorialItems[gameData.tutorialIndex].isPoint)
        {
            tutorialItems[gameData.tutorialIndex].tutorialObject.transform.position = pointPosition;
        }
    }

    private void ShowCurrentItem()
    {
        if (gameData.tutorialIndex >= tutorialItems.Count)
            return;

        TutorialItem item = tutorialItems[gameData.tutorialIndex];
        if (item.isPoint)
        {
            item.tutorialObject.transform.position = pointPosition;
        }
        item.tutorialObject.SetActive(true);
    }

    private void HideCurrentItem()
    {
        if (gameData.tutorialIndex >= tutorialItems.Count)
            return;

        tutorialItems[gameData.tutorialIndex].tutorialObject.SetActive(false);
    }
}
