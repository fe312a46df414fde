using UnityEngine;
using DG.Tweening;

/// <summary>
/// The beam is stretched by scaling laserParent along y, moved by scrolling the texture offset, and
/// shown or hidden by fading the material alpha.
/// </summary>
public class LaserWithMesh : MonoBehaviour, ILaser
{
    [Header("Properties")]
    public Transform laserParent;
    public Transform target;
    public Transform point;
    public MeshRenderer laserMesh;
    public string textNameInMat = "_MainTex";

    [Space(1)]
    public ParticleSystem explosionSystem;
    public ParticleSystem glowSystem;
    public ParticleSystem[] clearPS;

    private const string effectLayer = "Effects";

    private float yScaleFactor = 1f;
    private float newYScale;
    private Material laserMat;
    private float randomSpeed;
    private bool isAnimating;

    #region ILaser

    /// <summary>
    /// Hides Component.transform, so every `transform` in this class, including in SetTarget and
    /// Init, reads laserParent.
    /// </summary>
    public Transform transform
    {
        get { return laserParent; }
    }

    #endregion

    #region Outer scope methods

    public void StartLaser()
    {
        if (isAnimating)
            StopAnimate();

        // Starts at y scale 2000 until SetTarget sets the length from the target distance.
        SetLaserScaleY(2000);

        glowSystem.Play(true);

        InternalAnimate(true);
    }

    public void EndLaser()
    {
        glowSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        explosionSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        if (clearPS != null)
        {
            for (int i = 0; i < clearPS.Length; i++)
            {
                clearPS[i].Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }
        InternalAnimate(false);
    }

    public void Update()
    {
    }

    public void SetTarget(Vector3 targetPos)
    {
        // Set y scale
        var t = transform;
        // Scale is distance × yScaleFactor. If Init saw scale 10 over a 200-unit gap, the factor
        // is 0.05 and a 400-unit target gives 20.
        var dist = MathUtils.CalculateXYDistance(targetPos, t.transform.position);
        newYScale = dist * yScaleFactor;
        SetLaserScaleY(newYScale);
    }

    public void ResetLasers()
    {
        explosionSystem.Stop(true);
        glowSystem.Stop(true);
    }

    public void PlayHitEffects()
    {
        explosionSystem.Play(true);
    }

    public void StopHitEffects()
    {
        explosionSystem.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
        // The first call clears only this system's particles, and the second stops emission on its
        // children as well.
        explosionSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    #endregion

    #region Inner scope methods

    void InternalAnimate(bool isActive)
    {
        if (isActive)
        {
            FadeIn(newYScale, 0.1f);
            Animate();
        }
        else
        {
            FadeOut(0f, 0.2f);
        }
    }

    void FadeIn(float yScale, float duration)
    {
        SetAlpha(0);
        laserMat.DOFade(1f, duration);
    }

    void FadeOut(float yScale, float duration)
    {
        SetAlpha(1f);
        laserMat.DOFade(0f, duration)
            .OnComplete(() =>
                {
                    StopAnimate();
                });
    }

    void SetAlpha(float a)
    {
        // A zero-duration tween sets alpha immediately.
        laserMat.DOFade(a, 0f);
    }

    void Animate()
    {
        var offsetY = Random.Range(-100f, 0f);
        SetMatOffsetY(offsetY);
        // First eases 0.1 below a random start in 0.1 s, then loops relative steps of -randomSpeed
        // every 0.1 s, about 2 to 2.5 units per second, until StopAnimate kills it.
        laserMat.DOOffset(new Vector2(0, offsetY - 0.1f), 0.1f)
            .OnComplete(delegate
                {
                    laserMat.DOOffset(new Vector2(0, -randomSpeed), 0.1f)
                    .SetLoops(-1, LoopType.Incremental)
                    .SetRelative();
                });

        isAnimating = true;
    }

    void StopAnimate()
    {
        // Kills the scroll loop and any fades. The offset is reset so the next Animate starts from
        // its own random point.
        laserMat.DOKill();
        laserParent.DOKill();
        SetMatOffsetY(0f);
        isAnimating = false;
    }

    void Init()
    {
        // Renderer.material gives this renderer its own material instance, so fades and offsets do
        // not reach other renderers.
        laserMat = laserMesh.material;
        randomSpeed = Random.Range(0.2f, 0.25f);

        var xyDist = MathUtils.CalculateXYDistance(target.position, point.position);
        var currentScale = transform.localScale.y;
        yScaleFactor = currentScale / xyDist;

        SetLaserScaleY(2000f);
        SetAlpha(0f);
    }

    void SetMatOffsetY(float y)
    {
        laserMat.SetTextureOffset(textNameInMat, new Vector2(laserMat.GetTextureOffset(textNameInMat).x, y));
    }

    void SetLaserScaleY(float y)
    {
        laserParent.localScale = new Vector3(laserParent.localScale.x, y, laserParent.localScale.z);
        UpdateParticlePos();
    }

    void UpdateParticlePos()
    {
        var pos = target.position;
        // Particles follow target and point in x and y but keep their own z.
        explosionSystem.transform.position = new Vector3(pos.x, pos.y, explosionSystem.transform.position.z);
        pos = point.position;
        glowSystem.transform.position = new Vector3(pos.x, pos.y, glowSystem.transform.position.z);
    }

    void InitSortingLayer()
    {
        laserMesh.sortingLayerName = effectLayer;
    }

    #endregion

    #region MonoBehaviour implements

    void Awake()
    {
        Init();
    }

    #endregion
}
