/*
 * Serves localized strings from a key/value table. The table is read from a Resources text asset
 * on the first Localize call and then kept for the object's lifetime. A lookup falls back to the
 * key itself. The overload with variables fills {NAME} placeholders after the lookup.
 */
using System.Collections.Generic;
using DorreMex.Framework.PatternsAndStructures;
using UnityEngine;

namespace DorreMex.Framework.Localization
{
    /// <summary>
    /// Looks texts up by key in the table of Resources/Localization, one "key=text" a line. A text's
    /// variables are written {NAME}. A key missing from the table localizes to itself.
    /// </summary>
    public class LocalizationManager : SingletonMonoBehaviour<LocalizationManager>
    {
        #region Attributes

        private const string c_TablePath = "Localization";

        private Dictionary<string, string> m_Table;

        #endregion

        #region Public methods

        public static bool IsCreated()
        {
            return Instance != null;
        }

        public string Localize(string key)
        {
            // The table loads on first use. When the asset is missing, LoadTable still leaves an
            // empty dictionary, so loading is never retried and every key returns itself.
            if (m_Table == null)
            {
                LoadTable();
            }

            string text;
            return m_Table.TryGetValue(key, out text) ? text : key;
        }

        public string Localize(string key, Dictionary<string, string> variables)
        {
            string text = Localize(key);
            // variables must be non-null. For example, "Hi {NAME}" with NAME=Ana gives "Hi Ana".
            foreach (KeyValuePair<string, string> variable in variables)
            {
                // Replacements run one after another on the same text, so a value containing
                // another {KEY} can be replaced by a later variable.
                text = text.Replace("{" + variable.Key + "}", variable.Value);
            }
            return text;
        }

        #endregion

        #region Private methods

        private void LoadTable()
        {
            m_Table = new Dictionary<string, string>();
            TextAsset asset = Resources.Load<TextAsset>(c_TablePath);
            if (asset == null)
            {
                Debug.LogError("Localization table missing");
                return;
            }

            foreach (string line in asset.text.Split('\n'))
            {
                // The line is split at its first '=' only, so a value may itself contain '='.
                // Lines with no '=' are skipped, and so are lines starting with '=', which would
                // have an empty key.
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    // Keys are trimmed, but values keep their leading spaces and lose only a
                    // trailing carriage return. For example, "title = Hi" stores key "title" with
                    // value " Hi". When a key repeats, its last line wins.
                    m_Table[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r');
                }
            }
        }

        #endregion
    }
}
