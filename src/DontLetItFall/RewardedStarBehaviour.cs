/*
 * Moves one reward star from an origin toward a destination transform and tells its spawner when
 * the star arrives. Initialize stores the spawn data. For a burst, it also rolls a duration, a
 * start scale and an offset that is sideways and backward inside a cone. Place combines a straight
 * path, timed by the speed curve, with that offset shaped by the X and Y curves. Update advances
 * the clock each frame and calls StarReachedDestination once the clock reaches the rolled
 * duration.
 */
using UnityEngine;

namespace DorreMex.DontLetItFall
{
    public class RewardedStarBehaviour : MonoBehaviour
    {
        public AnimationCurve m_TrailSpeedCurve;
        public AnimationCurve m_TrailScaleCurve;
        public AnimationCurve m_TrailDisplacementXCurve;
        public AnimationCurve m_TrailDisplacementYCurve;

        public float m_Duration;
        public int m_MaxConeAngle;
        public float m_Velocity;
        public float m_MaxScaleNoise;
        public float m_MaxDurationNoise;

        float m_RolledDuration;

        float m_Clock;
        Vector3 m_InitialPosition;
        Transform m_TargetTransform;
        int m_CoinValue;
        Vector2 m_Displacement = Vector2.zero;
        float m_InitialScale = 1.0f;
        IStarSpawner m_Spawner;

        public int CoinValue { get { return m_CoinValue; } }

        public void Initialize(IStarSpawner spawner, Vector3 originPosition, Transform destinationTransform, int coinValue, bool burst, float direction)
        {
            m_Spawner = spawner;
            m_CoinValue = coinValue;
            m_Clock = 0.0f;
            m_InitialPosition = originPosition;
            m_TargetTransform = destinationTransform;
            if (burst)
            {
                // A direction of -1 or 1 gives a factor of 0, which removes the duration and scale
                // noise; a direction of 0 gives full noise.
                float attenuationFactor = 1.0f - Mathf.Abs(direction);

                m_RolledDuration = m_Duration + UnityEngine.Random.value * attenuationFactor * m_MaxDurationNoise;

                // Sine of half the cone angle; with m_MaxConeAngle 60 this is sin(30°) = 0.5, the
                // largest sideways component.
                float maxConeCosInclination = Mathf.Sin((Mathf.PI / 180.0f) * m_MaxConeAngle / 2);

                float localRandomCosInclination;
                // Directions -1 and 1 pin the star to one edge of the cone or the other; any other
                // value picks a random sideways component in [-max, max].
                if (direction == -1)
                {
                    localRandomCosInclination = maxConeCosInclination;
                }
                else if (direction == 1)
                {
                    localRandomCosInclination = -maxConeCosInclination;
                }
                else
                {
                    localRandomCosInclination = (UnityEngine.Random.value - 0.5f) * 2.0f * maxConeCosInclination;
                }

                // The second component completes a unit vector; for example, 0.5 sideways gives
                // sqrt(1 - 0.25) ≈ 0.866.
                float squared = 1 - localRandomCosInclination * localRandomCosInclination;
                float localRandomSinInclination = Mathf.Sqrt(squared);

                // x becomes the sideways offset, and the negated y pulls the star backward along
                // its travel direction; both are scaled by m_Velocity.
                m_Displacement = new Vector2(localRandomCosInclination,
                    -localRandomSinInclination) * m_Velocity;

                // The scale shrinks by up to m_MaxScaleNoise; for example, 0.3 gives a start scale
                // between 0.7 and 1.
                m_InitialScale = 1.0f - UnityEngine.Random.value * attenuationFactor * m_MaxScaleNoise;
            }

            Place(0.0f);
            // Moving the star to the first sibling draws it behind stars spawned earlier.
            transform.SetAsFirstSibling();
        }

        void Update()
        {
            float progress = m_Clock / m_RolledDuration;
            Place(progress);

            m_Clock += Time.deltaTime;
            if(m_Clock >= m_RolledDuration)
            {
                m_Spawner.StarReachedDestination(this);
            }
        }

        void Place(float progress)
        {
            // Target vector
            Vector3 directionVector = (m_TargetTransform.position - m_InitialPosition).normalized;
            // The direction is recomputed from the live target each call, so a moving target is
            // followed.
            Vector3 perpDirection = Quaternion.AngleAxis(90.0f, Vector3.forward) * directionVector;

            // Scalar timeline and trail timeline
            Vector3 speedPosition = Vector3.Lerp(m_InitialPosition, m_TargetTransform.position, m_TrailSpeedCurve.Evaluate(progress));

            // Place Star
            Vector3 trailPosition = perpDirection * m_Displacement.x * m_TrailDisplacementXCurve.Evaluate(progress)
                                    + directionVector * m_Displacement.y * m_TrailDisplacementYCurve.Evaluate(progress);
            // For example, halfway through with a speed curve value of 0.5, the star sits midway
            // along the path plus m_Displacement scaled by the X and Y curves at 0.5.
            transform.position = speedPosition + trailPosition;
            transform.localScale = Vector3.one * m_InitialScale * m_TrailScaleCurve.Evaluate(progress);
        }
    }
}
