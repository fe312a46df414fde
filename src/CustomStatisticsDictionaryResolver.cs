using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

/// <summary>
/// This contract resolver serializes enum dictionary keys as integers.
/// </summary>
public class CustomStatisticsDictionaryResolver : DefaultContractResolver
{
    protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
    {
        JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);

        Type keyType = contract.DictionaryKeyType;

        // Only enum-keyed dictionaries get integer keys. HighestDistanceReached, for instance, is
        // written as "5". All other dictionaries keep the default naming.
        if (keyType.BaseType == typeof(Enum))
        {
            contract.DictionaryKeyResolver = propName => ((int)Enum.Parse(keyType, propName)).ToString();
        }

        return contract;
    }
}
