using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Not a MonoBehaviour. The sound routine runs on the monster passed to DoRollAttack, so disabling
/// that monster stops it.
/// </summary>
public class RollAttackUtil
{
    /// <summary>
    /// The number of rolling eggs to launch.
    /// </summary>
    public int launchNo = 4;

    /// <summary>
    /// The number of launch points possible.
    /// </summary>
    private int possiblePoints = 5;

    private Vector3[] _launchPoints;

    public Vector3[] launchPoints
    {
        get
        {
            return _launchPoints;
        }
        private set
        {
            _launchPoints = value;
        }
    }

    /// <summary>
    /// A predefined position below the monster off camera.
    /// </summary>
    private float _overBelowScreenY;

    public float overBelowScreenY {
        get
        {
            return _overBelowScreenY;
        }
        private set
        {
            _overBelowScreenY = value;
        }
    }

    /// <summary>
    /// Need to be called before DoRollAttack
    /// </summary>
    /// <param name="camera"></param>
    public void Setup(Camera camera)
    {
        // Points stay fixed until Setup is called again.
        launchPoints = CalcLaunchPoints(camera);
        // Targets lie half a screen height below the bottom edge. For example, size 5 with the
        // camera at y 0 gives -7.5.
        overBelowScreenY = -camera.orthographicSize * 1.5f + camera.transform.position.y;
    }

    /// <summary>
    /// Returns an array of points chosen from pointsArray
    /// </summary>
    /// <param name="pointsArray">The array of unique launch points</param>
    /// <param name="noOfPoints">The number of items in the return array</param>
    /// <param name="repeat">Option to allow repetition of points</param>
    /// <returns></returns>
    public Vector3[] ChoosePointsFrom(Vector3[] pointsArray, int noOfPoints, bool repeat = false)
    {
        var resultArray = new List<Vector3>();

        var i = 0;

        // Indexes run over possiblePoints, not pointsArray.Length, so the array needs at least
        // five entries. Without repeat, noOfPoints must not exceed the number of distinct points,
        // or this never ends.
        while (resultArray.Count < noOfPoints)
        {
            var randomNo = Random.Range(0, possiblePoints);

            var p = pointsArray[randomNo];

            if (!repeat)
            {
                if (!resultArray.Contains(p))
                {
                    resultArray.Add(p);
                }
            }
            else
            {
                resultArray.Add(p);
            }

            ++i;
        }

        return resultArray.ToArray();
    }

    /// <summary>
    /// Should only be called if there is a change to the camera
    /// </summary>
    /// <returns>An array of launch points</returns>
    public Vector3[] CalcLaunchPoints(Camera orthoCamera) {
        // 5 possible points

        var points = new Vector3[possiblePoints];

        // Points sit just inside the top edge, at x offsets -2 to 2 times distX. For example, size
        // 5 and aspect 0.5 give distX 0.625, x from -1.25 to 1.25, and y 4.75.
        var aboveScreenY = orthoCamera.orthographicSize * 0.95f + orthoCamera.transform.position.y;
        var distX = orthoCamera.orthographicSize * orthoCamera.aspect / 4f;

        var mul = -2;

        for (var i = 0; i < possiblePoints; ++i)
        {
            var pos = new Vector3(mul * distX + orthoCamera.transform.position.x, aboveScreenY);
            points[i] = pos;
            ++mul;
        }

        return points;
    }

    IEnumerator inst;
    bool hasCalledRollSoundLoopRoutine;

    /// <summary>
    /// Do the Rolling Attack.
    /// </summary>
    public void DoRollAttack(Monster monster, int attackCount)
    {
        float totalTime = 0;

        var chosen = ChoosePointsFrom(launchPoints, launchNo);
        // For each of the chosen points, create a rolling egg.

        for (var j = 0; j < chosen.Length; ++j) {
            GameObject aInstance = MonoSingleton<ObjectPoolManager>.Instance.GetPool("RollAttack").RequestObject();

            RollAttack roll = aInstance.GetComponent<RollAttack>();

            // Each egg falls straight down, keeping its x and z.
            Vector3 target = new Vector3(chosen[j].x, overBelowScreenY, chosen[j].z);

            // Even attack counts flip the sprite.
            roll.FlipX = attackCount % 2 == 0 ? true : false;

            var duration = roll.InitDuration();

            // totalTime tracks the slowest egg so the sound covers it.
            if (totalTime < duration) {
                totalTime = duration;
            }

            // The threshold is 1.5 body radii below the monster's transform, not below its
            // collider centre.
            roll.Launch(chosen[j], target, monster.transform.position.y - monster.GetBodyRadius() * 1.5f);
            aInstance.SetActive(true);
        }

        // Stops the earlier fade so it cannot cut off this attack's loop.
        if (inst != null && hasCalledRollSoundLoopRoutine)
        {
            monster.StopCoroutine(inst);
            MonoSingleton<AudioManager>.Instance.GetLoopSoundSource(LoopAudio.EGGROLL_LOOP).DOKill();
        }

        // The sound lasts totalTime / 1.4. For example, 1.4 s gives 0.7 s of play, then a 0.3 s
        // fade.
        inst = StopRollSoundLoopRoutine(totalTime / 1.4f);
        monster.StartCoroutine(inst);

        MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.EGGROLL_LOOP, 0f);
    }

    IEnumerator StopRollSoundLoopRoutine(float delay)
    {
        hasCalledRollSoundLoopRoutine = true;

        float fadeOutTime = delay * 0.3f;

        yield return new WaitForSeconds(delay - fadeOutTime);

        MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.EGGROLL_LOOP, fadeOutTime);

        yield return new WaitForSeconds(fadeOutTime);

        hasCalledRollSoundLoopRoutine = false;
    }
}
