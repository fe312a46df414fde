using UnityEngine;

public class AutoSpawnCreature : MonoBehaviour
{
	public ObjectPool objectPool;

	public IAutoSpawnCreatureSlot slot;

	public Area autoSpawnArea;

	private float time;

	private float nextSpawnTime;

	public System.Action<Vector3, ObjectPool> spawnCreatureFunction;

	private void Start()
	{
		RandomizeStartTime();
	}

	private void Update()
	{
		// Spawns at most one creature per frame.
		if (slot != null && spawnCreatureFunction != null && slot.IsAutoSpawnEnabled && time >= nextSpawnTime)
		{
			spawnCreatureFunction(autoSpawnArea.GetRandomPosition(), objectPool);
			// Skips every missed interval so a long frame does not cause a burst.
			// AutoSpawnInterval must be positive, or this loop never ends.
			while (time >= nextSpawnTime)
			{
				nextSpawnTime += slot.AutoSpawnInterval;
			}
		}
		time += Time.deltaTime;
	}

	public void RandomizeStartTime()
	{
		if (slot != null)
		{
			// A random first spawn within one interval staggers several spawners.
			nextSpawnTime = time + Random.Range(0f, slot.AutoSpawnInterval);
		}
	}

	public void ResetPreviousSpawnTime()
	{
		if (slot != null)
		{
			nextSpawnTime = time + slot.AutoSpawnInterval;
		}
	}

	private void OnDestroy()
	{
		if (objectPool != null)
		{
			objectPool.DestroyPoolImmediate();
		}
	}
}
