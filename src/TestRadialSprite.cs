using UnityEngine;

public class TestRadialSprite : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	    // Mouse x over the screen width, clamped to 0..1, so 480 of 1920 gives 0.25.
	    float progress = Mathf.InverseLerp(0f, Screen.width, Input.mousePosition.x);

        GetComponent<tk2dRadialSprite>().VisibleAmount = progress;
    }
}
