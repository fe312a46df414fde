/*
 * BigNumber kept in memory XOR-ed with a random key, so memory scanners cannot find the value.
 * It converts both ways with BigNumber and is saved in JSON as a plain BigNumber.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonConverter(typeof(ObscuredBigNumber.Converter))]
public struct ObscuredBigNumber
{
    public static readonly ObscuredBigNumber ZERO = BigNumber.ZERO;

    private long key;
    private long hiddenSignificand;
    private int hiddenExponent;

    public ObscuredBigNumber(BigNumber value)
    {
        key = Random.Shared.NextInt64();
        hiddenSignificand = BitConverter.DoubleToInt64Bits(value.Significand) ^ key;
        hiddenExponent = value.Exponent ^ (int)key;
    }

    /// <summary>
    /// The default value decodes to zero.
    /// </summary>
    public BigNumber ToBigNumber()
    {
        return new BigNumber(BitConverter.Int64BitsToDouble(hiddenSignificand ^ key), hiddenExponent ^ (int)key);
    }

    public static implicit operator ObscuredBigNumber(BigNumber value)
    {
        return new ObscuredBigNumber(value);
    }

    public static implicit operator BigNumber(ObscuredBigNumber value)
    {
        return value.ToBigNumber();
    }

    public override string ToString()
    {
        return ToBigNumber().ToString();
    }

    private class Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObscuredBigNumber);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, ((ObscuredBigNumber)value).ToBigNumber());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return (ObscuredBigNumber)serializer.Deserialize<BigNumber>(reader);
        }
    }
}
