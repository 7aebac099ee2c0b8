/*
 * First wheel with a fixed eight-segment table whose result goes to the wheel canvas. On the
 * player's first ever spin it forces segment 3 (value 50). On activation it shows the special
 * segment only while the player still has locked wheel skins, and shows the replacement otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.Math;

namespace DorreMex.DontLetItFall
{
    public class FirstWheelBehaviour : BaseWheelBehaviour
    {
        public GameObject m_SpecialSegment;
        public GameObject m_ReplacementSegment;

        /// <summary>
        /// The weights sum to 27, so the 99 segment has a 1/27 chance and the special segment 3/27.
        /// </summary>
        private static readonly Segment[] s_Segments = new[]
        {
            new Segment(0, 25, 3, true), // SPECIAL 
            new Segment(1, 10, 5, false),
            new Segment(2, 25, 3, false),
            new Segment(3, 50, 2, false),
            new Segment(4, 10, 5, false),
            new Segment(5, 99, 1, false),
            new Segment(6, 25, 3, false),
            new Segment(7, 10, 5, false),
        };

        protected override Segment[] m_Segments
        {
            get { return s_Segments; }
        }

        public override void Click()
        {
            // force a fixed segment for first wheel use
            if (PlayerProfile.GetInstance().WheelsLifetime == 0)
            {
                // base.Click calls RollWheel synchronously, which reads m_ForcedSegment, so
                // clearing it right after affects only later spins.
                m_ForcedSegment = 3;
            }

            base.Click();

            // remove forced segment, just in case
            m_ForcedSegment = null;
            
            m_Canvas.ShootFirstWheel();
        }

        public override void Activate(bool withLogic)
        {
            base.Activate(withLogic);
            
            bool hasLockedSkins = PlayerProfile.GetInstance().GetLockedWheelSkins().Count > 0;

            m_SpecialSegment.SetActive(hasLockedSkins);
            m_ReplacementSegment.SetActive(!hasLockedSkins);
        }
        
        protected override void EndWheel(int value, bool isSpecialSegment)
        {
            base.EndWheel(value, isSpecialSegment);
            
            m_Canvas.EndFirstWheel(value, isSpecialSegment);
        }
    }
}
