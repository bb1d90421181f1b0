/*
 * Encrypts strings with AES into uppercase hex text and turns such hex back into plaintext, using
 * the key and IV held in the static fields. Encryption writes UTF-8 text through a CryptoStream
 * and hex-encodes the result. Decryption hex-decodes its input and reads it back through the
 * matching decryptor, so it expects text produced by EncryptByAES.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;



namespace SpireDemo01.Utils;

public class CalleniaSecurity
{
    public static readonly string key = "REPLACE_WITH_32_CHAR_AES_KEY_000";
    public static readonly string iv = "REPLACE_16CH_IV_";

    ///<summary>
    ///AES加密
    ///</summary>
    ///<param name="input">string</param>
    ///<returns>string</returns>
    public static string EncryptByAES(string input)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            // Null, empty or whitespace-only input is returned unchanged rather than encrypted.
            return input;
        }

        // Only the first 32 characters are used; if each is a single UTF-8 byte, this gives a
        // 32-byte key, which selects AES-256.
        byte[] keyArray = Encoding.UTF8.GetBytes((key).Substring(0, 32));
        using var cTmp = new AesCryptoServiceProvider();
        cTmp.Key = keyArray;
        cTmp.IV = Encoding.UTF8.GetBytes(iv.Substring(0, 16));

        var cSrv = cTmp.CreateEncryptor(cTmp.Key, cTmp.IV);
        using var ms = new MemoryStream();
        using (var cs = new CryptoStream(ms, cSrv, CryptoStreamMode.Write))
        {
            using (var sw = new StreamWriter(cs))
            {
                sw.Write(input);
            }

            // Disposing the writer closed the CryptoStream, which writes the final padded block,
            // so the buffer is complete only at this point.
            var arrEncrypted = ms.ToArray();
            return ByteArrayToHexString(arrEncrypted);
        }
    }

    /// <summary>
    /// AES解密
    ///</summary>
    /// <param name="input">string</param>
    /// <returns></returns>
    public static string DecryptByAES(string input)
    {
        var toDecryptArray = HexStringToByteArray(input);
        var keyArray = Encoding.UTF8.GetBytes(key.Substring(0, 32));

        using var cTmp = new AesCryptoServiceProvider();
        cTmp.Key = keyArray;
        cTmp.IV = Encoding.UTF8.GetBytes(iv.Substring(0, 16));
        var dSrv = cTmp.CreateDecryptor(cTmp.Key, cTmp.IV);
        using var ms = new MemoryStream(toDecryptArray);
        using var cs = new CryptoStream(ms, dSrv, CryptoStreamMode.Read);
        using var sr = new StreamReader(cs);
        return sr.ReadToEnd();
    }

    /// <summary>
    /// 字符串转二进制数组
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static byte[] HexStringToByteArray(string s)
    {
        s = s.Replace(" ", "");
        var buffer = new byte[s.Length / 2];
        // Each pair of hex digits becomes one byte, e.g. "0A FF" becomes "0AFF" and then {10,
        // 255}.
        for (var i = 0; i < s.Length; i += 2) buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
        return buffer;
    }

    /// <summary>
    /// 字节数组转字符串
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static string ByteArrayToHexString(byte[] data)
    {
        var sb = new StringBuilder(data.Length * 3);
        foreach (var b in data)
        {
            // For example, byte 10 gives "a", which is padded to "0a" and later uppercased to
            // "0A".
            sb.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
        }

        return sb.ToString().ToUpper();
    }
}
