/*
 * Encrypts and decrypts bytes with DES in ECB mode, taking the key as Base64 text. It sorts
 * encrypted content by which of three built-in key texts opens it. TryDecryptString tries the keys
 * in a fixed order, and the first one that decrypts without error decides the result. If none
 * works, it falls back to reading the bytes as plain UTF-8 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Calretec.Engine.Models;

public static class CryptHelper
{
    /// <summary>
    /// Key texts passed to CreateDES; TryDecryptString maps each one to its own CryptionType.
    /// </summary>
    internal static string DiscountText = "DISCOUNT_KEY_PLACEHOLDER";
    internal static string HomeText = "HOME_KEY_PLACEHOLDER";
    internal static string PremiumText = "PREMIUM_KEY_PLACEHOLDER";

    /// <summary>
    /// Each call builds a new DES instance. The default PKCS7 padding rounds the output up to the
    /// next multiple of 8 bytes, so 13 input bytes give 16 and 16 give 24.
    /// </summary>
    public static byte[] Encryption(byte[] input, string key) => CreateDES(key).CreateEncryptor().TransformFinalBlock(input, 0, input.Length);
    public static byte[] Encryption(string inputString, string key)
    {
        var input = Encoding.UTF8.GetBytes(inputString);
        return CreateDES(key).CreateEncryptor().TransformFinalBlock(input, 0, input.Length);
    }

    /// <summary>
    /// Throws on a wrong key or bad padding; TryDecryptionString is the non-throwing form.
    /// </summary>
    public static byte[] Decryption(byte[] b, string key) => CreateDES(key).CreateDecryptor().TransformFinalBlock(b, 0, b.Length);
    /// <summary>
    /// Returns false instead of throwing on any failure, such as key text that is not Base64, a key
    /// of the wrong length, or bad padding from a wrong key.
    /// </summary>
    public static bool TryDecryptionString(byte[] b, string key, out string result)
    {
        try
        {
            var bytes = CreateDES(key).CreateDecryptor().TransformFinalBlock(b, 0, b.Length);
            result = Encoding.UTF8.GetString(bytes);
            return true;
        }
        catch (CryptographicException)
        {
            result = null;
            return false;
        }
        catch (Exception)
        {
            result = null;
            return false;
        }
    }
    /// <summary>
    /// 解密
    /// </summary>
    /// <param name="bytes">byte streams.</param>
    public static CryptionType TryDecryptString(byte[] bytes, out string result)
    {
        // 试用版加密方法解密
        if (TryDecryptionString(bytes, DiscountText, out result))
        {
            // 解密成功
            return CryptionType.Free;
        }
        // 企业版加密方法解密
        if (TryDecryptionString(bytes, PremiumText, out result))
        {
            // 解密成功
            return CryptionType.Premium;
        }
        // 个人版加密方法解密
        if (TryDecryptionString(bytes, HomeText, out result))
        {
            // 解密成功
            return CryptionType.Home;
        }

        // No key worked, so the bytes are read as unencrypted text. Encoding.UTF8.GetString
        // replaces malformed bytes instead of throwing, so this path mostly returns None; Unknown
        // comes back for input such as null.
        try
        {
            // 解析文件
            result = Encoding.UTF8.GetString(bytes);
            return CryptionType.None;
        }
        catch (Exception)
        {
            result = null;
        }

        return CryptionType.Unknown;
    }

    /// <summary>True when the key text is a Base64 DES key (8 bytes), as CreateDES needs.</summary>
    public static bool IsUsableKey(string key)
    {
        // A buffer as long as the text is always big enough, because Base64 decodes to fewer bytes
        // than characters. A 12-character text ending in one '=' decodes to 8 bytes and passes. A
        // null key throws here.
        var buffer = new byte[key.Length];
        return Convert.TryFromBase64String(key, buffer, out int length) && length == 8;
    }

    /// <summary>
    /// The Key setter rejects keys that are not 8 bytes long. ECB transforms each 8-byte block on
    /// its own.
    /// </summary>
    public static DES CreateDES(string key) => new DESCryptoServiceProvider() { Key = Convert.FromBase64String(key), Mode = CipherMode.ECB };
}
