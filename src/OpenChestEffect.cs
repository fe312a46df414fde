using DG.Tweening;
using UnityEngine;

public class OpenChestEffect : VisualEffect {
    public tk2dBaseSprite chestSprite;
    public ParticleSystem chestFragmentsParticleSystem;
    public AlphaLoopTween glowLoopTween;
    public tk2dBaseSprite glowSprite;

    public ChestCustomCreaturePartUI[] parts;
    public Transform[] partPositions;
    
    public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler = null) {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        for (int i = 0; i < parts.Length; i++) {
            // Every part restarts from the effect's local position before flying out.
            parts[i].transform.localPosition = transform.localPosition;
            parts[i].SetTextAlpha(0f);
        }

        Sequence sequence = DOTween.Sequence();

        // Stops tweens tied to the glow loop so they cannot fight the fade to zero below.
        DOTween.Kill(glowLoopTween);
        sequence.AppendCallback(() => { MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_SHAKE); });
        sequence.Append(chestSprite.transform.DOShakePosition(1f, new Vector3(40f, 40f), 30));
        sequence.Join(chestSprite.transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 1f));
        sequence.Join(glowSprite.DOToAlpha(0f, 1f));
        sequence.AppendCallback(() => {
            chestSprite.transform.localScale = Vector3.zero;
            chestFragmentsParticleSystem.Play();
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_BURST);
        });

        // Captured after the shake and burst, which is 1 second. All parts start flying out
        // together at that moment.
        var moveDuration = sequence.Duration();
        for (int i = 0 ; i < parts.Length; ++i)
        {
            var part      = parts[i];
            // partPositions needs at least as many entries as parts. Copies are made per iteration
            // so each closure keeps its own part and position.
            var tempPosition = partPositions[i].localPosition;
            sequence.InsertCallback(moveDuration, () =>
            {
                part.gameObject.SetActiveWithCheck(true);
                part.HideItem();
            });
            sequence.Insert(moveDuration, part.transform.DOLocalMove(tempPosition, 0.3f).SetEase(Ease.OutQuad));
        }
        sequence.AppendInterval(0.5f);
        // Reveals play one after another, 1 second each including the 0.3 gap. Three parts take 3
        // seconds after the 0.5 pause.
        for (int i= 0 ; i < parts.Length; ++i)
        {
            var part = parts[i];
            sequence.AppendCallback(() => { MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_ITEM); });
            sequence.Append(part.RevealItem(0.7f));
            sequence.Join(part.FadeInText(0.7f, 0.3f));
            sequence.AppendInterval(0.3f);
        }
        sequence.OnComplete(() => {
            InvokeCompleteEvent();
        });
    }
}
