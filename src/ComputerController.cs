using UnityEngine;

/// <summary>
/// On the desk's trigger (tagged "Finish"): the player's camera is parked at cameraPivot while the
/// computer is in use.
/// </summary>
public class ComputerController : MonoBehaviour
{
    public Transform cameraPivot;
}
