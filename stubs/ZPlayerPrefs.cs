// Stand-in for ZPlayerPrefs (encrypted PlayerPrefs): plain; each value is kept AES-encrypted, as base64, in PlayerPrefs.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
    private static Aes aes;
    private static byte[] iv;

    public static void Initialize(string password, string salt)
    {
        byte[] derived = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), 10000, HashAlgorithmName.SHA256, 48);
        aes = Aes.Create();
        aes.Key = derived[..32];
        iv = derived[32..];
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        string stored = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(stored))
        {
            return defaultValue;
        }
        return int.Parse(Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(stored), iv)));
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetString(key, Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(value.ToString()), iv)));
    }
}
