using UnityEngine;

namespace DorreMex.Framework.PatternsAndStructures
{
    /// <summary>
    /// Component singleton: the instance is cached on first read and looked up again in the scene
    /// when none is cached yet or the cached one has been destroyed.
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        #region Attributes

        private static T s_Instance;

        #endregion

        #region Public methods

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so a new scene's instance is found.
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<T>();
                }
                return s_Instance;
            }
        }

        #endregion
    }
}
