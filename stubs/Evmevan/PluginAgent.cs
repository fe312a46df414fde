// Stand-in for the maker's native helper agent: the key hash of the running program and native dialogs, which the
// player answers with the first button.
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public class PluginAgent : NativeAgent<PluginAgent>
{
	string keyHash;

	/// <summary>A hash of the running program's own file, in the form of a signing key hash.</summary>
	public string getAPKKeyHash()
	{
		return keyHash ?? (keyHash = Convert.ToBase64String(SHA1.HashData(File.ReadAllBytes(typeof(PluginAgent).Assembly.Location))));
	}

	public void callDialogBox(string title, string message, string okText, Action onOk, bool cancelable = true)
	{
		Debug.Log("Dialog: " + title + " | " + message + " [" + okText + "]");
		Later(onOk);
	}

	public void callDialogBox(string title, string message, string yesText, string noText, Action<bool> onAnswer)
	{
		Debug.Log("Dialog: " + title + " | " + message + " [" + yesText + "] [" + noText + "]");
		Later(() => onAnswer?.Invoke(true));
	}
}
