using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>
    /// Tells whether a list has an object at a specific index.
    /// </summary>
    /// <typeparam name="T">Your type.</typeparam>
    /// <param name="list">List.</param>
    /// <param name="index">Index to look at.</param>
    public static bool HasIndex<T>(this List<T> list, int index)
    {
        // True only for 0 <= index < Count.
        return list.Count > index && index >= 0;
    }

    /// <summary>
    /// Return a new list without any duplicate elements in the specified list
    /// </summary>
    /// <param name="list">List.</param>
    /// <typeparam name="T">Type of the list.</typeparam>
    public static List<T> Distinct<T>(this List<T> list)
    {
        // Keeps the first occurrence of each value, in original order, using Equals.
        var distinctList = new List<T>();
        for (int i = 0; i < list.Count; i++)
        {
            if (!distinctList.Contains(list[i]))
            {
                distinctList.Add(list[i]);
            }
        }
        return distinctList;
    }

    /// <summary>
    /// Binds the current List.Type that the method is called on with the one supplied as argument 
    /// and returns a new arraylist containing all the union elements in both List.Types , without
    /// any duplicates.
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="otherList">Other list.</param>
    /// <typeparam name="T">Type of the list.</typeparam>
    public static List<T> Union<T>(this List<T> list, List<T> otherList)
    {
        var unionList = new List<T>(list);
        unionList.AddRange(otherList);
        // Always returns a new list; neither input is modified.
        unionList = unionList.Distinct();
        return unionList;
    }

    /// <summary>
    /// Binds the current List.Type that the method is called on with the one supplied as argument 
    /// and returns a new List.Type containing all the union elements in both arrays, without
    /// any duplicates.
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="otherArray">Other array.</param>
    /// <typeparam name="T">Type of the list.</typeparam>
    public static List<T> Union<T>(this List<T> list, T[] otherArray)
    {
        var unionList = new List<T>(list);
        unionList.AddRange(otherArray);
        unionList = unionList.Distinct();
        return unionList;
    }

    /// <summary>
    /// Returns a new List.List containing all items in the current List.List 
    /// WITHOUT any of the items present in the supplied list.
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="otherList">Other list.</param>
    /// <typeparam name="T">Type of the list.</typeparam>
    public static List<T> Except<T>(this List<T> list, List<T> otherList)
    {
        var exceptList = new List<T>();
        for (int i = 0; i < list.Count; i++)
        {
            // Duplicates in this list survive unless they appear in otherList.
            if (!otherList.Contains(list[i]))
            {
                exceptList.Add(list[i]);
            }
        }
        return exceptList;
    }

    /// <summary>
    /// Returns a new List.List containing all items in the current List.List 
    /// WITHOUT any of the items present in the supplied array.
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="otherArray">Other array.</param>
    /// <typeparam name="T">Type of the list.</typeparam>
    public static List<T> Except<T>(this List<T> list, T[] otherArray)
    {
        var exceptList = new List<T>();
        for (int i = 0; i < list.Count; i++)
        {
            // ArrayExtensions.Contains treats a null otherArray as empty, so nothing is removed.
            if (!otherArray.Contains(list[i]))
            {
                exceptList.Add(list[i]);
            }
        }
        return exceptList;
    }

    /// <summary>
    /// Moves the element of list on the original index to a target index, which is zero-based.
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="originalIndex">Index where the element originally stands, assumes not out of bounds.</param>
    /// <param name="newIndex">New Index, assumes not out of bounds.</param>
    /// <typeparam name="T">Type of list.</typeparam>
    public static void Move<T>(this List<T> list, int originalIndex, int newIndex)
    {
        var item = list[originalIndex];
        list.RemoveAt(originalIndex);
        // RemoveAt shifts later items left by one, so a target past the original index is reduced
        // by one. The item lands before the element that stood at newIndex: [A,B,C,D] with
        // Move(0,2) gives [B,A,C,D]. A newIndex equal to Count appends.
        newIndex = (newIndex > originalIndex) ? newIndex - 1 : newIndex;
        list.Insert(newIndex, item);
    }
}
