using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Set-style helpers on arrays. Elements are compared with Equals. The methods that return arrays
/// always build new ones, so their inputs are left unchanged.
/// </summary>
public static class ArrayExtensions
{
    /// <summary>
    /// True only for 0 &lt;= index &lt; Length. The array must not be null.
    /// </summary>
    public static bool HasIndex<T>(this T[] array, int index)
    {
        return array.Length > index && index >= 0;
    }

    /// <summary>
    /// Determines whether this array contains the object.
    /// </summary>
    /// <returns><c>true</c> if the specified array contains value; otherwise, <c>false</c>.</returns>
    /// <param name="array">Array.</param>
    /// <param name="value">Value to search for.</param>
    /// <typeparam name="T">Type of the array.</typeparam>
    public static bool Contains<T>(this T[] array, T value)
    {
        // A null array is treated as empty instead of throwing.
        if (array == null)
        {
            return false;
        }
        // Array.IndexOf compares with Equals. Value types and types that override Equals match by
        // value; other references match only by identity.
        return (System.Array.IndexOf(array, value) >= 0);
    }

    /// <summary>
    /// Gets the index of the first instance of the specified value
    /// </summary>
    /// <returns>The index of the value. Returns -1 if no element is found.</returns>
    /// <param name="array">Array.</param>
    /// <param name="value">Value.</param>
    /// <typeparam name="T">Type of the array.</typeparam>
    public static int IndexOf<T>(this T[] array, T value)
    {
        return System.Array.IndexOf(array, value);
    }

    /// <summary>
    /// Return a new array without any duplicate elements in the specified array
    /// </summary>
    /// <param name="array">Array.</param>
    /// <typeparam name="T">Type of the array.</typeparam>
    public static T[] Distinct<T>(this T[] array)
    {
        // Keeps the first occurrence of each value, in original order. List.Contains makes this
        // quadratic in the array length.
        var distinctList = new List<T>();
        for (int i = 0; i < array.Length; i++)
        {
            if (!distinctList.Contains(array[i]))
            {
                distinctList.Add(array[i]);
            }
        }
        return distinctList.ToArray();
    }

    /// <summary>
    /// Binds the current array that the method is called on with the one supplied as argument 
    /// and returns a new array containing all the union elements in both arrays .
    /// </summary>
    /// <param name="array">Array.</param>
    /// <param name="otherArray">Other array.</param>
    /// <typeparam name="T">Type of the array.</typeparam>
    public static T[] Union<T>(this T[] array, T[] otherArray)
    {
        var unionList = new List<T>(array);
        unionList.AddRange(otherArray);
        // Resolves to ListExtensions.Distinct. Elements of this array come first, then unseen ones
        // from the other, and duplicates inside either input are dropped too.
        unionList = unionList.Distinct();
        return unionList.ToArray();
    }

    /// <summary>
    /// Binds the current array that the method is called on with the one supplied as argument 
    /// and returns a new array containing all the union elements in both arrays .
    /// </summary>
    /// <param name="array">Array.</param>
    /// <param name="otherList">Other list.</param>
    /// <typeparam name="T">Type of the array.</typeparam>
    public static T[] Union<T>(this T[] array, List<T> otherList)
    {
        var unionList = new List<T>(array);
        unionList.AddRange(otherList);
        unionList = unionList.Distinct();
        return unionList.ToArray();
    }

    /// <summary>
    /// Returns a new array containing all items in the current array 
    /// WITHOUT any of the items present in the supplied parameter
    /// </summary>
    /// <returns>The array without those items.</returns>
    /// <param name="array">Array.</param>
    /// <param name="otherArray">Other array.</param>
    /// <typeparam name="T">Type of the array.</typeparam>
    public static T[] Except<T>(this T[] array, T[] otherArray)
    {
        // Duplicates in this array are kept unless they appear in the other. Nothing is
        // deduplicated here.
        var exceptList = new List<T>();
        for (int i = 0; i < array.Length; i++)
        {
            // Calls ArrayExtensions.Contains, so a null otherArray removes nothing and a full copy
            // is returned.
            if (!otherArray.Contains(array[i]))
            {
                exceptList.Add(array[i]);
            }
        }
        return exceptList.ToArray();
    }

    /// <summary>
    /// Returns a new array containing all items in the current array 
    /// WITHOUT any of the items present in the supplied parameter
    /// </summary>
    /// <returns>The array without those items.</returns>
    /// <param name="array">Array.</param>
    /// <param name="otherList">Other list.</param>
    /// <typeparam name="T">Type of the array.</typeparam>
    public static T[] Except<T>(this T[] array, List<T> otherList)
    {
        var exceptList = new List<T>();
        for (int i = 0; i < array.Length; i++)
        {
            // Unlike the array overload, a null otherList throws here.
            if (!otherList.Contains(array[i]))
            {
                exceptList.Add(array[i]);
            }
        }
        return exceptList.ToArray();
    }

    /// <summary>
    /// Sets all elements in the array to the value supplied.
    /// </summary>
    /// <param name="array">Array.</param>
    /// <param name="value">New value of all elements.</param>
    /// <typeparam name="T">Type of the array.</typeparam>
    public static void SetAllElements<T>(this T[] array, T value)
    {
        // A null array is ignored rather than throwing.
        if (array == null)
        {
            return;
        }
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = value;
        }
    }

    /// <summary>
    /// Swaps the position of the 2 elements, at the given index.
    /// </summary>
    /// <param name="array">Array.</param>
    /// <param name="firstIndex">First index to swap.</param>
    /// <param name="secondIndex">Second index to swap.</param>
    /// <typeparam name="T">Type of the array.</typeparam>
    public static void SwapElements<T>(this T[] array, int firstIndex, int secondIndex)
    {
        // Both indices must be in range. Equal indices leave the array as it was.
        T temp = array[firstIndex];
        array[firstIndex] = array[secondIndex];
        array[secondIndex] = temp;
    }
}
