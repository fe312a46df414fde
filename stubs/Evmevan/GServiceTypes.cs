// Stand-in for the maker's game-service plug-in: result codes, settings, the cipher interface and byte helpers.
using System.Text;

public enum GSCode { NOERROR, SUCCESS, FAIL, TIME_OUT, NOT_LOGINED, BAD_INPUT, NOT_SUPPORTED, ENCRYPTION_ERROR }

public static class GServiceSetting
{
	public static bool isCloudSave = true;
	public static bool isCloudSaveEncrypted = true;
	public static string cloudSaveSecret = "local-cloud-save";
	public static bool isEnableAuthDataRetrieve = true;
	public static bool isAutoLogin = false;
	public static int loginAttempt = 3;
	public static bool isLogging = false;
}

public interface IAS
{
	byte[] Encrypt(string data);
	bool TryDecrypt(byte[] cipherBytes, out string outputText);
	string EncryptS(string data);
	bool TryDecryptS(string cipherText, out string outputText);
}

public static class EvmevanUtils
{
	public static string GetString(byte[] data) { return Encoding.UTF8.GetString(data); }
	public static byte[] GetBytes(string text) { return Encoding.UTF8.GetBytes(text); }
}

/// <summary>A store product's price as the store reports it.</summary>
public class IAPProduct
{
	public string m_productId;
	public string m_formattedPrice;
	public string m_currencyCode;
	public double m_currencyAmount;
}
