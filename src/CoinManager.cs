using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Spawns gold, gem and relic drops from named pools and flies coin particles to the gold icon.
/// Gold from arrived particles is batched here and credited on a half-second timer.
/// </summary>
public class CoinManager : MonoSingleton<CoinManager> {

    public Area coinSpawnArea;
    public Area coinDropArea;
    public Transform coinBurstPosition;
    public Transform goldCoinIcon;
    public Transform gemIcon;
    public Transform relicIcon;
    public tk2dSpriteData[] randomCoinSprite;
    private ObjectPool coinPool;
    private ObjectPool gemPool;
    private ObjectPool relicPool;
    private ObjectPool coinParticlePool;

    private BigNumber pooledGoldAmount;

    public void StartGame() {
        coinPool = ObjectPoolManager.Instance.GetPool("Coin");
        gemPool = ObjectPoolManager.Instance.GetPool("Gem");
        relicPool = ObjectPoolManager.Instance.GetPool("Relic");
        coinParticlePool = ObjectPoolManager.Instance.GetPool("CoinEffect");

        // StartGame must run before any Create call, since the pools stay null until here. The
        // first credit runs after 0.1 s, then every 0.5 s.
        InvokeRepeating("CheckPooledGoldAmount", 0.1f, 0.5f);
    }

    public void CreateCoinExplosion(BigNumber totalAmount, int numberOfCoins, Vector3? spawnPosition = null) {
        BigNumber roundedTotal = BigNumber.Round(totalAmount);
        // Capping the count at the rounded total keeps every coin worth at least one.
        if (numberOfCoins > roundedTotal) {
            numberOfCoins = roundedTotal.ToInt32();
        }
        // The total is split evenly and the remainder is spread one unit at a time. For example,
        // 10 over 3 coins gives amountPerCoin = 3 and remainder = 1, so the coins are worth 4, 3 and 3.
        BigNumber amountPerCoin = BigNumber.Floor(roundedTotal / numberOfCoins);
        BigNumber remainder = BigNumber.Round(roundedTotal - amountPerCoin * numberOfCoins);
        int extraCoinCount = remainder.ToInt32();
        BigNumber currentCoinAmount = new BigNumber();

        for (int i = 0; i < numberOfCoins; i++) {
            Vector3 endPosition = coinDropArea.GetRandomPosition();
            if (extraCoinCount > i) {
                currentCoinAmount = BigNumber.ONE;
            }
            else {
                currentCoinAmount = BigNumber.ZERO;
            }
            // With no spawn position given, each coin starts at its own random point.
            CreateCoinDrop(amountPerCoin + currentCoinAmount, spawnPosition == null ? coinSpawnArea.GetRandomPosition() : spawnPosition.Value, endPosition);
        }
    }

    public void CreateCoinDrop(BigNumber amount, Vector3 startPosition, Vector3 endPosition) {
        var coinObject = SpawnCoin(amount, startPosition);

        var coin = coinObject.GetComponent<Coin>();
        // The coin draws on the "CoinDrop" layer while flying and moves to "Coins" once it lands.
        coin.coinRenderer.sortingLayerName = "CoinDrop";

        coinObject.transform.DOMove(endPosition, 0.5f).SetEase(Ease.OutExpo).OnComplete(() => {
            coin.coinRenderer.sortingLayerName = "Coins";
        });
    }

    public GameObject SpawnCoin(BigNumber amount, Vector3 position) {
        var coinObject = coinPool.RequestObject();
        var coin = coinObject.GetComponent<Coin>();
        coin.sprite.SetSprite(randomCoinSprite.Choice());
        coin.amount = amount;
        coin.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
        // Finishing any tween left over from the object's previous use stops it from overriding
        // the new position.
        coin.transform.DOComplete();
        coin.SetPosition(position);
        coinObject.SetActive(true);
        return coinObject;
    }

    public void PoolGold(BigNumber amount) {
        pooledGoldAmount += amount;
    }

    public void ClearPooledGold() {
        pooledGoldAmount = BigNumber.ZERO;
    }

    void LateUpdate() {
    }

    public void CheckPooledGoldAmount() {
        // Resetting after crediting means each particle's amount is added only once.
        if (pooledGoldAmount > BigNumber.ZERO) {
            PlayerSystem.Instance.AddDisplayedGold(pooledGoldAmount);
            StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGold, pooledGoldAmount.ToDouble());
            UIManager.Instance.PlayGoldReceivedAnimation();
            pooledGoldAmount = BigNumber.ZERO;
        }
    }

    public void CreateGemExplosion(int totalAmount, Vector3? spawnPosition = null) {

        // Every gem is worth one, so totalAmount is also the number of gems spawned.
        int currentGemAmount = 1;

        for (int i = 0; i < totalAmount; i++) {
            Vector3 endPosition = coinDropArea.GetRandomPosition();
            CreateGemDrop(currentGemAmount, spawnPosition == null ? coinSpawnArea.GetRandomPosition() : spawnPosition.Value, endPosition);
        }
    }

    public void CreateGemDrop(int amount, Vector3 startPosition, Vector3 endPosition) {
        var gemObject = gemPool.RequestObject();
        var gem = gemObject.GetComponent<Gem>();
        gem.amount = amount;
        gem.transform.DOComplete();
        gem.SetPosition(startPosition);
        gemObject.SetActive(true);
        gem.transform.DOMove(endPosition, 0.5f).SetEase(Ease.OutExpo);
    }

    public void CreateRelicExplosion(int totalAmount, Vector3? spawnPosition = null) {
        int currentRelicAmount = 1;

        for (int i = 0; i < totalAmount; i++) {
            Vector3 endPosition = coinDropArea.GetRandomPosition();
            CreateRelicDrop(currentRelicAmount, spawnPosition == null ? coinSpawnArea.GetRandomPosition() : spawnPosition.Value, endPosition);
        }
    }

    public void CreateRelicDrop(int amount, Vector3 startPosition, Vector3 endPosition) {
        var relicObject = relicPool.RequestObject();
        var relic = relicObject.GetComponent<Relic>();
        relic.amount = amount;
        relic.transform.DOComplete();
        relic.SetPosition(startPosition);
        relicObject.SetActive(true);
        relic.transform.DOMove(endPosition, 0.5f).SetEase(Ease.OutExpo);
    }

    public void CreateCoinParticleExplosion(BigNumber totalAmount, int numberOfCoins, Vector3 originPosition, float explosionForce, float explosionForceVariance, float startAngle = 0, float endAngle = 360) {
        BigNumber roundedTotal = BigNumber.Round(totalAmount);
        if (numberOfCoins > roundedTotal) {
            numberOfCoins = roundedTotal.ToInt32();
        }
        BigNumber amountPerCoin = BigNumber.Floor(roundedTotal / numberOfCoins);
        BigNumber remainder = BigNumber.Round(roundedTotal - amountPerCoin * numberOfCoins);
        int extraCoinCount = remainder.ToInt32();
        BigNumber currentCoinAmount = new BigNumber();

        for (int i = 0; i < numberOfCoins; i++) {
            if (extraCoinCount > i) {
                currentCoinAmount = BigNumber.ONE;
            }
            else {
                currentCoinAmount = BigNumber.ZERO;
            }
            var coinObject = coinParticlePool.RequestObject();
            var sprite = coinObject.GetComponent<tk2dBaseSprite>();
            sprite.SetSprite(randomCoinSprite.Choice());

            Transform coinTransform = coinObject.transform;
            coinTransform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
            coinTransform.position = originPosition;
            coinObject.GetComponent<CoinParticle>().amount = amountPerCoin + currentCoinAmount;

            // Setup Diffusion Particle
            var particle = coinObject.GetComponent<ExplosionParticle>();
            // This is removed again on arrival, so a reused particle never stacks handlers or
            // credits twice.
            particle.OnTargetReached += CoinParticleTargetReached;
            particle.SetTarget(CoinManager.Instance.goldCoinIcon);

            // The angle is picked in degrees about Z and rotates the up vector. The defaults cover
            // a full circle.
            Quaternion rot = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
            Vector3 dir = rot * Vector3.up;
            // The force varies by up to the variance either way.
            particle.SetExplosion(dir, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));
            coinObject.SetActive(true);
        }
    }

    void CoinParticleTargetReached(ExplosionParticle explosionParticle) {
        explosionParticle.OnTargetReached -= CoinParticleTargetReached;
        // Gold is not credited here; it waits for the next timer tick.
        CoinManager.Instance.PoolGold(explosionParticle.GetComponent<CoinParticle>().amount);
        explosionParticle.gameObject.SetActive(false);
    }

}
