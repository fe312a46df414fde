using UnityEngine;

public class TestAutoSpawn : MonoBehaviour
{
    public float spawnsPerSecond;
    public Area spawnArea;

    private float time;
    private float previousSpawnTime;
    private bool isSpawning;

    private float spawnInterval;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (isSpawning)
        {
            // Catches up by spawning once per elapsed interval. For example, at 10 per second a
            // 0.35 s frame spawns several at once. time advances after the loop, so the first
            // spawn comes on the second frame.
            while (previousSpawnTime < time)
            {
                SpawnCreature();
                previousSpawnTime += spawnInterval;
            }

            time += Time.deltaTime;
        }
    }

    public void StartSpawning()
    {
        this.isSpawning = true;
        this.time = 0;
        this.previousSpawnTime = 0;
        // spawnsPerSecond must be above zero. For example, 4 gives a 0.25 s interval.
        this.spawnInterval = 1f / this.spawnsPerSecond;
    }

    public void StopSpawning()
    {
        this.isSpawning = false;
    }

    private void OnEnable()
    {
        // Every enable restarts the schedule from zero.
        StartSpawning();
    }

    private void OnDisable()
    {
        StopSpawning();
    }

    private void SpawnCreature()
    {
        CreatureSpawnManager.Instance.SpawnPlayerCreature(this.spawnArea.GetRandomPosition());
    }

}
