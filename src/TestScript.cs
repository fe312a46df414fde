using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TestScript : MonoBehaviour
{
    public tk2dUILayout layout1;
    public tk2dUILayout layout2;

    public Transform testTransform;

    public MissionData[] tournamentMissionDataList;

    public CustomCreature testCustomCreature1;
    public CustomCreature testCustomCreature2;
    public CustomCreature testCustomCreature3;

    public Text text;

    /// <summary>
    /// Three attacks, at least 2 s apart, none before 3 s.
    /// </summary>
    private const int ATTACK_COUNT = 3;
    private const float ATTACK_MIN_INTERVAL = 2f;
    private const float ATTACK_START_DELAY = 3f;

    void Start()
    {
        GetStringTable();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            CustomCreatureData customCreatureData = MonoSingleton<CustomCreatureManager>.Instance.RandomCreatureData();
            // Families other than these three leave every test creature unchanged.
            switch (customCreatureData.bodyPartSettings.family)
            {
                case Creature.Family.Krill:
                    testCustomCreature1.AssembleCustomCreature(customCreatureData);
                    break;
                case Creature.Family.Crab:
                    testCustomCreature2.AssembleCustomCreature(customCreatureData);
                    break;
                case Creature.Family.Lobster:
                    testCustomCreature3.AssembleCustomCreature(customCreatureData);
                    break;
            }
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            // Exponents 0 to 306 stay inside double range, which tops out near 1.8E308.
            for(int i = 0; i < 307; ++i)
            {
                Debug.Log(NumberUtils.ToGameDisplayString(double.Parse("1.23456789E+" + i, CultureInfo.InvariantCulture)));
                Debug.Log(NumberUtils.ToGameDisplayString(new BigNumber(1.234567901f, i)));
            }

            for (int i = 0; i < 307; ++i)
            {
                Debug.Log(NumberUtils.ToGameDisplayString(double.Parse("1E+" + i)));
            }

            
            Debug.Log(NumberUtils.ToGameDisplayString(double.MaxValue));
            BigNumber bignum = new BigNumber(double.MaxValue);
            Debug.Log(NumberUtils.ToGameDisplayString(bignum));
            // Multiplying by 1E8 goes past double.MaxValue, a value only BigNumber can hold.
            BigNumber bignum2 = bignum * (BigNumber)100000000;
            Debug.Log(NumberUtils.ToGameDisplayString(bignum2));
            Debug.Log(NumberUtils.ToGameDisplayString(new BigNumber(1.234567f, 404)));
            Debug.Log(NumberUtils.ToGameDisplayString(new BigNumber(1.234567f, 405)));
            Debug.Log(NumberUtils.ToGameDisplayString(new BigNumber(1.234567f, 406)));
        }
        if(Input.GetKeyDown(KeyCode.Alpha2))
        {
            float randomTop = UnityEngine.Random.Range(0, 500f);
            float randomBottom = UnityEngine.Random.Range(-500f, 0f);

            // Both layouts get the same random top and bottom so they stay aligned.
            layout1.SetBoundsTop(randomTop);
            layout1.SetBoundsBottom(randomBottom);

            layout2.SetBoundsTop(randomTop);
            layout2.SetBoundsBottom(randomBottom);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            Debug.Log(Convert.ToInt32('a'));
            Debug.Log(Convert.ToChar(66).ToString());
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            var test = DOTween.Sequence();
            // Join runs the scale together with the second move, so the object grows on the way
            // down. The sequence takes 4 s.
            test.Append(testTransform.DOMoveY(600f, 2f)).Append(testTransform.DOMoveY(0, 2f)).Join(testTransform.DOScale(2, 2f));
        }
        if(Input.GetKeyDown(KeyCode.Alpha5))
        {
            // Json.NET writes a bare enum as its integer unless a string converter is set.
            Debug.Log(JsonConvert.SerializeObject(StatisticsManager.AllTimeStatisticsType.HighestEmeraldEvolutions));
            Dictionary<StatisticsManager.AllTimeStatisticsType, double> dict = new Dictionary<StatisticsManager.AllTimeStatisticsType, double>();
            dict.Add(StatisticsManager.AllTimeStatisticsType.HighestEmeraldEvolutions, 100);
            string strJson = 
                JsonConvert.SerializeObject(dict, Formatting.None, new JsonSerializerSettings { ContractResolver = new CustomStatisticsDictionaryResolver() });
            Debug.Log(strJson);

            // Deserializes with default settings; the custom resolver is used only for writing.
            dict = JsonConvert.DeserializeObject<Dictionary<StatisticsManager.AllTimeStatisticsType, double>>(strJson);
            Debug.Log(JsonConvert.SerializeObject(dict));
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            for (int i = 0; i < 10; ++i)
            {
                GetRandomBossAttackTimes(30f);
            }
        }
    }

    void CheckTaps()
    {

    }

    void CheckTournamentMissions()
    {
        for (int i = 0; i < 30; ++i)
        {
            DateTime tournamentDate = DateTime.Now.AddDays(i);

            // Packs the date as YYYYMMDD, so every run on the same local date picks the same
            // mission. This reseeds UnityEngine.Random globally, which changes later random draws.
            int seed = (tournamentDate.Year * 10000) + (tournamentDate.Month * 100) + tournamentDate.Day;
            UnityEngine.Random.InitState(seed);
            MissionData missionData = tournamentMissionDataList.Choice();


            Debug.LogFormat("{0} {1}", tournamentDate.ToShortDateString(), missionData.objective.ToString());
        }
    }

    /// <summary>
    /// Draws every time in [3, totalTime - 2) and redraws the whole set whenever two land 2 s or
    /// closer; for 30 s the range is 3 to 28. Three spaced times need a span over 4 s, so totalTime
    /// must exceed 9 or the loop never ends.
    /// </summary>
    float[] GetRandomBossAttackTimes(float totalTime)
    {
        float[] ret = new float[ATTACK_COUNT];
        bool hasEntangle = false;
        float currDist = 0f;

        do
        {
            // Cleared on each pass; a single close pair forces a full redraw.
            hasEntangle = false;
            for (int i = 0; i < ret.Length; ++i)
            {
                ret[i] = UnityEngine.Random.Range(ATTACK_START_DELAY, totalTime - ATTACK_MIN_INTERVAL);
                for (int j = 0; j < i; ++j)
                {
                    currDist = ret[i] - ret[j];
                    // Inclusive on both sides, so times exactly 2 s apart count as too close.
                    if (currDist <= ATTACK_MIN_INTERVAL && currDist >= -ATTACK_MIN_INTERVAL)
                    {
                        hasEntangle = true;
                    }
                }
            }
        } while (hasEntangle);

        // Sorted so callers get the times in chronological order.
        Array.Sort(ret);

        return ret;
    }

    void GetStringTable()
    {
        StartCoroutine(LoadStringTable());
    }

    private IEnumerator LoadStringTable()
    {
        using (WWW www = new WWW("https://docs.google.com/spreadsheets/d/e/SPREADSHEET_ID_PLACEHOLDER/pubhtml"))
        {
            yield return www;

            text.text = www.text;
        }
    }
}
