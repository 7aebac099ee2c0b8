using DorreMex.Framework.PatternsAndStructures;
using UnityEngine;

namespace DorreMex.Framework.Audio
{
    /// <summary>
    /// Plays one-shot effects through the AudioSource beside it and keeps the player's sound
    /// setting, saved in PlayerPrefs. No sound plays while sound is off.
    /// </summary>
    public class SoundManager : SingletonMonoBehaviour<SoundManager>
    {
        #region Attributes

        private const string c_SoundEnabledKey = "SoundEnabled";

        private AudioSource m_AudioSource;
        private bool m_SoundEnabled = true;

        #endregion

        #region Public methods

        public bool SoundEnabled
        {
            get { return m_SoundEnabled; }
        }

        public void Initialize()
        {
            m_AudioSource = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Reads the saved sound setting; sound is on for a player who never changed it.
        /// </summary>
        public void LoadSoundProfile(out bool hasSavedProfile, out bool soundEnabled)
        {
            hasSavedProfile = PlayerPrefs.HasKey(c_SoundEnabledKey);
            m_SoundEnabled = PlayerPrefs.GetInt(c_SoundEnabledKey, 1) == 1;
            m_AudioSource.mute = !m_SoundEnabled;
            soundEnabled = m_SoundEnabled;
        }

        public void PlayOneShotFX(AudioClip clip)
        {
            if (m_SoundEnabled)
            {
                m_AudioSource.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// Turns sound off when on and on when off, and saves the setting.
        /// </summary>
        public void ToggleSound()
        {
            m_SoundEnabled = !m_SoundEnabled;
            m_AudioSource.mute = !m_SoundEnabled;
            PlayerPrefs.SetInt(c_SoundEnabledKey, m_SoundEnabled ? 1 : 0);
            PlayerPrefs.Save();
        }

        #endregion
    }
}
