/*
 * Plays a flash effect and a particle burst together; StoreButton calls it after a successful
 * purchase of an item that grants no stars.
 */
using UnityEngine;
using DorreMex.Framework.GUITools;

namespace DorreMex.DontLetItFall
{
    public class DoubleStarsFlash : MonoBehaviour
    {
        public FlashEffect m_FlashEffect;
        public ParticleSystem m_ParticleSystem;

        public void Do()
        {
            m_FlashEffect.Flash();
            m_ParticleSystem.gameObject.SetActive(true);
            // Stopping with clear before playing restarts the burst from empty, even if an earlier
            // burst is still emitting.
            m_ParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            m_ParticleSystem.Play(true);
        }
    }
}
