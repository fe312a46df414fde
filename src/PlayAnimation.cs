using UnityEngine;

/// <summary>
/// Previews animations: idle on start, keys 1 and 2 for left and right hits. It uses
/// MonsterAnimationController when present, otherwise it blends legacy Animation clips directly.
/// </summary>
public class PlayAnimation : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        if (GetComponent<MonsterAnimationController>() != null)
        {
            GetComponent<MonsterAnimationController>().PlayIdleAnimation();
        }
        else
        {
            // The fallback needs an Animation component holding a clip with this exact name. It
            // blends to full weight over 0.02 s.
            GetComponent<Animation>().Blend("idle", 1f, 0.02f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            if (GetComponent<MonsterAnimationController>() != null)
            {
                GetComponent<MonsterAnimationController>().PlayHitLeftAnimation();
            }
            else
            {
                GetComponent<Animation>().Blend("hit_left", 1f, 0.02f);
            }
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            if (GetComponent<MonsterAnimationController>() != null)
            {
                GetComponent<MonsterAnimationController>().PlayHitRightAnimation();
            }
            else
            {
                GetComponent<Animation>().Blend("hit_right", 1f, 0.02f);
            }
        }
    }
}
