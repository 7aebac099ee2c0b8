/*
 * Multiplier wheel with eight segments: value 2 with weight 5 four times, 3 with weight 3 three
 * times, and 10 with weight 1. It tells the wheel canvas when the spin starts and passes on the
 * value it lands on.
 */
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.Math;

namespace DorreMex.DontLetItFall
{
    public class SecondWheelBehaviour : BaseWheelBehaviour
    {
        /// <summary>
        /// The weights sum to 30, so 2 has a 20/30 chance, 3 has 9/30 and 10 has 1/30.
        /// </summary>
        private static readonly Segment[] s_Segments = new[]
        {
            new Segment(0, 10, 1, false),
            new Segment(1, 2, 5, false),
            new Segment(2, 3, 3, false),
            new Segment(3, 2, 5, false),
            new Segment(4, 3, 3, false),
            new Segment(5, 2, 5, false),
            new Segment(6, 3, 3, false),
            new Segment(7, 2, 5, false),
        };

        protected override Segment[] m_Segments
        {
            get { return s_Segments; }
        }

        public override void Click()
        {
            base.Click();
            
            m_Canvas.ShootSecondWheel();
        }
        
        protected override void EndWheel(int value, bool isSpecialSegment)
        {
            base.EndWheel(value, isSpecialSegment);
            
            // None of these segments is special, so only the value is passed on.
            m_Canvas.EndSecondWheel(value);
        }
    }
}
