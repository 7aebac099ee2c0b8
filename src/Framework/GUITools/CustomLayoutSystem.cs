using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    /// <summary>
    /// The grid a layout is built in: columns, cell size and the first cell's position.
    /// </summary>
    public class BaseCustomLayoutHelper : MonoBehaviour
    {
        public int m_Columns = 3;
        public Vector2 m_CellSize = new Vector2(300, 300);
        public Vector2 m_Origin = Vector2.zero;
    }

    public static class CustomLayoutSystem
    {
        /// <summary>
        /// Places the helper's active children in its grid, left to right then top to bottom.
        /// </summary>
        public static void BuildLayout(BaseCustomLayoutHelper helper)
        {
            int index = 0;
            foreach (Transform child in helper.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    int column = index % helper.m_Columns;
                    int row = index / helper.m_Columns;
                    ((RectTransform)child).anchoredPosition = helper.m_Origin + new Vector2(column * helper.m_CellSize.x, -row * helper.m_CellSize.y);
                    index++;
                }
            }
        }
    }
}
