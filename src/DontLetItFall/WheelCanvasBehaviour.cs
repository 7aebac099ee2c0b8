using System;
using System.Collections.Generic;
using DorreMex.Framework.Audio;
using DorreMex.Framework.Extensions;
using DorreMex.Framework.Math;
using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.DontLetItFall
{
    /// <summary>
    /// The gift wheel screen: a first wheel of stars, free once per cooldown, and a second wheel
    /// that multiplies them after a rewarded video.
    /// </summary>
    public class WheelCanvasBehaviour : MonoBehaviour
    {
        #region Attributes

        #region Constants

        /// <summary>
        /// Time between two free spins.
        /// </summary>
        private const int c_WheelCooldownSeconds = 6 * 60 * 60;

        #endregion

        #region Members

        public FirstWheelBehaviour m_FirstWheel;
        public Button m_FirstWheelButton;
        public SecondWheelBehaviour m_SecondWheel;
        public Button m_SecondWheelButton;
        public CollectButtonBehaviour m_CollectButton;
        public Button m_BonusSpinButton;
        public NativeHelper m_NativeHelper;
        public AudioClip m_CursorSound;

        #endregion

        #endregion

        #region Static methods

        /// <summary>
        /// Seconds left until the next free spin, 0 when it is available.
        /// </summary>
        public static int SecondsBeforeNextWheel()
        {
            int secondsSinceLastWheel = DateTime.UtcNow.ToTimestamp() - PlayerProfile.GetInstance().LastWheelTimeStamp;
            return Mathf.Max(0, c_WheelCooldownSeconds - secondsSinceLastWheel);
        }

        public static bool IsWheelAvailable()
        {
            return SecondsBeforeNextWheel() == 0;
        }

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            m_FirstWheel.RegisterCanvas(this);
            m_SecondWheel.RegisterCanvas(this);
        }

        /// <summary>
        /// Each time the screen shows: nothing to collect, the second wheel faded, and the first
        /// wheel live only when a spin is available.
        /// </summary>
        private void OnEnable()
        {
            m_CollectButton.ResetCount();
            m_CollectButton.GetComponent<Button>().interactable = false;
            m_BonusSpinButton.interactable = false;

            m_SecondWheel.Deactivate(true);
            m_SecondWheelButton.interactable = false;

            bool available = IsWheelAvailable();
            if (available)
            {
                m_FirstWheel.Activate(true);
            }
            else
            {
                m_FirstWheel.Deactivate(true);
            }
            m_FirstWheelButton.interactable = available;
        }

        #endregion

        #region Public methods

        public void ShootFirstWheel()
        {
            m_FirstWheelButton.interactable = false;
            PlayerProfile.GetInstance().UpdateLastWheelTimestamp();
        }

        /// <summary>
        /// A special segment unlocks one of the locked wheel skins at random; any other result, or
        /// the special one once every wheel skin is owned, flies its stars into the collect button.
        /// </summary>
        public void EndFirstWheel(int value, bool isSpecialSegment)
        {
            PlayerProfile profile = PlayerProfile.GetInstance();
            List<ObjectSkin> lockedSkins = profile.GetLockedWheelSkins();

            if (isSpecialSegment && lockedSkins.Count > 0)
            {
                ObjectSkin skin = lockedSkins[LehmerRandom.GlobalInstance.Range(0, lockedSkins.Count)];
                profile.UnlockObjectSkin(skin.Name);
                m_CollectButton.GetComponent<Button>().interactable = true;
            }
            else
            {
                m_CollectButton.SetStarsToSpawn(value);
                m_CollectButton.Spawn();
            }
        }

        public void BonusSpin()
        {
            m_BonusSpinButton.interactable = false;
            m_CollectButton.GetComponent<Button>().interactable = false;
            m_NativeHelper.ShowBonusSpinAd(BonusSpinAdResult);
        }

        public void ShootSecondWheel()
        {
            m_SecondWheelButton.interactable = false;
        }

        public void EndSecondWheel(int multiplier)
        {
            m_CollectButton.SetStarsMultiplier(multiplier);
            m_CollectButton.Spawn();
        }

        public void PlayCursorSound()
        {
            SoundManager.Instance.PlayOneShotFX(m_CursorSound);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A watched video makes the second wheel spinnable; otherwise the stars can be collected as
        /// they are.
        /// </summary>
        private void BonusSpinAdResult(bool success)
        {
            if (success)
            {
                m_SecondWheel.Activate(true);
                m_SecondWheelButton.interactable = true;
            }
            else
            {
                m_CollectButton.GetComponent<Button>().interactable = true;
            }
        }

        #endregion
    }
}
