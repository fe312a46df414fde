using UnityEngine;

public class CheckTapSpeed : MonoBehaviour
{

    private float numberOfTaps = 0.0f;
    private float tapStartTime = 0.0f;
    private float previousTapTime = 0.0f;
    private float tapsPerSecond = 0.0f;
    private float shortestTapTime = 10.0f;
    // Use this for initialization
    void Start()
    { }


    // Update is called once per frame
    void Update()
    {
        // See if there is a least one touch on the screen.
        if (Input.touchCount > 0)
        {
            // Go through and check each finger touch to see what phase it is in.
            for (var i = 0; i < Input.touchCount; ++i)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    RegisterTouch();
                }
            }
        }
    }


    void RegisterTouch()
    {
        // The first tap starts the timing window. Counts are never reset, so the rate is averaged
        // over everything since that first tap.
        if (numberOfTaps == 0)
        {
            tapStartTime = Time.time;
        }
        numberOfTaps++;
        float timeDifference = (Time.time - tapStartTime);
        // On the first tap the difference is zero, so the rate only updates from the second tap
        // on. For example, 5 taps over 2 s gives 2.5.
        if (timeDifference > 0)
        {
            tapsPerSecond = (numberOfTaps) / timeDifference;
        }
        // previousTapTime starts at 0, so the first interval measured is the time since startup.
        if ((Time.time - previousTapTime) < shortestTapTime)
        {
            shortestTapTime = (Time.time - previousTapTime);
        }
        previousTapTime = Time.time;
    }
    void OnGUI()
    {
        GUI.Label(new Rect(1, 1, 500, 50), "Taps Per Second : " + tapsPerSecond);
        GUI.Label(new Rect(1, 51, 500, 50), "Shortest Tap Time : " + shortestTapTime);
    }
}
