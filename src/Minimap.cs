using UnityEngine;

/// <summary>
/// Shows the route target on the minimap until the player reaches it.
/// </summary>
public class Minimap : MonoBehaviour
{
    public static Minimap Instance;

    [SerializeField] private Transform destinationIcon;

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

        destinationIcon.gameObject.SetActive(false);
    }

    public void SetDestination(Vector3 position)
    {
        // The icon keeps its own height, the one the minimap camera sees.
        position.y = destinationIcon.position.y;
        destinationIcon.position = position;
        destinationIcon.gameObject.SetActive(true);
    }

    public void DestinationReached()
    {
        destinationIcon.gameObject.SetActive(false);
    }
}
