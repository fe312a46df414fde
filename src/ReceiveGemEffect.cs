using DG.Tweening;
using UnityEngine;

public class ReceiveGemEffect : VisualEffect
{
  public tk2dBaseSprite sprite;
  public Transform glowTransform;
  public float delay;
  public tk2dSpriteData spriteData1;
  public tk2dSpriteData spriteData2;
  public Transform gemIcon;
  public int gemAmount;
  public int gemCount;
  private Transform thisTransform;
  private ObjectPool particlePool;
  /// <summary>
  /// Gems launch within ±60° of up, with force 1500±300, so between 1200 and 1800.
  /// </summary>
  private float explosionForce = 1500f;
  private float explosionForceVariance = 300f;
  private float startAngle = -60f;
  private float endAngle = 60f;

  private void Awake()
  {
    this.thisTransform = this.transform;
    this.particlePool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GemParticle");
  }

  public override void PlayEffect(System.Action onCompleteHandler = null, System.Action onTriggerHandler = null)
  {
    base.PlayEffect(onCompleteHandler, onTriggerHandler);
    this.sprite.SetSprite(this.spriteData1);
    this.sprite.transform.localScale = Vector3.zero;
    this.glowTransform.localScale = Vector3.zero;
    // The sprite pops in, the glow follows 0.1s later, then comes the delay, the sprite swap, the
    // gem burst, and finally a scale-out of both.
    DOTween.Sequence().Append(this.sprite.transform.DOScale(1f, 0.2f)).Insert(0.1f, this.glowTransform.DOScale(1f, 0.2f)).AppendInterval(this.delay).AppendCallback(() => this.sprite.SetSprite(this.spriteData2)).AppendInterval(0.2f).Append(this.DoExplosionTween()).AppendInterval(0.2f).Append(this.sprite.transform.DOScale(0.0f, 0.2f)).Append(this.glowTransform.DOScale(0.0f, 0.2f)).OnComplete<Sequence>(() =>
    {
      this.gameObject.SetActive(false);
      this.glowTransform.DOKill();
    });
    // The glow turns 180° over 4s. Completion kills it in case the sequence outlasts it.
    this.glowTransform.DORotate(new Vector3(0.0f, 0.0f, -180f), 4f, RotateMode.WorldAxisAdd);
    this.gameObject.SetActive(true);
  }

  private Sequence DoExplosionTween()
  {
    Sequence s = DOTween.Sequence();
    // Clamping keeps every particle carrying at least one gem. The field is overwritten, so the
    // lower count persists into later plays. gemAmount must be above zero, or the division below
    // fails.
    if (this.gemCount > this.gemAmount)
      this.gemCount = this.gemAmount;
    // With 7 gems over 3 particles, the amounts are 3, 2 and 2. The remainder goes to the lowest
    // indices, so the amounts always sum to gemAmount.
    int amountPerParticle = this.gemAmount / this.gemCount;
    int amountRemainder = this.gemAmount % this.gemCount;
    for (int i = 0; i < this.gemCount; ++i)
    {
      // Copying i gives each callback its own index instead of the shared loop variable.
      int j = i;
      // Launches are staggered 0.05s apart.
      s.InsertCallback(i * 0.05f, () =>
      {
        GameObject particleObject = this.particlePool.RequestObject();
        ExplosionParticle explosionParticle = particleObject.GetComponent<ExplosionParticle>();
        GemParticle gemParticle = particleObject.GetComponent<GemParticle>();
        gemParticle.amount = amountPerParticle;
        if (j < amountRemainder)
          ++gemParticle.amount;
        // A handler is added per launch and removed on arrival. Without that, a reused pooled
        // particle would credit gems to every earlier subscriber.
        explosionParticle.OnTargetReached += new System.Action<ExplosionParticle>(this.ParticleTargetReached);
        explosionParticle.transform.position = this.thisTransform.position;
        explosionParticle.SetTarget(this.gemIcon);
        Quaternion rotation = Quaternion.AngleAxis(Random.Range(this.startAngle, this.endAngle), Vector3.forward);
        Vector3 direction = rotation * Vector3.up;
        explosionParticle.SetExplosion(direction, this.explosionForce + Random.Range(-this.explosionForceVariance, this.explosionForceVariance));
        particleObject.SetActive(true);
      });
    }
    return s;
  }

  private void ParticleTargetReached(ExplosionParticle particle)
  {
    particle.OnTargetReached -= new System.Action<ExplosionParticle>(this.ParticleTargetReached);
    // The displayed gem total climbs particle by particle as each one arrives.
    PlayerSystem.Instance.AddDisplayedGems(particle.GetComponent<GemParticle>().amount);
    particle.gameObject.SetActive(false);
  }
}
