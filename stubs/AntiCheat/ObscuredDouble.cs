// Stand-in for the anti-cheat plug-in's ObscuredDouble: the double's bits kept in memory XOR-ed with a random key.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable, JsonConverter(typeof(ObscuredConverter))]
	public struct ObscuredDouble : IEquatable<ObscuredDouble>
	{
		/// <summary>
		/// No decoy plain copy is kept here, unlike the plug-in's type, whose copy feeds its
		/// cheating detector.
		/// </summary>
		long key, hidden;

		ObscuredDouble(double value) { key = Random.Shared.NextInt64(); hidden = BitConverter.DoubleToInt64Bits(value) ^ key; }

		public double GetDecrypted() { return BitConverter.Int64BitsToDouble(hidden ^ key); }

		public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
		public static implicit operator double(ObscuredDouble value) { return value.GetDecrypted(); }

		public bool Equals(ObscuredDouble other) { return GetDecrypted().Equals(other.GetDecrypted()); }
		public override bool Equals(object obj) { return obj is ObscuredDouble o && Equals(o); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}
}
