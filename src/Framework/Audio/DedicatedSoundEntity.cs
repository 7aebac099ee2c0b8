using UnityEngine;

namespace DorreMex.Framework.Audio
{
    /// <summary>
    /// An object's own sound player, so its sounds can rise in pitch play after play.
    /// </summary>
    public class DedicatedSoundEntity : MonoBehaviour
    {
        #region Attributes

        private const float c_PitchStep = 0.05f;

        private AudioSource m_AudioSource;
        private float m_Pitch = 1f;

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            m_AudioSource = gameObject.AddComponent<AudioSource>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Plays the clip at the current pitch; with increasePitch the next play is a step higher.
        /// </summary>
        public void PlaySound(AudioClip clip, bool increasePitch)
        {
            if (!SoundManager.Instance.SoundEnabled)
            {
                return;
            }

            m_AudioSource.pitch = m_Pitch;
            m_AudioSource.PlayOneShot(clip);

            if (increasePitch)
            {
                m_Pitch += c_PitchStep;
            }
        }

        public void ResetPitch()
        {
            m_Pitch = 1f;
        }

        #endregion
    }
}
