/*
 * Opens the candy or blackjack panel behind a loading panel that hides itself 0.5 s later, and
 * closes them again; CloseGamesPanel hides both games and then the whole panel.
 */
using UnityEngine;
public class GamesPanelController : MonoBehaviour
{
	[SerializeField]
	private GameObject candyGamePanel;
	[SerializeField]
	private GameObject blackJackPanel;
	[SerializeField]
	private GameObject loadingPanel;
	public void OpenCandyGame()
	{
		loadingPanel.SetActive(value: true);
		candyGamePanel.SetActive(value: true);
		Invoke("CloseLoadingPanel", 0.5f);
	}
	public void OpenBlackJack()
	{
		loadingPanel.SetActive(value: true);
		blackJackPanel.SetActive(value: true);
		Invoke("CloseLoadingPanel", 0.5f);
	}
	public void BackCandyButton()
	{
		// Hiding the loading panel here covers a back press within the 0.5 s. The pending
		// CloseLoadingPanel is not cancelled, and when it runs it only hides the loading panel
		// again.
		loadingPanel.SetActive(value: false);
		candyGamePanel.SetActive(value: false);
	}
	public void BackBlackJackButton()
	{
		loadingPanel.SetActive(value: false);
		blackJackPanel.SetActive(value: false);
	}
	public void CloseGamesPanel()
	{
		BackCandyButton();
		BackBlackJackButton();
		gameObject.SetActive(value: false);
	}
	public void CloseLoadingPanel()
	{
		loadingPanel.SetActive(value: false);
	}
}
