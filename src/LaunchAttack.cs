using UnityEngine;
using DG.Tweening;

/// <summary>
/// Base for projectiles launched at creatures. Each instance launches once, until Reset clears
/// hasLaunched. OnEnable and Die both call Reset.
/// </summary>
public class LaunchAttack : MonoBehaviour {

    [Header("VisualEffect")]
    [Space(5f)]
    public Renderer imageRenderer;

    protected const string monsterTongueLayer = "MonsterTongue";
    protected const string effectLayer = "Effects";
    protected const string creatureLayer = "Creatures";

    [Header("Launch")]
    public float speed = 1000f;

    [Header("Collision")]
    [Space(5f)]
    public string layerMask = "Creature";

    protected Transform myTransform;

    private bool hasLaunched;

    /// <summary>
    /// Launch the attack
    /// </summary>
    public void Launch(Vector3 launchPos, Vector3 targetPos, float thresholdY) {

        // A second Launch before Reset is ignored, so an instance cannot be relaunched mid-flight.
        if (!hasLaunched) {
            hasLaunched = true;

            transform.position = launchPos;

            LaunchBehaviorCurve(targetPos, thresholdY);
        }
    }

    public void Launch(Vector3 launchPos, Vector3 targetPos) {
        if (!hasLaunched) {
            hasLaunched = true;

            transform.position = launchPos;

            LaunchBehaviorCurve(targetPos, 976f);
        }
    }

    /// <summary>
    /// Builds the launch sequence towards the target position.
    /// </summary>
    protected virtual void LaunchBehaviorCurve(Vector3 targetPos, float thresholdY = 976f) {

        Sequence launchSequence = DOTween.Sequence();

        // Runs on every update, so the sprite moves to the effect layer on the first frame it
        // drops below thresholdY.
        launchSequence.OnUpdate(() => { OnAfterMouth(thresholdY); });

        launchSequence.Append(DoBehaviourTween(targetPos));

        // On completion the renderer goes back to the tongue layer.
        launchSequence.OnComplete(() => { SwitchLayer(monsterTongueLayer); });
    }

    protected virtual Sequence DoBehaviourTween(Vector3 targetPos) {
        Sequence tweenSq = DOTween.Sequence();

        return tweenSq;
    }

    protected virtual void OnAfterMouth(float y) {

        if (imageRenderer.sortingLayerName != effectLayer)
        {
            if (transform.position.y < y)
            {
                SwitchLayer(effectLayer);
            }
        }
    }

    protected virtual void Reset() {
        if (imageRenderer.sortingLayerName != monsterTongueLayer) {
            SwitchLayer(monsterTongueLayer);
        }

        hasLaunched = false;
    }

    protected void SwitchLayer(string layer) {
        imageRenderer.sortingLayerName = layer;
    }

    protected void ChangeOrderNo(int orderNo) {
        imageRenderer.sortingOrder = orderNo;
    }

    protected virtual void Die() {
        // Reset runs before deactivation, so a pooled object comes back on the tongue layer and
        // ready to launch again.
        Reset();
        gameObject.SetActive(false);
    }

    private void OnEnable() {
        Reset();
    }

    private void OnDisable() {

    }
}
