using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Plays the intro as one DOTween sequence placed on absolute timestamps.
/// </summary>
public class IntroductionController : MonoBehaviour
{
    public Transform cameraTransform;
    public Transform monsterTransform;
    public Tongue tongue;
    public Transform[] creatures;
    public Transform[] evolvedCreatures;
    public CinematicText cinematicText;
    public PrestigeEffect prestigeEffect;
    public SpriteRenderer shadow;

    public float backgroundAlpha = 0.5f;

    private void Start()
    {
    }

    /// <summary>
    /// Puts the monster, camera, caption and creatures back in their starting state. Play does not
    /// do this.
    /// </summary>
    public void Init()
    {
        monsterTransform.SetPositionY(1576);
        cameraTransform.SetPositionY(-300);

        cinematicText.SetBackgroundAlpha(0);
        cinematicText.SetTextAlpha(0);

        for (int i = 0; i < creatures.Length; i++)
        {
            creatures[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < evolvedCreatures.Length; i++)
        {
            evolvedCreatures[i].gameObject.SetActive(false);
        }
    }

    public void Play(Action onCompleteCallback)
    {
        float time = 0;
        float extraTime = 0f;
        Transform[] orderedCreatures;

        gameObject.SetActive(true);
        shadow.FitToCamera(cameraTransform.GetComponent<Camera>(), RendererExtensions.CameraFitMode.StretchBoth);

        // Insert uses absolute times, and time is only a base offset. Blocks may appear out of
        // order, for example caption 3 at 15 after the creature block at 16.
        Sequence s = DOTween.Sequence()
            //Camera Rise
            .Insert(time, cameraTransform.DOMoveY(0, 5f))
            .InsertCallback(time + 0.2f, () =>
            {
                // Each caption sets text and position at base +0.1 to +0.2. The backdrop fades in
                // over 0.3 s from +0.2 and the text over 1 s from +0.5. Both fade out over 1 s
                // from +5.5.
                cinematicText.GetTransform().SetLocalPositionY(700);
                cinematicText.SetBackgroundAlpha(0);
                cinematicText.SetTextAlpha(0);
                cinematicText.SetText(Language.Get("tutorial_intro_1", Language.Type.Tutorial));
            })
            .Insert(time + 0.2f, cinematicText.GetBackgroundAlphaTween(backgroundAlpha, 0.3f))
            .InsertCallback(time + 0.4f, () =>
            {
            })
            .Insert(time + 0.5f, cinematicText.GetTextAlphaTween(1, 1))

            .Insert(time + 5.5f, cinematicText.GetBackgroundAlphaTween(0, 1))
            .Insert(time + 5.5f, cinematicText.GetTextAlphaTween(0, 1));
            
        time = 6.5f;

        s.InsertCallback(time, () =>
        {
            cinematicText.GetTransform().SetLocalPositionY(-200);
            cinematicText.SetTextAlpha(0);
            cinematicText.SetText(Language.Get("tutorial_intro_2", Language.Type.Tutorial));
        })
        .Insert(time + 0.2f, cinematicText.GetBackgroundAlphaTween(backgroundAlpha, 0.3f))
        .InsertCallback(time + 0.4f, () =>
        {
        })
        .Insert(time + 0.5f, cinematicText.GetTextAlphaTween(1, 1))
        .Insert(time + 5.5f, cinematicText.GetBackgroundAlphaTween(0, 1))
        .Insert(time + 5.5f, cinematicText.GetTextAlphaTween(0, 1));

        // Creature Move
        orderedCreatures = creatures.Shuffle(); ;
        // Moves go along each creature's up axis at 50 units/s, so a 4 s move covers 200. With an
        // odd count, the extra creature falls in the later group.
        for (int i = 0; i < orderedCreatures.Length / 2; i++)
        {
            float moveDur1 = UnityEngine.Random.Range(2f, 6f);
            s.Insert(UnityEngine.Random.Range(0.5f, 6f),
                    orderedCreatures[i].DOMove(orderedCreatures[i].up * 50 * moveDur1, moveDur1).SetRelative());
        }

        for (int i = orderedCreatures.Length / 2; i < orderedCreatures.Length; i++)
        {
            float moveDur1 = UnityEngine.Random.Range(3f, 4f);
            s.Insert(UnityEngine.Random.Range(8.5f, 10f),
                    orderedCreatures[i].DOMove(orderedCreatures[i].up * 50 * moveDur1, moveDur1).SetRelative());
        }

        time = 7.5f;

        float insertTime = 6f;

        // The monster drops 600 over 2 s from 7.5 s. The tongue attack comes at 13.5 s and the
        // rise starts at 15 s.
        s.Insert(time, monsterTransform.DOMoveY(-600, 2).SetEase(Ease.InOutSine).SetRelative())
        .InsertCallback(time + insertTime, () =>
        {
            tongue.StartTongueAttack();

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_ATTACK);
        })
        .Insert(time + 1.5f + insertTime, monsterTransform.DOMoveY(600, 2).SetEase(Ease.InOutSine).SetRelative());

        time = 16;
        for (int i = 0; i < creatures.Length; i++)
        {
            Transform currentCreature = creatures[i];

            float moveDur2 = UnityEngine.Random.Range(1f, 2.9f);

            // Rotates up to point from (0, 900) to the creature, so each creature turns away from
            // that point.
            Quaternion currentCreatureRotation = Quaternion.FromToRotation(Vector3.up, currentCreature.position - new Vector3(0, 900, 0));

            s.Insert(time + extraTime, currentCreature.DORotate(currentCreatureRotation.eulerAngles, 0.1f));
            // extraTime is 0 here, so every creature turns at 16 s and moves from 16.1 s.
            s.Insert(time + extraTime + 0.1f, currentCreature.DOMove(currentCreatureRotation * (Vector3.up * 50) * moveDur2, moveDur2)
                .SetRelative());
            s.InsertCallback(time + extraTime + 0.1f + moveDur2, () =>
            {
                if (currentCreature.gameObject.activeSelf)
                {
                    MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Burrow, currentCreature.position + new Vector3(0, -20, 0));
                }
            });
            // The creature is hidden 2.5 s after the burrow effect.
            s.InsertCallback(time + extraTime + 0.1f + moveDur2 + 2.5f, () =>
            {
                currentCreature.gameObject.SetActive(false);
            });
        }

        time = 15;

        s.InsertCallback(time + 0.1f, () =>
        {
            cinematicText.GetTransform().SetLocalPositionY(0);
            cinematicText.SetTextAlpha(0);
            cinematicText.SetText(Language.Get("tutorial_intro_3", Language.Type.Tutorial));
        })
        .Insert(time + 0.2f, cinematicText.GetBackgroundAlphaTween(backgroundAlpha, 0.3f))
        .InsertCallback(time + 0.4f, () =>
        {

        })
        .Insert(time + 0.5f, cinematicText.GetTextAlphaTween(1, 1))
        .Insert(time + 5.5f, cinematicText.GetBackgroundAlphaTween(0, 1))
        .Insert(time + 5.5f, cinematicText.GetTextAlphaTween(0, 1));


        time = 22;

        s.InsertCallback(time, () =>
        {
            prestigeEffect.PlayEffect();
        });

        time = 23;

        s.InsertCallback(time + 0.1f, () =>
        {
            cinematicText.GetTransform().SetLocalPositionY(-200);
            cinematicText.SetTextAlpha(0);
            cinematicText.SetText(Language.Get("tutorial_intro_4", Language.Type.Tutorial));
        })
        .Insert(time + 0.2f, cinematicText.GetBackgroundAlphaTween(backgroundAlpha, 0.3f))
        .InsertCallback(time + 0.4f, () =>
        {
        })
        .Insert(time + 0.5f, cinematicText.GetTextAlphaTween(1, 1))
        .Insert(time + 5.5f, cinematicText.GetBackgroundAlphaTween(0, 1))
        .Insert(time + 5.5f, cinematicText.GetTextAlphaTween(0, 1));

        time = 31;

        s.InsertCallback(time + 0.1f, () =>
        {
            cinematicText.GetTransform().SetLocalPositionY(0);
            cinematicText.SetTextAlpha(0);
            cinematicText.SetText(Language.Get("tutorial_intro_5", Language.Type.Tutorial));
        })
        .Insert(time + 0.2f, cinematicText.GetBackgroundAlphaTween(backgroundAlpha, 0.3f))
        .InsertCallback(time + 0.4f, () =>
        {
        })
        .Insert(time + 0.5f, cinematicText.GetTextAlphaTween(1, 1))
        .Insert(time + 6, cinematicText.GetBackgroundAlphaTween(0, 2))
        .Insert(time + 6, cinematicText.GetTextAlphaTween(0, 2));

        time = 30;

        // Each group of three evolved creatures gets columns 0, 1 and 2 in shuffled order. With 7
        // creatures, trisize is 3 and only index 6 is filled in the last group. HasIndex skips
        // slots past the end.
        int[] xPositionOrder = { 0, 1, 2 };
        int[] creatureArray = new int[evolvedCreatures.Length];

        int trisize = Mathf.CeilToInt(creatureArray.Length / 3.0f);

        for (int j = 0; j < trisize; j++)
        {
            xPositionOrder = xPositionOrder.Shuffle();
            for (int k = 0; k < 3; k++)
            {
                if (creatureArray.HasIndex(j * 3 + k))
                {
                    creatureArray[j * 3 + k] = xPositionOrder[k];
                }
            }
        }

         // Shuffled again after column assignment, so columns pair with random creatures. This
         // reassigns the field.
         evolvedCreatures = evolvedCreatures.Shuffle();
        for (int i = 0; i < evolvedCreatures.Length; i++)
        {
            Transform currentCreature = evolvedCreatures[i];
            // x spans -450..-150, -150..150 or 150..450 by column, and y is always -750. z steps
            // by -0.001 per index to keep depths distinct.
            currentCreature.localPosition = new Vector3(-450 + (creatureArray[i] * 300) +
                    UnityEngine.Random.Range(0f, 300f),
                    UnityEngine.Random.Range(-750f, -750f), i * -0.001f);

            extraTime = 0;

            // Evolved creatures appear 0.1 s apart starting at 30 s.
            s.InsertCallback(time + extraTime + (i * 0.1f), () =>
            {
                currentCreature.gameObject.SetActive(true);
                Creature c = currentCreature.GetComponent<Creature>();
                MonoSingleton<EffectsManager>.Instance.PlayEffect(
                        c.spawnEffect, currentCreature.position);
                c.EnableMovement();
            });
        }

        // The empty callback at 43 s makes the sequence last at least until then, past caption 5's
        // fade, which ends at 39 s.
        s.InsertCallback(time + 13, () =>
        {
        });

        s.OnComplete(() =>
        {
            if (onCompleteCallback != null)
            {
                // The callback runs once and is then cleared.
                onCompleteCallback();
                onCompleteCallback = null;
            }
        });
    }
}
