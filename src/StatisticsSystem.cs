using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

/// <summary>
/// Simple structure to keep track of progress of a number, keyed by the values of an enum.
/// </summary>
/// <typeparam name="T">A given enumerators.</typeparam>
public class StatisticsSystem<T> where T : struct, IConvertible
{
    /// <summary>
    /// Holds one StatisticProgress per enum key. Lookups of an absent key return null, 0 or false
    /// instead of throwing.
    /// </summary>
    private Dictionary<T, StatisticProgress> statisticsDictionary;

    /// <summary>
    /// Constructor. Initializes the dictionary. Also ensures that the type given is an enum.
    /// </summary>
    public StatisticsSystem()
    {
        // The generic constraint cannot require an enum here, so a non-enum T throws at
        // construction.
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("T must be an enumerated type");
        }

        statisticsDictionary = new Dictionary<T, StatisticProgress>();
    }

    /// <summary>
    /// Utility function that initializes statistics for all of the keys stored in the enum.
    /// </summary>
    public void InitStatisticsFromEnum()
    {
        // Every member starts as Cumulative. A member that shares its value with an earlier one is
        // skipped, because that key already exists.
        foreach (var value in Enum.GetValues(typeof(T)))
        {
            AddStatisticProgress((T)value);
        }
    }

    /// <summary>
    /// Adds a statistic progress to the dictionary.
    /// </summary>
    /// <param name="key">Which statistic progress to add.</param>
    /// <param name="statisticProgress">The statistic progress to add.</param>
    /// <returns>True if the statistic progress is added, false if the key already exists.</returns>
    public bool AddStatisticProgress(T key, StatisticProgress statisticProgress)
    {
        // An existing entry is kept, and the given instance is dropped.
        if (!statisticsDictionary.ContainsKey(key))
        {
            statisticsDictionary.Add(key, statisticProgress);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds a new StatisticProgress given a StatisticProgressType.
    /// </summary>
    /// <param name="key">Which statistic progress to add.</param>
    /// <param name="statisticProgressType">The progress type of the new statistic progress.</param>
    /// <returns>True if the statistic progress is added, false if the key already exists.</returns>
    public bool AddStatisticProgress(T key, StatisticProgressType statisticProgressType)
    {
        // Checking first avoids creating an instance that would only be discarded.
        if (!statisticsDictionary.ContainsKey(key))
        {
            StatisticProgress statisticProgress = new StatisticProgress(statisticProgressType);

            return AddStatisticProgress(key, statisticProgress);
        }

        return false;
    }

    public bool AddStatisticProgress(T key)
    {
        return AddStatisticProgress(key, StatisticProgressType.Cumulative);
    }

    public StatisticProgress GetStatisticProgress(T key)
    {
        if (statisticsDictionary.ContainsKey(key))
        {
            return statisticsDictionary[key];
        }

        // Callers must handle null for a key that was never added.
        return null;
    }

    /// <summary>
    /// Reevaluates the progress value according to the progress type, and sets the new progress value if
    /// it fulfills the progress type's criteria.
    /// </summary>
    /// <param name="key">Which statistic progress to update.</param>
    /// <param name="newProgress">The new progress value to assign.</param>
    /// <returns>True if the progress is updated, false if the key specified did not match anything or the criteria was not met.</returns>
    public bool UpdateProgress(T key, double newProgress)
    {
        if (statisticsDictionary.ContainsKey(key))
        {
            // This applies the statistic's type rule and can raise OnProgressUpdated.
            return statisticsDictionary[key].UpdateProgress(newProgress);
        }

        return false;
    }


    /// <summary>
    /// Simply assigns the progress value to the newProgress value.
    /// </summary>
    /// <param name="key">Which statistic progress to set.</param>
    /// <param name="newProgress">The new progress value to assign.</param>
    public void SetProgress(T key, double newProgress)
    {
        if (statisticsDictionary.ContainsKey(key))
        {
            // This bypasses the type rule and raises no event.
            statisticsDictionary[key].SetProgress(newProgress);
        }
    }

    /// <summary>
    /// Gets the value of the progress of an enumerated statistic. If it is not found, zero is returned.
    /// </summary>
    /// <param name="key">Which statistic progress to get.</param>
    /// <returns>The progress value, 0 if not found.</returns>
    public double GetProgress(T key)
    {
        if (statisticsDictionary.ContainsKey(key))
        {
            return statisticsDictionary[key].GetProgress();
        }
        return 0;
    }

    /// <summary>
    /// Resets the progress value of a designated statistic progress.
    /// </summary>
    /// <param name="key">Which statistic progress to reset.</param>
    public void ResetProgress(T key)
    {
        if (statisticsDictionary.ContainsKey(key))
        {
            statisticsDictionary[key].ResetProgress();
        }
    }

    public void ResetSystem()
    {
        // Every statistic raises OnProgressUpdated, even one already at 0.
        foreach (var pair in statisticsDictionary)
        {
            pair.Value.ResetProgress();
        }
    }

    /// <summary>
    /// Exports this statistic dictionary to a JSON string.
    /// </summary>
    /// <returns>Returns a JSON string containing the integer value of each progress enum, and the progress of this dictionary.</returns>
    public string ExportStatistics()
    {
        var exportDictionary = new Dictionary<T, double>();

        foreach (var pair in statisticsDictionary)
        {
            // The resolver turns enum keys into their integer values. For example, AccumulatedGold
            // at 1500 becomes "0":1500.0.
            exportDictionary.Add(pair.Key, pair.Value.GetProgress());
        }

        return JsonConvert.SerializeObject(exportDictionary, Formatting.None, new JsonSerializerSettings()
        {
            ContractResolver = new CustomStatisticsDictionaryResolver()
        });
    }

    /// <summary>
    /// Imports the statistics from a JSON string.
    /// </summary>
    /// <param name="import">The JSON string to import. It must be encoded using the same data types from the class itself. (Enum key, double progress).</param>
    public void ImportStatistics(string import)
    {
        // Integer keys written by ExportStatistics parse back to enum members.
        var importDictionary = JsonConvert.DeserializeObject<Dictionary<T, double>>(import);

        foreach (var pair in importDictionary)
        {
            // Saved keys with no registered statistic are skipped. Statistics missing from the
            // import keep their current value.
            if (statisticsDictionary.ContainsKey(pair.Key))
            {
                statisticsDictionary[pair.Key].SetProgress(pair.Value);
            }
        }
    }

}
