// Stand-in for the anti-cheat plug-in's ObscuredPrefs: strings kept in the engine's PlayerPrefs in obscured form with an
// integrity hash; reading a stored value whose hash does not match raises onAlterationDetected.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public static Action onAlterationDetected;

		const string CryptoKey = "obscured-prefs";

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value))) + ":" + Hash(key, value));
		}

		/// <summary>Missing key or unreadable value gives ""; a readable value with a wrong hash is returned and reported.</summary>
		public static string GetString(string key)
		{
			if (!PlayerPrefs.HasKey(key)) return "";
			string[] parts = PlayerPrefs.GetString(key).Split(':');
			string value = "";
			try { value = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(parts[0]))); }
			catch (FormatException) { parts = new string[0]; }
			if (parts.Length != 2 || parts[1] != Hash(key, value))
				onAlterationDetected?.Invoke();
			return value;
		}

		static byte[] Xor(byte[] data)
		{
			for (int i = 0; i < data.Length; i++) data[i] ^= (byte)CryptoKey[i % CryptoKey.Length];
			return data;
		}

		static string Hash(string key, string value)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(CryptoKey + key + value)), 0, 8);
		}
	}
}
