using UnityEngine; 
using System.Collections.Generic; 
using System.Text; //StringBuilder

public static class DebugUtils
{
	/// <summary>
	/// Example of how this should be called: DebugUtils.LogArray(m_stockArray);
	/// </summary>
	/// <param name="array">Array.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static void LogArray<T>(T[] array)
	{
		// LogArray and LogList log in every build, unlike DebugEx. A null element throws on
		// ToString.
		string logText = string.Empty;
		for(int i = 0; i < array.Length; ++i)
		{
			logText += array[i].ToString() + "\n";
		}
		Debug.Log(logText);
	}

	/// <summary>
	/// Example of how this should be called: DebugUtils.LogList(m_pieceShop.GetAllItems());
	/// </summary>
	/// <param name="list">List.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static void LogList<T>(List<T> list)
	{
		string logText = string.Empty;
		for(int i = 0; i < list.Count; ++i)
		{
			logText += list[i].ToString() + "\n";
		}
		Debug.Log(logText);
	}

	public static string ArrayToString<T>(T[] array)
	{
		// A null array prints "null" and an empty one prints "[]". A null element still throws.
		if(array == null) return "null";

		var builder = new System.Text.StringBuilder();
		builder.Append("[");
		for(int i = 0; i < array.Length; ++i)
		{
			if(i > 0)
			{
				builder.Append(", ");
			}
			builder.Append(array[i].ToString());
		}
		builder.Append("]");
		return builder.ToString();
	}

	public static string ListToString<T>(List<T> list)
	{
		// Same output rules as ArrayToString.
		if(list == null) return "null";
		
		var builder = new System.Text.StringBuilder();
		builder.Append("[");
		for(int i = 0; i < list.Count; ++i)
		{
			if(i > 0)
			{
				builder.Append(", ");
			}
			builder.Append(list[i].ToString());
		}
		builder.Append("]");
		return builder.ToString();
	}
}
