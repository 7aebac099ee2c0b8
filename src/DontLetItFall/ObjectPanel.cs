/*
 * Shows the pictogram for one side's object, using the current object skin's vector graphic and
 * the game controller's material for that side, and then resizes the image to the graphic's native
 * size.
 */
using UnityEngine;
using DorreMex.Framework.PatternsAndStructures;
using SVGImporter;

namespace DorreMex.DontLetItFall
{
    public class ObjectPanel : MonoBehaviour
    {
        public SVGImage m_Pictogram;

        public void UpdatePictogram(Sides side)
        {
            CompleteObjectSkin skin = GameRules.GetObjectSkin(side);
            m_Pictogram.vectorGraphics = skin.VectorGraphics;
            m_Pictogram.material = GameController.Instance.GetObjectMaterial(side);
            m_Pictogram.SetNativeSize();
        }
    }
}
