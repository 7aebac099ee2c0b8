/*
 * Spins a UI wheel so it lands on a weighted-random or forced segment, and animates a cursor that
 * ticks at segment boundaries. Awake turns the segment weights into probabilities. Click stops the
 * idle animation, RollWheel picks a segment, a landing angle inside it and a roll of several full
 * turns, and the component is enabled so Update runs. Each frame Update eases the angle along the
 * slowdown curve, rotates the wheel and cursor, and calls EndWheel once the stop time has passed.
 * Subclasses supply the segment table and react to the result in EndWheel.
 */
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.Math;

namespace DorreMex.DontLetItFall
{
    public abstract class BaseWheelBehaviour : MonoBehaviour
    {
        [Header("Config")]
        public bool m_Clockwise = true;
        /// <summary>
        /// Width in degrees of the zone next to a segment boundary in which the cursor is pushed,
        /// up to a 45-degree tilt: the end of the segment when clockwise, the start when
        /// counter-clockwise.
        /// </summary>
        public float m_CursorAngleSpan = 7;
        public GameObject m_Cursor;
        public Transform m_CursorWantedTransform;
        /// <summary>
        /// RollWheel draws the extra roll between minimum*360 and maximum*360 degrees, so 8 and 9
        /// give 2880 to 3240 degrees.
        /// </summary>
        public float m_MinimumNumberOfFullTurns = 8;
        public float m_MaximumNumberOfFullTurns = 9;
        public float m_TimeToStop = 5;
        /// <summary>
        /// Maps progress 0..1 to the fraction of the roll still left; the default linear 1-to-0
        /// curve ends the wheel exactly on the target angle.
        /// </summary>
        public AnimationCurve m_SlowdownCurve = AnimationCurve.Linear(0, 1, 1, 0);
        /// <summary>
        /// When set, RollWheel takes m_Segments at this index instead of a weighted draw.
        /// </summary>
        protected int? m_ForcedSegment;

        protected WheelCanvasBehaviour m_Canvas;
        private float[] m_Probabilities;
        private int m_SegmentCount;
        private float m_Clock;

        /// <summary>
        /// Clock time of the last cursor sound, so two ticks are at least c_TimeBetweenTwoSounds
        /// apart.
        /// </summary>
        private float m_LastSoundClock;
        private float m_ChosenTargetAngle;
        private float m_ChosenRollAngle;
        private Segment m_ChosenSegment;
        private const float c_TimeBetweenTwoSounds = 0.05f;

        private float m_CurrentCursorRotation;
        /// <summary>
        /// Set while the cursor is being pushed; the next frame outside the push zone counts as a
        /// release and may play a tick.
        /// </summary>
        private bool m_SegmentToRelease;
        /// <summary>
        /// Segment count (floor of angle / segment size) at the last release, so a boundary crossed
        /// between frames without entering the push zone still ticks.
        /// </summary>
        private int m_LastReleasedSegment;

        private void Awake()
        {
            // m_Segments is the abstract table, so the subclass array is already in place when
            // Awake runs.
            m_SegmentCount = m_Segments.Length;
            m_Probabilities = new float[m_SegmentCount];

            int weightSum = 0;
            for (int i = 0; i < m_SegmentCount; i++) weightSum += m_Segments[i].Weight;
            // Each weight is divided by the total, e.g. the first wheel's weights sum to 27, so a
            // weight-5 segment gets 5/27, about 0.185.
            for (int i = 0; i < m_SegmentCount; i++) m_Probabilities[i] = (float)m_Segments[i].Weight / weightSum;
        }

        public void RegisterCanvas(WheelCanvasBehaviour canvas)
        {
            m_Canvas = canvas;
        }

        public virtual void Activate(bool withLogic)
        {
            // set cursor on top
            m_Cursor.transform.localPosition = m_CursorWantedTransform.localPosition;

            // activate canvas
            GetComponent<CanvasGroup>().alpha = 1f;

            // activate animation
            GetComponent<UILoopAnimation>().enabled = true;
        }

        public virtual void Deactivate(bool fadeAlpha)
        {
            // disable animation
            GetComponent<UILoopAnimation>().enabled = false;

            // decrease wheel max alpha
            if (fadeAlpha)
            {
                GetComponent<CanvasGroup>().alpha = 0.1f;
            }
        }

        public virtual void Click()
        {
            // disable animating cursor
            Deactivate(false);

            // roll wheel
            RollWheel();
            // Update only runs while the component is enabled; the base EndWheel disables it
            // again.
            enabled = true;
        }

        public void Update()
        {
            float progress = m_Clock / m_TimeToStop;
            // Angle = target + sign * curve(progress) * roll. For example, target 100 and roll
            // 3000 clockwise start at 3100 and end at 100 once the curve reaches 0.
            float totalAngle = (m_Clockwise ? 1 : -1) * m_SlowdownCurve.Evaluate(progress) * m_ChosenRollAngle;
            totalAngle += m_ChosenTargetAngle;

            UpdateWheel(totalAngle);
            UpdateCursor(totalAngle);
            // The clock advances after drawing, so the frame where progress reaches 1 is still
            // drawn before EndWheel.
            m_Clock += Time.deltaTime;

            if (progress >= 1)
            {
                // The base EndWheel disables the component, so Update stops after this frame as
                // long as overrides call base.
                EndWheel(m_ChosenSegment.Value, m_ChosenSegment.IsSpecialSegment);
            }
        }

        protected abstract Segment[] m_Segments { get; }

        public void RollWheel()
        {
            m_ChosenSegment = m_ForcedSegment != null
                ? m_Segments[m_ForcedSegment.Value]
                : MathTools.GetRandomElementFromWeightedList(m_Segments, m_Probabilities);
            m_SegmentToRelease = false;
            m_Clock = 0;
            m_CurrentCursorRotation = 0;
            m_LastSoundClock = 0;
            // The landing angle is taken inside the chosen segment's slice, using the same segment
            // count as UpdateCursor.
            m_ChosenTargetAngle = m_ChosenSegment.GetRandomAngle(m_SegmentCount);
            m_ChosenRollAngle = LehmerRandom.GlobalInstance.Range(m_MinimumNumberOfFullTurns * 360, m_MaximumNumberOfFullTurns * 360);
        }

        protected virtual void EndWheel (int value, bool isSpecialSegment)
        {
            enabled = false;
        }

        private void UpdateWheel(float angle)
        {
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }

        private void UpdateCursor(float angle)
        {
            // Segment size in degrees, 45 for eight segments. An angle of 130 then gives
            // angleIntoSegment 40 and numSegmentsDone 2.
            float segment = 360f / m_SegmentCount;
            float angleIntoSegment = angle % segment;
            int numSegmentsDone = Mathf.FloorToInt(angle / segment);
            // C# % keeps the sign of the dividend, so -10 % 45 is -10 and becomes 35 here, while
            // FloorToInt gives -1.
            if (angleIntoSegment < 0) angleIntoSegment += segment;

            float angleAsRatio;
            int springDirection;
            if (!m_Clockwise)
            {
                // Counter-clockwise the angle grows. The ratio rises from 0 at the segment start
                // to 1 at m_CursorAngleSpan, then drops to 0, which is the release.
                angleAsRatio = angleIntoSegment < m_CursorAngleSpan
                    ? angleIntoSegment / m_CursorAngleSpan
                    : 0;
                springDirection = -1;
            }
            else
            {
                // Clockwise the angle shrinks. With a 45-degree segment and a span of 7, 40 gives
                // (45-40)/7 ≈ 0.71, and below 38 the ratio is 0.
                angleAsRatio = angleIntoSegment > segment - m_CursorAngleSpan
                    ? (segment - angleIntoSegment) / m_CursorAngleSpan
                    : 0;
                springDirection = 1;
            }

            if (angleAsRatio > 0)
            {
                m_SegmentToRelease = true;
                // Max keeps the cursor at its largest tilt while it is inside the zone instead of
                // following the ratio back down.
                m_CurrentCursorRotation = Mathf.Max(m_CurrentCursorRotation, 45f * angleAsRatio);
            }
            else
            {
                if (m_SegmentToRelease || numSegmentsDone != m_LastReleasedSegment)
                {
                    m_SegmentToRelease = false;

                    if (m_Clock - m_LastSoundClock > c_TimeBetweenTwoSounds)
                    {
                        m_Canvas.PlayCursorSound();
                        m_LastSoundClock = m_Clock;
                    }

                    m_LastReleasedSegment = numSegmentsDone;
                }

                // Outside the push zone the tilt eases back toward 0 at a rate of 6 per second of
                // frame time.
                m_CurrentCursorRotation = Mathf.Lerp(m_CurrentCursorRotation, 0, Time.deltaTime * 6);
            }

            // springDirection makes the tilt point with the direction of the spin.
            m_Cursor.transform.rotation = Quaternion.Euler(0, 0, springDirection * m_CurrentCursorRotation);
        }

        protected struct Segment
        {
            public int Index;
            public int Value;
            public int Weight;
            public bool IsSpecialSegment;

            public Segment(int index, int value, int weight, bool specialSegment)
            {
                Index = index;
                Value = value;
                Weight = weight;
                IsSpecialSegment = specialSegment;
            }

            public float GetRandomAngle(int segmentCount)
            {
                const float padding = 0.2f;
                float segmentAngle = 360f / segmentCount;
                // The 0.2 padding keeps the landing away from the edges, e.g. index 3 of 8 gives
                // 144 to 171 degrees instead of 135 to 180.
                float min = (Index + 0 + padding) * segmentAngle;
                float max = (Index + 1 - padding) * segmentAngle;
                return LehmerRandom.GlobalInstance.Range(min, max);
            }
        }
    }
}
