using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    /// <summary>
    /// Keeps the world position a UI element rests at, which animations bring it back to.
    /// </summary>
    public class UIPositionStorer : MonoBehaviour
    {
        public Vector3 StoredPosition;

        private void Awake()
        {
            StoredPosition = transform.position;
        }
    }
}
