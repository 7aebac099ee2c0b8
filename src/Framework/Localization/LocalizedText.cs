using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.Framework.Localization
{
    /// <summary>
    /// Fills the Text beside it with its key's localized text and the variables set on it.
    /// </summary>
    public class LocalizedText : MonoBehaviour
    {
        #region Attributes

        public string m_Key;

        private readonly Dictionary<string, string> m_Variables = new Dictionary<string, string>();

        #endregion

        #region Public methods

        public void SetVariable(string variableName, object value)
        {
            m_Variables[variableName] = value.ToString();
        }

        public void Localize()
        {
            GetComponent<Text>().text = LocalizationManager.Instance.Localize(m_Key, m_Variables);
        }

        #endregion
    }
}
