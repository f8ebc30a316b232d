/*
 * Keeps an on-screen marker pinned to a world destination and shows the camera's distance to it in
 * whole meters. One static Instance is kept. The one-argument SetPoint arms the marker and passes
 * the destination to Minimap, while the overload with zoom toggles it. Update moves the marker
 * each frame only while pointed is set, and clears it once the camera is within five meters.
 */
using UnityEngine;
using UnityEngine.UI;



public class MapPointerManager : MonoBehaviour
{
    [SerializeField]
    private GameData gameData;

    public static MapPointerManager Instance;
    [SerializeField]
    private Image dotImg;
    private Vector3 targetPos;

    [SerializeField]
    private Text meterText;

    private Transform camTransform;

    private bool pointed;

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
        camTransform = Camera.main.transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (pointed)
        {
            // Half the dot's size is the margin, so the whole dot stays on screen after clamping.
            float dotWidth = dotImg.GetPixelAdjustedRect().width / 2;
            float rightBorderX = Screen.width - dotWidth;

            float dotHeight = dotImg.GetPixelAdjustedRect().height / 2;
            float upperBorderY = Screen.height - dotHeight;




            Vector2 dotPos = Camera.main.WorldToScreenPoint(targetPos);

            // A negative dot product means the target is behind the camera, where the projected x
            // is mirrored, so the marker jumps to the opposite edge. On a 1920-wide screen with a
            // 40-pixel dot, a left-half x becomes 1900.
            if (Vector3.Dot((targetPos - camTransform.position), camTransform.forward) < 0) {
                if (dotPos.x < Screen.width / 2)
                {
                    dotPos.x = rightBorderX;
                }
                else
                {
                    dotPos.x = dotWidth;
                }
            }

            dotPos.x = Mathf.Clamp(dotPos.x, dotWidth, rightBorderX);
            dotPos.y = Mathf.Clamp(dotPos.y, dotHeight, upperBorderY);

            dotImg.transform.position = dotPos;

            // Distance is truncated, so 5.9 units reads 5m and already counts as reached.
            int meters = (int)Vector3.Distance(targetPos, camTransform.position);
            
            meterText.text = meters.ToString() + "m";

            if(meters <= 5)
            {
                if(!gameData.tutorialPlayed && gameData.tutorialIndex == 5)
                {
                    TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
                }
                Minimap.Instance.DestinationReached();
                pointed = false;
                dotImg.gameObject.SetActive(pointed);
            }
        }
    }

    public bool SetPoint(Vector3 pos,float zoom) {

        // A repeated tap within Lerp(5, 30, zoom) of the current target turns the marker off; at
        // zoom 0.5 that radius is 17.5. Any other tap arms it at the new position.
        pointed = pointed && Vector3.Distance(targetPos, pos) <= Mathf.Lerp(5.0f, 30.0f, zoom) ? false : true;
        
        targetPos = pos;
        
        dotImg.gameObject.SetActive(pointed);

        return pointed;
    }

    public void SetPoint(Vector3 pos)
    {
        pointed = true;
        targetPos = pos;
        dotImg.gameObject.SetActive(pointed);

        Minimap.Instance.SetDestination(pos);
    }
}
