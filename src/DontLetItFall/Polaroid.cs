/*
 * Takes a screenshot of a region, flashes, shows the screenshot as a sprite and animates this
 * object from its start toward a destination. The path follows movement, sideways-displacement,
 * scale and rotation curves. Trigger activates the object if needed; OnEnable then resets the
 * clock and calls Trigger again, which plays the sound and starts the screenshot coroutine. The
 * screenshot callback starts the animation, which Update advances until the clock passes
 * m_Duration and the object deactivates itself. OnDisable snaps the curves to their end values,
 * and the last texture stays available through GetLastScreenshot.
 */
using UnityEngine;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.Audio;
using DorreMex.Framework.Rendering;
using DorreMex.Framework.GUITools;

namespace DorreMex.DontLetItFall
{
    public class Polaroid : MonoBehaviour
    {
        public float m_Duration;
        public float m_Delay;
        public float m_FlashSpeed;
        public AnimationCurve m_MovementCurve;
        public AnimationCurve m_DisplacementCurve;
        public AnimationCurve m_ScaleCurve;
        public AnimationCurve m_RotationCurve;
        public Transform m_DestinationTransform;
        public ScreenshotRegion m_ScreenshotRegion;
        public FlashEffect m_FlashEffect;
        public AudioClip m_Sound;

        private Vector3 m_OriginPosition;
        private float m_Clock;
        private Texture2D m_LastTexture;

        void Awake()
        {
            // The start position is captured once, so every animation measures its path from where
            // the object was first placed.
            m_OriginPosition = transform.position;
        }

        void OnEnable()
        {
            // A negative start clock keeps progress below 0 for m_Delay seconds, so the curves are
            // evaluated at negative progress during that wait.
            m_Clock = -m_Delay;
            Trigger();
        }

        public void Trigger()
        {
            if (!gameObject.activeSelf)
            {
                // Activating sends OnEnable, which triggers again once the object is active.
                gameObject.SetActive(true);
                return;
            }

            SoundManager.Instance.PlayOneShotFX(m_Sound);
            // Sets the object to its curve start pose before the screenshot is taken.
            EvaluateCurvesAt(0);
            StartCoroutine(m_ScreenshotRegion.TakeScreenshotWithCallback(PolaroidScreenshotCallback));
        }

        void PolaroidScreenshotCallback(Texture2D screenshot)
        {
            m_FlashEffect.Flash(m_FlashSpeed);
            m_ScreenshotRegion.GetComponent<UnityEngine.UI.Image>().overrideSprite
                = Sprite.Create(screenshot, new Rect(0, 0, screenshot.width, screenshot.height), Vector2.zero);
            m_ScreenshotRegion.gameObject.SetActive(true);
            m_LastTexture = screenshot;
            StartAnimation();
        }

        void StartAnimation()
        {
            enabled = true;
            m_Clock = -m_Delay;
            EvaluateCurvesAt(0);
        }

        void Update()
        {
            UpdateAnimation();
        }

        void UpdateAnimation()
        {
            // For example, m_Duration 2 and m_Delay 0.5 start the clock at -0.5, so progress runs
            // from -0.25 to 1 over 2.5 seconds.
            float progress = m_Clock / m_Duration;

            EvaluateCurvesAt(progress);

            m_Clock += Time.deltaTime;

            // Deactivating the object sends OnDisable, which applies the end pose at progress 1.
            if (m_Clock > m_Duration)
            {
                m_ScreenshotRegion.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
        }

        void EndAnimation()
        {
            EvaluateCurvesAt(1);
        }

        void OnDisable()
        {
            EndAnimation();
        }

        void EvaluateCurvesAt(float progress)
        {
            float instantaneousMovement = m_MovementCurve.Evaluate(progress);
            float instantaneousDisplacement = m_DisplacementCurve.Evaluate(progress);
            Vector3 displacementVector = m_DestinationTransform.position - m_OriginPosition;
            // Rotating the origin-to-destination vector 90° about z gives a sideways axis of the
            // same length for the displacement curve.
            Vector3 perpDisplacement = Quaternion.AngleAxis(90.0f, Vector3.forward) * displacementVector;
            transform.position = m_OriginPosition + displacementVector * instantaneousMovement
                + perpDisplacement * instantaneousDisplacement;

            float instantaneousScale = m_ScaleCurve.Evaluate(progress);
            transform.localScale = instantaneousScale * Vector3.one;

            float instantaneousRotation = m_RotationCurve.Evaluate(progress);
            // Rotation curve values are full turns, so 0.25 gives 90 degrees.
            transform.rotation = Quaternion.Euler(0, 0, instantaneousRotation * 360);
        }

        public Texture2D GetLastScreenshot()
        {
            return m_LastTexture;
        }
    }
}
