using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Class ISec helper data encrypt
/// </summary>
public class ISec : IAS
{

    //Constants for AES encryption
    private const int Iterations = 1000;
    private AesManaged mAes;
    private string mPassword;

    private readonly string salt = "SALT-PLACEHOLDER-00000000000000000000";

    /// <summary>
    /// Constructor ISec
    /// </summary>
    /// <param name="password"></param>
    public ISec(string password)
    {
        // AES with 128-bit blocks and a 128-bit key in CBC mode; the key itself is derived for
        // each message from the password and that message's IV.
        mAes = new AesManaged();
        mAes.BlockSize = 128;
        mAes.KeySize = 128;
        mAes.Mode = CipherMode.CBC;

        StringBuilder passwordSb = new StringBuilder();
        // The password must be at least 10 characters, because Substring(4, 6) reads up to index 9
        // and throws ArgumentOutOfRangeException on anything shorter.
        passwordSb.Append(password.Substring(0, 3));
        passwordSb.Append(salt.Substring(2, 2));
        passwordSb.Append(password.Substring(4, 6));
        passwordSb.Append(salt.Substring(8, 3));

        mPassword = password;
    }

    /// <summary>
    /// Encrypt plain text to bytes
    /// </summary>
    /// <param name="data">Plain text</param>
    /// <returns>Bytes[] after encrypt</returns>
    public byte[] Encrypt(string data)
    {
        if (data == null)
        {
            throw new ArgumentNullException("data");
        }

        // Create Random IV
        mAes.GenerateIV();

        //Config Aes
        Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(mPassword, mAes.IV, Iterations);
        // The fresh IV doubles as the PBKDF2 salt, so every message gets its own key; KeySize / 8
        // gives 128 / 8 = 16 key bytes.
        byte[] key = rfc2898DeriveBytes.GetBytes(mAes.KeySize / 8);

        //Create Encrypt Stream
        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (CryptoStream encryptor = new CryptoStream(memoryStream, mAes.CreateEncryptor(key, mAes.IV), CryptoStreamMode.Write))
            {
                // The IV goes straight into the buffer, not through the encryptor, so the output
                // is the 16-byte IV in clear followed by the ciphertext. TryDecrypt reads it back
                // in that order.
                memoryStream.Write(mAes.IV, 0, mAes.IV.Length);
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                encryptor.Write(bytes, 0, bytes.Length);

                // Pads and writes the last block; ToArray before this would lose it.
                encryptor.FlushFinalBlock();
                return memoryStream.ToArray();
            }
        }
    }

    /// <summary>
    /// Decrypt an date bytes[] thanh string
    /// </summary>
    /// <param name="cipherBytes">Date encrypt</param>
    /// <param name="outputText">String after decrypt</param>
    /// <returns>Result decrypt</returns>
    public bool TryDecrypt(byte[] cipherBytes, out string outputText)
    {
        if (cipherBytes == null)
        {
            outputText = string.Empty;
            return false;
        }

        // Any failure, such as a wrong password, bad padding or truncated input, returns false
        // with empty text instead of throwing.
        try
        {
            using (MemoryStream stream = new MemoryStream(cipherBytes))
            {
                //Create IV From MemoryStream
                byte[] iv = new byte[mAes.IV.Length];
                // The first IV.Length (16) bytes are the IV; the stream is left positioned at the
                // ciphertext.
                stream.Read(iv, 0, iv.Length);

                //Create Key
                Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(mPassword, iv, Iterations);
                byte[] key = rfc2898DeriveBytes.GetBytes(mAes.KeySize / 8);

                //Create Decode Stream
                using (CryptoStream decryptor = new CryptoStream(stream, mAes.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                using (StreamReader streamReader = new StreamReader(decryptor))
                {
                    outputText = streamReader.ReadToEnd();
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("TryDecrypt Fail: " + ex.Message);
            outputText = string.Empty;
            return false;
        }
    }

    /// <summary>
    /// Encrypt text to string
    /// </summary>
    /// <param name="data">Raw text</param>
    /// <returns>String text after encrypt</returns>
    public string EncryptS(string data)
    {
        if (data == null)
        {
            throw new ArgumentNullException("data");
        }

        byte[] buffer = this.Encrypt(data);

        return Convert.ToBase64String(buffer);
    }

    /// <summary>
    /// Decrypt string to text
    /// </summary>
    /// <param name="cipherText">String text encrypt</param>
    /// <param name="outputText">Text row after decryt</param>
    /// <returns>Result decrypt</returns>
    public bool TryDecryptS(string cipherText, out string outputText)
    {
        if (string.IsNullOrEmpty(cipherText))
        {
            outputText = string.Empty;
            return false;
        }

        try
        {
            // Malformed Base64 throws FormatException, which is caught below and reported as
            // false.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            return this.TryDecrypt(cipherBytes, out outputText);
        }
        catch (Exception ex)
        {
            Console.WriteLine("TryDecryptS Fail: " + ex.Message);
            outputText = string.Empty;
            return false;
        }
    }

}
