using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Collections.Generic;
using Parse;
using UnityEngine;

public static class SecureUtils
{
	const string CIPHER_PASS = "CIPHER_PASSWORD_PLACEHOLDER";

	/// <summary>
	/// Serializes to JSON first, then encrypts that text with the fixed pass.
	/// </summary>
	public static string EncryptDictionary(Dictionary<string, object> valueParams)
	{
		var isec = new ISec(CIPHER_PASS);
		string encryptedString = isec.EncryptS(JsonConvert.SerializeObject(valueParams));
		return encryptedString;
	}

	/// <summary>
	/// Encrypts the cloud code parameters based on the preset parameters
	/// </summary>
	/// <returns>The cloud code parameters.</returns>
	/// <param name="valueParams">Value parameters.</param>
	public static Dictionary<string, object> EncryptCloudCodeParams(Dictionary<string, object> valueParams)
	{
		// The server receives one "values" field holding the encrypted JSON of every parameter.
		Dictionary<string, object> encryptedDic = new Dictionary<string, object>() 
		{
			{ "values", EncryptDictionary(valueParams) },
		};
		return encryptedDic;
	}

	/// <summary>
	/// Decrypts the parse object list.
	/// </summary>
	/// <returns>The parse object list.</returns>
	/// <param name="encryptedString">Encrypted string.</param>
	public static List<JsonObject> DecryptParseObjectList(string encryptedString)
	{
		List<Dictionary<string, object>> decryptedString = DecryptAndDeserialize<List<Dictionary<string, object>>>(encryptedString);
		List<JsonObject> decryptedObject = new List<JsonObject>();
		for (int i = 0; i < decryptedString.Count; i++)
		{
			decryptedObject.Add(new JsonObject(decryptedString[i]));
		}
		return decryptedObject;
	}
    
    public static List<Dictionary<string, object>> DecryptDictionaryList(string encryptedString)
    {
        return DecryptAndDeserialize<List<Dictionary<string, object>>>(encryptedString);
    }

    /// <summary>
    /// Json.NET returns integers as long and nested objects as JObject inside the dictionary.
    /// </summary>
    public static Dictionary<string, object> DecryptDictionary(string encryptedString)
    {
        return DecryptAndDeserialize<Dictionary<string, object>>(encryptedString);
    }
    
    /// <summary>
    /// Decrypts the and deserialize.
    /// </summary>
    /// <returns>The and deserialize.</returns>
    /// <param name="encryptedSerializedString">Encrypted serialized string.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T DecryptAndDeserialize<T>(string encryptedSerializedString)
    {
        ISec isec = new ISec(CIPHER_PASS);
        
        string decryptedString;
        // A failed decryption returns default(T), which is null for the list and dictionary types
        // used here. JSON that decrypts but does not parse still throws.
        if (isec.TryDecryptS(encryptedSerializedString, out decryptedString))
        {
            T decryptedObject = JsonConvert.DeserializeObject<T>(decryptedString);
            return decryptedObject;
        }
        else
        {
            return default(T);
        }
    }
    
    /// <summary>
    /// Decrypt the encrytedString, return empty string if decryption failed
    /// </summary>
    /// <returns>The decrypt.</returns>
    /// <param name="encrytedString">Encryted string.</param>
    public static string Decrypt(string encrytedString)
    {        
        var isec = new ISec(CIPHER_PASS);
        string decryptedString;
        // A failure gives string.Empty, not null.
        if (isec.TryDecryptS(encrytedString, out decryptedString))
            return decryptedString;
        else
            return string.Empty;
    }
}
