/*
 * Sprite button whose particle container spins forever. Each one-second loop adds -270 degrees
 * about Z, linearly and incrementally, and the tween is killed on destroy.
 */
using UnityEngine;
using DG.Tweening;

public class RotateLoopParticleButton : SpriteButton {

    public Transform particleSystemContainer;

    protected override void Start () {
        base.Start();
        particleSystemContainer.DOLocalRotate(new Vector3(0, 0, -270), 1f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRecyclable(true);
    }

    private void OnDestroy() {
        particleSystemContainer.DOKill();
    }
}
