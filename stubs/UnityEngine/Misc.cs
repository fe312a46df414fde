// Stand-in for Unity's small leaf types: Canvas, TextAnchor, WWW and WWWForm (no network: outside hosts answer with an error).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class WWWForm
	{
		readonly List<(string name, byte[] data, string file)> fields = new List<(string, byte[], string)>();
		public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null));
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null) => fields.Add((fieldName, contents, fileName ?? fieldName + ".dat"));
	}

	// Only file:// URLs can be read here; any other address completes at once with an error.
	public class WWW : IDisposable
	{
		public readonly string url;
		public byte[] bytes { get; } = new byte[0];
		public string error { get; }
		public bool isDone => true;
		public string text => Encoding.UTF8.GetString(bytes);
		public WWW(string url)
		{
			this.url = url;
			try
			{
				var u = new Uri(url);
				if (!u.IsFile) error = "Cannot resolve destination host";
				else bytes = File.ReadAllBytes(u.LocalPath);
			}
			catch (Exception e) { error = e.Message; }
		}
		public void Dispose() { }
	}
}
