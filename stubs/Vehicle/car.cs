// Replacement for the vehicle asset's car component (global namespace), written from the game's calls: the scripts only read Speed.
using UnityEngine;

/// <summary>A car's controller; nothing drives it here, the host or a test sets Speed.</summary>
public class car : MonoBehaviour
{
    /// <summary>Current speed (the NPCs react to a car hitting them above 10).</summary>
    public float Speed;
}
