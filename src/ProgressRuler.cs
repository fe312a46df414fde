/*
 * Draws a vertical distance ruler of up to numberOfMetrics pooled labels. The newest label sits at
 * the top at full scale, and older ones are shrunk and faded. SetProgress rebuilds the labels
 * around a value without animation. MoveRulerForward spawns labels above the top one, then builds
 * one DOTween sequence that slides the ruler down, shrinks the old top labels and refades all
 * labels. At the end of the sequence, the surplus oldest labels are returned to the pool.
 * currentProgress is shared by both methods and holds the value of the top label.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ProgressRuler : MonoBehaviour {
    
    public tk2dTextMesh textPrefab;
    public int numberOfMetrics;
    public Color normalColor;
    public Color miniBossColor;
    public Color bossColor;

    private static Vector3 CURRENT_PROGRESS_SCALE = new Vector3(1, 1, 1);
    private static Vector3 PAST_PROGRESS_SCALE = new Vector3(0.6f, 0.6f, 0.6f);

    private Transform thisTransform;
    private tk2dTextMesh[] metricsText;
    private float distancePerMetric;
    private Sequence sequence;
    private int currentProgress = 1;

    private const string METRIC_UNIT = "M";

    private ObjectPool _rulerTextPool;
    private ObjectPool RulerTextPool {
        get {
            if (_rulerTextPool == null) {
                _rulerTextPool = ObjectPoolManager.Instance.GetPool("ProgressRulerText");
            }
            return _rulerTextPool;
        }
    }

    private List<tk2dTextMesh> rulerTextList = new List<tk2dTextMesh>();

    void Awake() {
        thisTransform = transform;
        // Any child objects placed in the scene are removed, so only pooled labels make up the
        // ruler.
        distancePerMetric = GameManager.Instance.distancePerProgress;
        thisTransform.ClearChildren();
    }

    public void SetProgress(int progress) {
        currentProgress = progress;

        float startPositionY;
        // Reusing the current top label's height keeps the rebuilt top in the same place. With no
        // labels, the ruler's own position is used.
        if (rulerTextList.Count == 0) {
            startPositionY = thisTransform.position.y;
        } else {
            startPositionY = rulerTextList[rulerTextList.Count - 1].transform.position.y;
        }
        foreach (var rulerText in rulerTextList) {
            rulerText.gameObject.SetActive(false);
            RulerTextPool.ReturnObject(rulerText.gameObject);
        }
        rulerTextList.Clear();

        for (int i = 0; i < numberOfMetrics; ++i) {
            // Labels run from currentProgress - numberOfMetrics + 1 up to currentProgress. For
            // example, progress 2 with 5 metrics gives -2 to 2; the negatives are skipped, leaving
            // 0, 1 and 2.
            int metricCount = currentProgress + i - numberOfMetrics + 1;
            if (metricCount < 0) {
                continue;
            }
            // Slot i sits numberOfMetrics - 1 - i metrics below the top and has an alpha of
            // (i+1)/numberOfMetrics. With 5 metrics, the alpha runs from 0.2 at the bottom to 1 at
            // the top.
            tk2dTextMesh newText = CreateRulerText(metricCount, (i - numberOfMetrics + 1) * distancePerMetric + startPositionY, (float)(i+1) / numberOfMetrics, PAST_PROGRESS_SCALE);
            rulerTextList.Add(newText);
        }
        
        // Only the top label is at full scale; all the others are at the past scale.
        tk2dTextMesh currentText = rulerTextList[rulerTextList.Count - 1];
        currentText.scale = CURRENT_PROGRESS_SCALE;
    }

    public void MoveRulerForward(int moveProgress = 1, float tweenDuration = 1f) {
        if (moveProgress <= 0) {
            return;
        }
        // The time is split evenly across the steps, so 3 steps over 1 second gives about 0.33
        // seconds each.
        float tweenDurationEach = tweenDuration / moveProgress;

        // Jumps any running sequence with this id to its end first, so the top label's height is read
        // where that move leaves it. Its trim callback does not run here; the new sequence's trim
        // removes those labels too, and the count below includes them.
        this.DOComplete();
        float startPositionY = rulerTextList[rulerTextList.Count - 1].transform.position.y;
        int startRulerTextListCount = rulerTextList.Count;

        sequence = DOTween.Sequence();
        sequence.SetEase(Ease.InOutSine);
        sequence.SetId(this);

        // Move ruler down
        sequence.Append(thisTransform.DOMoveY(-distancePerMetric * moveProgress, tweenDuration).SetRelative());

        // Create new progress metric objects above the last one
        for (int i = 0; i < moveProgress; ++i) {
            int progressCount = currentProgress + i + 1;
            // New labels go one metric apart above the previous top label, with values from
            // currentProgress+1 upwards. They start transparent at full scale.
            tk2dTextMesh newText = CreateRulerText(progressCount, (i + 1) * distancePerMetric + startPositionY, 0, CURRENT_PROGRESS_SCALE);
            rulerTextList.Add(newText);
        }

        // Shrink previous texts to past size
        for (int i = 0; i < moveProgress; ++i) {
            // Picks the old top label and every new label except the last, each in its own time
            // slot. For example, 5 old labels with moveProgress 2 give indices 4 and 5.
            tk2dTextMesh prevText = rulerTextList[rulerTextList.Count - moveProgress + i - 1];
            sequence.Insert(tweenDurationEach * i, prevText.DOToScale(PAST_PROGRESS_SCALE, tweenDurationEach));
        }

        // Adjust metric alpha
        for (int i = 0; i < rulerTextList.Count; ++i) {
            // With 5 metrics, 5 starting labels and moveProgress 2 (7 labels), indices 0 and 1
            // fade to 0 and indices 2 to 6 end at 0.2 to 1.
            float endAlpha = (float)(i - moveProgress + 1 + (numberOfMetrics - startRulerTextListCount)) / numberOfMetrics;
            endAlpha = Mathf.Clamp01(endAlpha);

            // In the same example, with a duration of 1, indices up to 4 start at 0, index 5
            // starts at 0.5 and index 6 starts at 1.
            float alphaStartDelay = ((float)(i - (numberOfMetrics - 1))) / moveProgress * tweenDuration;
            alphaStartDelay = Mathf.Clamp(alphaStartDelay, 0, tweenDuration);

            // Lower indices fade faster, and the fade is cut so it ends by the sequence end; index
            // 0 snaps immediately.
            float tweenDurationFade = i * tweenDurationEach;
            tweenDurationFade = Mathf.Clamp(tweenDurationFade, 0, tweenDuration - alphaStartDelay);

            sequence.Insert(alphaStartDelay, rulerTextList[i].DOToAlpha(endAlpha, tweenDurationFade));
        }

        // Adjust new metric alpha
        for (int i = 0; i < moveProgress; ++i) {
            tk2dTextMesh newText = rulerTextList[rulerTextList.Count - moveProgress + i];
            float delay = i * tweenDurationEach;
            sequence.Insert(delay, newText.DOToAlpha(1, tweenDurationEach));
        }

        // Runs after every tween. It trims the oldest labels until numberOfMetrics remain and
        // returns them to the pool.
        sequence.AppendCallback(() => {
            while (rulerTextList.Count > numberOfMetrics) {
                rulerTextList[0].gameObject.SetActive(false);
                RulerTextPool.ReturnObject(rulerTextList[0].gameObject);
                rulerTextList.Remove(rulerTextList[0]);
            }
        });

        // Advanced immediately rather than at the sequence end, so a call made mid-animation
        // numbers from the new value.
        currentProgress += moveProgress;
    }

    private string GetProgressText(int progress) {
        return string.Format(Language.Get("ui_textformat_meter"), progress);
    }

    private tk2dTextMesh CreateRulerText(int progressCount, float positionY, float alpha, Vector3 scale) {
        var poolObject = RulerTextPool.RequestObject();
        var newText = poolObject.GetComponent<tk2dTextMesh>();
        newText.SetText(GetProgressText(progressCount), false);
        // The 50 test comes first because multiples of 50 are also multiples of 10. So 100 is a
        // boss label, 30 is a mini boss label and 37 is a normal label.
        if (progressCount % 50 == 0) {
            newText.color = bossColor;
        } else if (progressCount % 10 == 0) {
            newText.color = miniBossColor;
        } else {
            newText.color = normalColor;
        }
        // Zeroing the local position drops any stale offset on a reused pooled label before its
        // height is set.
        newText.transform.localPosition = Vector3.zero;
        newText.transform.SetPositionY(positionY);
        newText.SetAlpha(alpha);
        newText.scale = scale;
        newText.gameObject.SetActive(true);
        return newText;
    }
}
