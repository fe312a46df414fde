/*
 * Animates a localized text followed by a cycling run of dots. A repeating invoke every interval
 * seconds adds one dot until dotsAmount is reached, then wraps back to none.
 */
using UnityEngine;
using DG.Tweening;

public class ProcessingText : MonoBehaviour {

    public tk2dTextMesh textMesh;
    public LocalizedTextData localizedTextData;
    public LocalizedTextData localizedDotData;
    public int dotsAmount;
    private int dotsCount;

    private string text;
    private string dot;
    public float interval = 0.5f;

    void Start () {
        text = localizedTextData.GetText();
        dot = localizedDotData.GetText();
        // Reserves room for the text plus dotsAmount dots plus three more characters.
        textMesh.maxChars = text.Length + dotsAmount + 3;
        textMesh.SetText(text, false);

        // The method is found by its name string, so renaming UpdateTextRepeating breaks the loop.
        InvokeRepeating("UpdateTextRepeating", interval, interval);
    }

    private void UpdateTextRepeating() {
        string tempDots = string.Empty;
        // With a dotsAmount of 3, the count goes 1, 2, 3, 0, 1, so the bare text shows for one
        // tick out of four.
        if (dotsCount >= dotsAmount) {
            dotsCount = 0;
        } else {
            dotsCount++;
        }
        for (int i = 0; i < dotsCount; i++) {
            tempDots += dot;
        }
        textMesh.SetText(text + tempDots, false);
    }
}
