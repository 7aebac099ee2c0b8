using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace DorreMex.Framework.Save
{
    /// <summary>
    /// One saved value of the player profile. The value is kept in memory; Save writes it to
    /// PlayerPrefs ciphered with the profile's key, and the constructor reads it back.
    /// </summary>
    public class PlayerPrefsField<T>
    {
        #region Attributes

        /// <summary>
        /// How a stored value and an incoming one are combined; Replace keeps the incoming one.
        /// </summary>
        public enum MergeMethod
        {
            Replace
        }

        private readonly string m_Key;
        private readonly MergeMethod m_MergeMethod;
        private T m_Value;

        #endregion

        #region Public methods

        public PlayerPrefsField(string key, T defaultValue, MergeMethod mergeMethod)
        {
            m_Key = key;
            m_MergeMethod = mergeMethod;
            m_Value = defaultValue;

            if (PlayerPrefs.HasKey(key))
            {
                m_Value = JsonSerializer.Deserialize<T>(Decipher(PlayerPrefs.GetString(key)));
            }
        }

        public T GetValue()
        {
            return m_Value;
        }

        public void SetValue(T value)
        {
            if (m_MergeMethod == MergeMethod.Replace)
            {
                m_Value = value;
            }
        }

        public void Save()
        {
            PlayerPrefs.SetString(m_Key, Cipher(JsonSerializer.Serialize(m_Value)));
            PlayerPrefs.Save();
        }

        #endregion

        #region Cipher

        /// <summary>
        /// AES with a fresh IV per write, stored in front of the cipher text, all in base 64.
        /// </summary>
        private static string Cipher(string plain)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = BasePlayerProfile.CipherKey;
                aes.GenerateIV();
                using (MemoryStream stream = new MemoryStream())
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    byte[] bytes = Encoding.UTF8.GetBytes(plain);
                    byte[] encrypted = aes.EncryptCbc(bytes, aes.IV);
                    stream.Write(encrypted, 0, encrypted.Length);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        private static string Decipher(string stored)
        {
            byte[] data = Convert.FromBase64String(stored);
            using (Aes aes = Aes.Create())
            {
                aes.Key = BasePlayerProfile.CipherKey;
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }

        #endregion
    }

    public class IntPlayerPrefsField : PlayerPrefsField<int>
    {
        public IntPlayerPrefsField(string key, int defaultValue, MergeMethod mergeMethod) : base(key, defaultValue, mergeMethod)
        {
        }

        /// <summary>
        /// Adds delta to the value in memory; Save writes it.
        /// </summary>
        public void AlterValue(int delta)
        {
            SetValue(GetValue() + delta);
        }
    }

    public class StringPlayerPrefsField : PlayerPrefsField<string>
    {
        public StringPlayerPrefsField(string key, string defaultValue, MergeMethod mergeMethod) : base(key, defaultValue, mergeMethod)
        {
        }
    }

    public class BoolPlayerPrefsField : PlayerPrefsField<bool>
    {
        public BoolPlayerPrefsField(string key, bool defaultValue, MergeMethod mergeMethod) : base(key, defaultValue, mergeMethod)
        {
        }
    }
}
