using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GoldenStingrayEffect : MonoBehaviour
{
    public Area coinSpawnArea;
    public BigNumber totalAmount;
    public Animator animator;

	void Start ()
	{
		
	}

    public void StartSpawnCoins()
    {
        StartCoroutine(SpawnCoinsCoroutine());
    }

    IEnumerator SpawnCoinsCoroutine()
    {
        // Loop granularity control, bigger the value, lesser the loops.
        const int loops = 50;
        const float duration = 0.4f;
        float interval = duration / loops;
        int coinsPerSpawn = 3;
        int totalNumberOfCoins = coinsPerSpawn * loops;

        // totalAmount is split over 150 coins (3 per spawn × 50). The first `remainder` coins
        // carry one extra unit, e.g. 1000 gives 100 coins of 7 and 50 of 6.
        BigNumber amountPerCoin = BigNumber.Floor(totalAmount / (BigNumber)totalNumberOfCoins);
        BigNumber remainderBigNumber = totalAmount - amountPerCoin * (BigNumber)totalNumberOfCoins;
        int remainder = remainderBigNumber.ToInt32();

        float t = 0f;
        float nextInterval = 0f;
        int count = 0;
        int extraGold = 0;

        while (t < duration)
        {
            // Catches up when one frame spans several 0.008 s intervals, spawning several batches
            // at once.
            while (t >= nextInterval)
            {
                for (int i = 0; i < coinsPerSpawn; ++i)
                {
                    if (remainder > count)
                    {
                        extraGold = 1;
                    }
                    else
                    {
                        extraGold = 0;
                    }

                    MonoSingleton<CoinManager>.Instance.SpawnCoin(amountPerCoin + (BigNumber)extraGold, coinSpawnArea.GetRandomPosition());
                    ++count;
                }

                nextInterval += interval;
            }

            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
        }

        // Spawns whatever the timed loop missed, so exactly totalNumberOfCoins coins always go
        // out.
        while (count < totalNumberOfCoins)
        {
            if (remainder > count)
            {
                extraGold = 1;
            }
            else
            {
                extraGold = 0;
            }

            MonoSingleton<CoinManager>.Instance.SpawnCoin(amountPerCoin + (BigNumber)extraGold, coinSpawnArea.GetRandomPosition());
            ++count;
        }
    }

    public void EndAndCleanUp()
    {
        // The object is destroyed 2 s after this call.
        DOTween.Sequence().AppendInterval(2).AppendCallback(delegate
        {
            gameObject.SetActive(false);
            GameObject.Destroy(gameObject);
        });
    }
}
