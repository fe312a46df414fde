using System.Collections.Generic; 
using UnityEngine; 

/// <summary>
/// An extended method class of UnityEngine.Random.
/// </summary>
public static class RandomEx 
{
	/// <summary>
	/// Returns a random point on x-y plane inside a square with side 2 and center at the origin (Read Only).
	/// </summary>
	public static Vector2 insideUnitSquare 
    {
		get { 
			return new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)); }
	}
	/// <summary>
	/// Returns a random point on space inside a cube with side 2 and center at the origin (Read Only).
	/// </summary>
	public static Vector3 insideUnitCube 
    {
		get { 
			return new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)); }
	}
	/// <summary>
	/// Randomly choose between 0 or 1.
	/// </summary>
	/// <returns><c>true</c>, if split chance was randomed, <c>false</c> otherwise.</returns>
	public static bool SplitChance()
	{
		// The integer Random.Range excludes max, so (0, 2) yields 0 or 1, each with one-in-two
		// odds.
		return Random.Range (0, 2) == 0 ? true : false;
	}
	/// <summary>
	/// Randomly choose between -1 or 1.
	/// </summary>
	/// <returns>-1 or 1.</returns>
	public static int Sign()
	{
		return Random.Range (0, 2) == 0 ? 1 : -1;
	}
    
    /// <summary>
    /// Returns the random chance of the successs or failure.
    /// </summary>
    /// <returns><c>true</c>, if successs, <c>false</c> otherwise.</returns>
    /// <param name="nProbabilityFactor">N probability factor.</param>
    /// <param name="nProbabilitySpace">N probability space.</param>
    public static bool Chance (int nProbabilityFactor, int nProbabilitySpace = 100)
    {
        // Succeeds with odds factor/space. For example, Chance(3, 10) is true when the roll 0..9
        // is below 3, which is 30%. A factor of 0 never succeeds, and a factor at or above space
        // always succeeds.
        return Random.Range (0, nProbabilitySpace) < nProbabilityFactor ? true : false;
    }
    
    /// <summary>
    /// Randomly choose an item from array. Return the item.
    /// </summary>
    /// <returns>The choice.</returns>
    /// <param name="array">Array.</param>
    /// <typeparam name="T"></typeparam>
    public static T Choice<T> (this T[] array)
    {
        // An empty array gives Range(0, 0), which returns 0, and indexing then throws.
        return array [Random.Range (0, array.Length)];
    }
    
    /// <summary>
    /// Randomly choose an item from list. Return the item.
    /// </summary>
    /// <returns>The choice.</returns>
    /// <param name="list">List.</param>
    /// <typeparam name="T"></typeparam>
    public static T Choice<T>(this List<T> list)
    {
        return list [Random.Range (0, list.Count)];
    }
    
    /// <summary>
    /// Randomly choose n items from array. Return an array.
    /// </summary>
    /// <returns>The choice n.</returns>
    /// <param name="array">Array.</param>
    /// <param name="n">N.</param>
    /// <typeparam name="T"></typeparam>
    public static T[] ChoiceN<T>(T[] array, int n = 0)
    {
        // An n outside 1..Length means take all, so the default 0 returns every item in random
        // order.
        if(n > array.Length || n < 1)
        {
            n = array.Length;
        }
        
        T[] output = new T[n];
        List<int> index_list = new List<int> (0);
        for (int i = 0; i < array.Length; i++)
        {
            index_list.Add (i);
        }
        for (int i = 0; i < n; i++)
        {
            int index = index_list [Random.Range (0, index_list.Count)];
            output [i] = array [index];
            // index_list holds distinct indices, so removing by value drops exactly the one
            // picked. Each source position is used at most once.
            index_list.Remove (index);
        }
        return output;
    }
    
    /// <summary>
    /// Randomly choose n items from list. Return a list.
    /// </summary>
    /// <returns>The choice n.</returns>
    /// <param name="list">List.</param>
    /// <param name="n">N.</param>
    /// <typeparam name="T"></typeparam>
    public static List<T> ChoiceN<T>(List<T> list, int n = 0)
    {
        // Same clamp as the array overload: an n of 0 or more than Count takes every item.
        if(n > list.Count || n < 1)
        {
            n = list.Count;
        }
        
        List<T> output = new List<T>(0);                               
        for (int i = 0; i < n; i++)
        {
            int index = Random.Range (0, list.Count);
            output.Add (list[index]);
            // The picked items are removed from the caller's list, which ends with Count - n
            // items.
            list.RemoveAt (index);
        }
        return output;
    }
    
    /// <summary>
    /// Choice the specified array and weights.
    /// </summary>
    /// <returns>The choice.</returns>
    /// <param name="array">Array.</param>
    /// <param name="nWeights">Weights.</param>
    /// <typeparam name="T"></typeparam>
    public static T WeightedChoice<T>(T[] array, int[] nWeights)
    {
        // Weights pair with items by index. nWeights needs at least as many entries as items, and
        // extra entries are ignored.
        int total = 0;
        for (int i = 0; i < array.Length; i++)
        {
            total += nWeights[i];
        }

        // Weights {1, 3} give a total of 4. A roll of 0 picks item 0, and rolls 1..3 pick item 1.
        int randomPoint = Random.Range(0, total);

        for (int i = 0; i < array.Length; i++)
        {
            if (randomPoint < nWeights[i])
            { 
                // randomPoint is reused to hold the chosen index once the roll falls inside a
                // weight.
                randomPoint = i;
                break;
            }
            else
                randomPoint -= nWeights[i];
        }
        return array[randomPoint];
    }
    
    /// <summary>
    /// Choice the specified list and weights.
    /// </summary>
    /// <returns>The choice.</returns>
    /// <param name="list">List.</param>
    /// <param name="nWeights">Weights.</param>
    /// <typeparam name="T"></typeparam>
    public static T WeightedChoice<T>(List<T> list, int[] nWeights)
    {       
        // Same pairing as the array overload: weight i belongs to list item i.
        int total = 0;
        for (int i = 0; i < list.Count; i++)
        {
            total += nWeights[i];
        }
        
        int randomPoint = Random.Range(0, total);
        
        for(int i = 0; i < list.Count; i++)
        {
            if(randomPoint < nWeights[i])
            { 
                randomPoint = i; 
                break;
            }
            else
                randomPoint -= nWeights[i];
        }
        return list[randomPoint];
    }
    
    /// <summary>
    /// Shuffle the elements of an array randomly. Return an array with shuffled elements.
    /// </summary>
    /// <returns>The shuffle.</returns>
    /// <param name="array">Array.</param>
    /// <typeparam name="T"></typeparam>
    public static T[] Shuffle<T>(this T[] array)
    {
        // Fills a new array, so the input keeps its original order.
        T[] output = new T[array.Length];
        List<int> index_list = new List<int> (array.Length);
        for (int i = 0; i < array.Length; i++)
        {
            index_list.Add (i);
        }
        for (int i = 0; i < array.Length; i++)
        {
            int index = index_list [Random.Range (0, index_list.Count)];          
            output [i] = array [index];
            index_list.Remove (index);
        }
        return output;
    }
    
    /// <summary>
    /// Shuffle the elements of an list randomly. Return an list with shuffled elements.
    /// </summary>
    /// <returns>The shuffle.</returns>
    /// <param name="list">List.</param>
    /// <typeparam name="T"></typeparam>
    public static List<T> Shuffle<T>(this List<T> list)
    {
        // Works on a copy, so the RemoveAt calls below leave the caller's list untouched.
        list = new List<T> (list);
		List<T> output = new List<T>(list.Count);                               
		int count = list.Count;
		for (int i = 0; i < count; i++) 
        {
			int index = Random.Range (0, list.Count);
            output.Add (list[index]);
            list.RemoveAt (index);
		}
        return output;
    }
    
    /// <summary>
    /// Return an array of unique random numbers
    /// </summary>
    /// <param name="min">Minimum</param>
    /// <param name="max">Maximum</param>
    /// <param name="n">Number of the numbers</param>
    /// <param name="unique">To check if the numbers are unique or not. True, if the numbers are unique, otherwise false</param>
    /// <param name="excludedSet">Set of items to be excluded from the generation</param>
    /// <returns>The array of random numbers</returns>
    /// <exception cref="System.ArgumentOutOfRangeException">If numbers can't be unique as a result of number of items</exception>
    public static int[] RangeN(int min, int max, int n = 0, bool unique = true, HashSet<int> excludedSet = null)
    {
        // max is exclusive, so values lie in min..max-1. An n of 0 returns an empty array.
        int[] output = new int[n];
        // Non-unique draws may repeat values and do not consult excludedSet.
        if (!unique)
        {
            for (int i = 0; i < n; i ++)
            {
                output[i] = Random.Range(min, max);
            }
        }
        else
        {
            // A unique draw needs at least n values in [min, max). For example, min 0 and max 5
            // allow n up to 5.
            if (max - min < n) throw new System.ArgumentOutOfRangeException ("n", "Not enough unique number within range");
            if (excludedSet != null)
            {
                int allowed = max - min;
                foreach (int excluded in excludedSet)
                {
                    if (excluded >= min && excluded < max) allowed--;
                }
                if (allowed < n) throw new System.ArgumentOutOfRangeException ("n", "Not enough unique number within range");
            }
            if (n >= 20 || excludedSet != null)
            {
				// If n is big and we really need to check, use HashSet instead of List because it's much faster for lookup.
                HashSet<int> hashSet = new HashSet<int>();
                // Draws repeat until n distinct values are kept, so run time grows as n nears max
                // - min.
                while (hashSet.Count < n)
                {
                    
                    int generatedNumber = Random.Range (min, max);
                    if (excludedSet != null && excludedSet.Contains (generatedNumber))
                    {
                        continue;
                    }
                    
                    if (!hashSet.Contains (generatedNumber))
                    {
                        hashSet.Add (generatedNumber);
                    }
                }
                // The output order follows the set's enumeration, not the draw order.
                hashSet.CopyTo (output);
            }
            else
            {
                // List is faster than HashSet for O(n) where n is very small
                List<int> numberList = new List<int> ();
                while (numberList.Count < n)
                {
                    int generatedNumber = Random.Range (min, max);
                    if (!numberList.Contains (generatedNumber))
                    {
                        numberList.Add (generatedNumber);
                    }
                }
                // This replaces output, so the array allocated above is only used by the other
                // branches.
                output = numberList.ToArray ();
            }

        }

        return output;
    }
	
	/// <summary>
	/// Randomly choose an enum value.
	/// </summary>
	/// <returns>enum value.</returns>
	/// <typeparam name="T">The enum type.</typeparam>
    public static T EnumChoice<T>() where T : struct
	{
		System.Array values = System.Enum.GetValues(typeof(T));
		// Each enum name is one entry, so names sharing a value make that value more likely.
		T value = (T)values.GetValue(Random.Range (0, values.Length));
		return value;
	}
}
