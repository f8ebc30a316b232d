using UnityEngine;

/// <summary>
/// Bobs the camera holder while the player walks, faster while running, and eases it back to rest
/// when the player stops.
/// </summary>
public class HeadBobController : MonoBehaviour
{
    [SerializeField] private Transform cameraHolder;
    [SerializeField] private float amplitude = 0.05f;
    [SerializeField] private float frequency = 10f;
    [SerializeField] private float runFrequencyMultiplier = 1.5f;
    [SerializeField] private float resetSpeed = 5f;

    private Vector3 startPos;
    private bool isEnabled;
    private bool isRunning;
    private float timer;

    private void Start()
    {
        startPos = cameraHolder.localPosition;
    }

    private void Update()
    {
        if (!isEnabled)
        {
            timer = 0;
            cameraHolder.localPosition = Vector3.Lerp(cameraHolder.localPosition, startPos, resetSpeed * Time.deltaTime);
            return;
        }

        timer += Time.deltaTime * frequency * (isRunning ? runFrequencyMultiplier : 1f);
        // Up and down once a step, side to side once every two steps.
        cameraHolder.localPosition = startPos + new Vector3(Mathf.Sin(timer / 2f) * amplitude / 2f, Mathf.Sin(timer) * amplitude, 0f);
    }

    public void ChangeEnabled(bool check)
    {
        isEnabled = check;
    }

    public void Running(bool check)
    {
        isRunning = check;
    }
}
