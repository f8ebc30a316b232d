// Replacement for the outline asset's Outline component (global namespace), written from the game's calls: the scripts only switch it on and off (enabled).
using UnityEngine;

public class Outline : MonoBehaviour
{
}
