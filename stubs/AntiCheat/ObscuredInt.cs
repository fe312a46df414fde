// Stand-in for the anti-cheat plug-in's ObscuredInt: an int kept in memory XOR-ed with a random key.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable, JsonConverter(typeof(ObscuredConverter))]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		/// <summary>
		/// No decoy plain copy is kept here, unlike the plug-in's type, whose copy feeds its
		/// cheating detector.
		/// </summary>
		int key, hidden;

		ObscuredInt(int value) { key = Random.Shared.Next(); hidden = value ^ key; }

		public int GetDecrypted() { return hidden ^ key; }
		public void RandomizeCryptoKey() { this = new ObscuredInt(GetDecrypted()); }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.GetDecrypted(); }
		public static ObscuredInt operator ++(ObscuredInt value) { return value.GetDecrypted() + 1; }
		public static ObscuredInt operator --(ObscuredInt value) { return value.GetDecrypted() - 1; }

		public bool Equals(ObscuredInt other) { return GetDecrypted() == other.GetDecrypted(); }
		public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}
}
