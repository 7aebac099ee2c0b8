/*
 * One tab of the customization tab bar; pressing it asks its TabWidget to select this tab's index.
 * Activate shows the selection image, blocks further presses, enables the tile canvas and has the
 * parent canvas pop its tiles; Deactivate reverses all of these except the pop. Initialize has to
 * run first, because it caches the components, the owner and the index.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

namespace DorreMex.DontLetItFall
{
    public class TabButtonWidget : MonoBehaviour
    {
        public Transform m_TilesTransform;

        private TabWidget m_Owner;
        private CustoCanvasBehaviour m_ParentCanvas;
        private Button m_Button;
        private SVGImage m_Image;

        private int m_TabIndex;

        public void Initialize(TabWidget owner, CustoCanvasBehaviour parentCanvas, int index)
        {
            m_Button = GetComponent<Button>();
            m_Image = GetComponent<SVGImage>();
            m_ParentCanvas = parentCanvas;

            m_Owner = owner;
            m_TabIndex = index;
        }

        public void ButtonAction()
        {
            m_Owner.SetActiveTab(m_TabIndex);
        }

        public void Activate()
        {
            m_Button.interactable = false;
            m_Image.enabled = true;

            m_TilesTransform.GetComponent<Canvas>().enabled = true;
            m_ParentCanvas.PopTiles(m_TilesTransform);
        }

        public void Deactivate()
        {
            m_Button.interactable = true;
            m_Image.enabled = false;

            m_TilesTransform.GetComponent<Canvas>().enabled = false;
        }
    }
}
