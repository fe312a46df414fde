using UnityEngine;
using System.Collections.Generic;

public class Tongue : MonoBehaviour
{
    public TongueColliderDetection[] detectors;
    public Renderer tongueRenderer;
    public Texture2D[] tongueTextures;

    private bool isAttacking = false;
    public bool IsAttacking => isAttacking;

    private Animation thisAnimation;
    private AnimationState tongueAttackAnimation;
    private List<AnimationState> allAnimationsList;

    private void Start() {
        //Set the Animation component
        thisAnimation = GetComponent<Animation>();
        //Turn the Animation object into a List<AnimationState> object
        allAnimationsList = new List<AnimationState>();
        foreach (AnimationState clip in thisAnimation) {
            allAnimationsList.Add(clip);
        }
        // The first clip in the Animation component is the default attack, so the component needs
        // at least one clip.
        tongueAttackAnimation = allAnimationsList[0];

        // Enabled at normalized time 1, the attack state holds its final frame until the first
        // StartTongueAttack.
        tongueAttackAnimation.enabled = true;
        tongueAttackAnimation.normalizedTime = 1;
    }

    public void StartTongueAttack() {
        //Play the tongue attack animation
        thisAnimation.Play(tongueAttackAnimation.name);

        isAttacking = true;
    }

    public void StopTongueAttack() {
        // Does nothing unless an attack is running, so repeated calls are harmless.
        if (isAttacking) {
            // Disabled creatures are gathered first so Die can change allActiveCreatures without
            // breaking the enumeration.
            List<Creature> disabledCreatures = new List<Creature>();

            foreach (Creature activeCreature in CreatureSpawnManager.Instance.allActiveCreatures) {
                if (activeCreature.currentState == Creature.State.Disabled) {
                    disabledCreatures.Add(activeCreature);
                }
            }

            foreach (Creature disabledCreature in disabledCreatures) {
                disabledCreature.Die();
                EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Death, disabledCreature.Transform.position, Quaternion.LookRotation(disabledCreature.Transform.position - MonsterSystem.Instance.ActiveMonster.GetBodyPosition()));
            }

            // Skips to the end of the animation; isAttacking stays true until TongueAttackEnd
            // runs.
            tongueAttackAnimation.normalizedTime = 1;
        }
    }

    //This function is called on the last frame of the animation
    public void TongueAttackEnd() {
        isAttacking = false;

        //Clear all of the creatures in the hit boxes
        foreach (TongueColliderDetection detector in detectors) {
            detector.ClearCreaturesOnTongue();
        }
    }

    public void RandomizeTongueAttackAnimation() {
        // Takes effect on the next StartTongueAttack; the pick may repeat the current clip.
        tongueAttackAnimation = RandomEx.Choice(allAnimationsList);
    }

    public void SetTongueAttackAnimation(AnimationState animationState) {
        tongueAttackAnimation = animationState;
    }

    public AnimationState GetCurrentAttackAnimation() {
        return tongueAttackAnimation;
    }

    public void ChangeTongueTexture(TextureStyle textureStyle) {
        int enumValue = (int)textureStyle;
        if (tongueTextures.HasIndex(enumValue)) {
            // Renderer.material gives this renderer its own material instance, so other users of
            // the material are unaffected.
            tongueRenderer.material.mainTexture = tongueTextures[enumValue];
        }
    }

    /// <summary>
    /// Each style indexes tongueTextures by its position, so this order must match the array.
    /// </summary>
    public enum TextureStyle {
        Tongue_1,
        Tongue_2,
        Tongue_3,
        Tongue_4,
        Tongue_5,
    }
}
