using UnityEngine;

/// <summary>
/// Hit eye sprites revert to the normal sprite about 0.1 s after being set.
/// </summary>
public class MonsterAnimationController : MonoBehaviour {

    private const float EYE_RESET_TIME = 0.1f;

    public SkinnedMeshRenderer bodyMeshRenderer;

    public SpriteRenderer[] finSpriteRenderer;
    public SpriteRenderer eyesLeftSpriteRenderer;
    public SpriteRenderer eyesRightSpriteRenderer;

    public Sprite eyesNormalSpriteAnimation;
    public Sprite[] eyesHitSpriteAnimation;

    public Transform centerVertexController;

    public Animation thisAnimation;

    private float time;
    private bool isEyesChanged = false;

    private void Update () {
        // time counts down every frame. Eyes reset on the first frame after it falls below zero.
        if(isEyesChanged && time < 0f) {
            ChangeEyesNormalSprite();
        }

        time -= Time.deltaTime;
	}

    private void OnEnable() {
        // Re-enabling always returns to idle with normal eyes.
        PlayIdleAnimation();
    }

    public void PlayIdleAnimation() {
        thisAnimation.Blend("idle", 1f, 0.02f);
        ChangeEyesNormalSprite();
    }

    public void PlayHitLeftAnimation() {
        thisAnimation.Blend("hit_left", 1f, 0.02f);
        ChangeEyesHitLeftSprite();
    }

    public void PlayHitRightAnimation() {
        thisAnimation.Blend("hit_right", 1f, 0.02f);
        ChangeEyesHitRightSprite();
    }

    public void PlayRandomHitAnimation() {
        if (RandomEx.SplitChance()) {
            PlayHitLeftAnimation();
        }
        else {
            PlayHitRightAnimation();
        }
    }

    public void StopAnimation() {
        thisAnimation.Stop();
    }

    public void ChangeEyesRandomHitSprite() {
        // The two eyes are picked independently and may differ.
        eyesLeftSpriteRenderer.sprite = RandomEx.Choice(eyesHitSpriteAnimation);
        eyesRightSpriteRenderer.sprite = RandomEx.Choice(eyesHitSpriteAnimation);
        time = EYE_RESET_TIME;
        isEyesChanged = true;
    }

    public void ChangeEyesNormalSprite() {
        eyesLeftSpriteRenderer.sprite = eyesNormalSpriteAnimation;
        eyesRightSpriteRenderer.sprite = eyesNormalSpriteAnimation;
        isEyesChanged = false;
    }

    public void ChangeEyesHitLeftSprite() {
        // The left and right variants swap indices 0 and 1, so eyesHitSpriteAnimation needs at
        // least two entries.
        eyesLeftSpriteRenderer.sprite = eyesHitSpriteAnimation[0];
        eyesRightSpriteRenderer.sprite = eyesHitSpriteAnimation[1];
        time = EYE_RESET_TIME;
        isEyesChanged = true;
    }

    public void ChangeEyesHitRightSprite() {
        eyesLeftSpriteRenderer.sprite = eyesHitSpriteAnimation[1];
        eyesRightSpriteRenderer.sprite = eyesHitSpriteAnimation[0];
        time = EYE_RESET_TIME;
        isEyesChanged = true;
    }

    public void ChangeEyesHitBothSprite() {
        eyesLeftSpriteRenderer.sprite = eyesHitSpriteAnimation[1];
        eyesRightSpriteRenderer.sprite = eyesHitSpriteAnimation[1];
        time = EYE_RESET_TIME;
        isEyesChanged = true;
    }
}
