/*
 * Sleeping here sets the bed's layer to 0, advances tutorial step 20 while the tutorial is
 * unfinished, makes the player sleep, clears storage saves and changes the day using this bed's
 * _id. FixLayer puts layer 8 back after 0.2 s.
 */
using Managers;
using UnityEngine;
public class Bed : MonoBehaviour
{
	[SerializeField]
	private int _id;
	[SerializeField]
	private Transform playerSpawnPoint;
	public Transform PlayerSpawnPoint => playerSpawnPoint;
	public void Sleep()
	{
		DeActive();
		if (!SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex == 20)
		{
			TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
		}
		PlayerController.instance.Sleep();
		SaveManager.Instance.ClearStorageSaves();
		MainCanvasManager.Instance.ChangeDay(_id);
	}
	public void DeActive()
	{
		gameObject.layer = 0;
	}
	public void FixLayer()
	{
		Invoke("ChangeLayer", 0.2f);
	}
	public void ChangeLayer()
	{
		gameObject.layer = 8;
	}
}
