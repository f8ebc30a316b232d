/*
 * Marks an object as interactable. ShowInfo asks MainCanvasManager to show a key hint, plus a
 * second key and text when isbox is set, and turns on the Outline and AutoGalleryCar info if
 * either sits on the same GameObject. HideInfo undoes all three.
 */
using UnityEngine;

public class InteractInfo : MonoBehaviour
{
    [SerializeField] private KeyCode key = KeyCode.Mouse0;
    [SerializeField] private string info = "to interact";

    [SerializeField] private bool isbox = false;
    [SerializeField] private KeyCode secondKey = KeyCode.E;
    [SerializeField] private string secondInfo = "to use";

    private Outline outline;
    private AutoGalleryCar galleryCar;

    private void Awake()
    {
        // TryGetComponent leaves these fields null when the component is absent, which the checks
        // below rely on.
        TryGetComponent(out outline);
        TryGetComponent(out galleryCar);
    }

    public void ShowInfo()
    {
        // A disabled component shows nothing, but HideInfo still runs for it.
        if (!enabled)
            return;
        MainCanvasManager.Instance.ShowKeyInfo(key, isbox, secondKey, info, secondInfo);
        if (outline)
        {
            outline.enabled = true;
        }

        if (galleryCar)
        {
            galleryCar.ShowInfo();
        }
    }

    public void HideInfo()
    {
        MainCanvasManager.Instance.HideKeyInfo();
        if (outline)
        {
            outline.enabled = false;
        }

        if (galleryCar)
        {
            galleryCar.HideInfo();
        }
    }
}
