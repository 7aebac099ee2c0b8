/*
 * Builds an edge zone around the play area. Start scales its sprite into a band one unit thick
 * that spans the camera view and places it just beyond the chosen screen edge. FallingObject calls
 * OK when an object reaches its own zone and NOK on a failure. OK fires a pooled particle burst at
 * the given height, while NOK moves one reused particle system along the edge and plays a sound.
 * Both tint the particles with the object skin's color.
 */
using DorreMex.Framework.Audio;
using UnityEngine;
using DorreMex.Framework.PatternsAndStructures;

namespace DorreMex.DontLetItFall
{
    public class GameplayZone : MonoBehaviour
    {
        #region Attributes

        #region Constants

        private const float c_DefaultThickness = 1f;

        /// <summary>
        /// Sets which screen edge the zone sits beyond, and with it which axis the NOK position is
        /// applied to.
        /// </summary>
        public enum OutOfScreenPositionning { Right, Left, Top, Bottom }

        #endregion

        #region Members

        public OutOfScreenPositionning m_Positionning;

        // Sounds
        [Header("Sounds")]
        public AudioClip m_NOKSound;

        // Particle effects
        [Header("Particles")]
        public ObjectPool m_OKParticlePool;
        public ParticleSystem m_NOKParticleSystem;

        // Sound entity
        private DedicatedSoundEntity m_SoundEntity;

        #endregion

        #endregion

        #region Public methods

        public void OK(CompleteObjectSkin skin, float yPosition)
        {
            ShootOKParticle(skin, yPosition);
        }

        public void NOK(CompleteObjectSkin skin, float position)
        {
            ShootNOKParticle(skin, position);
            m_SoundEntity.PlaySound(m_NOKSound, false);
        }

        private void ShootOKParticle(CompleteObjectSkin skin, float yPosition)
        {
            // Pooled instances are reused, so only y is set; x and z keep whatever the pooled
            // object already had.
            GameObject particleSystemGameObject = m_OKParticlePool.PoolTake();
            ParticleSystem particleSystem = particleSystemGameObject.GetComponent<ParticleSystem>();
            Vector3 oldPosition = particleSystemGameObject.transform.position;
            particleSystemGameObject.transform.position = new Vector3(oldPosition.x, yPosition, oldPosition.z);
            ParticleSystem.MainModule main = particleSystem.main;
            main.startColor = skin.Color;
            // Stopping with clear before Play restarts a reused system from empty, even if an
            // earlier burst is still running.
            particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            particleSystem.Play(true);
        }

        private void ShootNOKParticle(CompleteObjectSkin skin, float position)
        {
            Vector3 pos = m_NOKParticleSystem.transform.position;
            ParticleSystem.MainModule main = m_NOKParticleSystem.main;
            main.startColor = skin.Color;
            // Side zones take the position as y and top or bottom zones as x; FallingObject passes
            // its y to the wrong-side zone and its x to the death zone.
            switch (m_Positionning)
            {
                case OutOfScreenPositionning.Right:
                case OutOfScreenPositionning.Left:
                    m_NOKParticleSystem.transform.position = new Vector3(pos.x, position, pos.z);
                    break;
                case OutOfScreenPositionning.Top:
                case OutOfScreenPositionning.Bottom:
                default:
                    m_NOKParticleSystem.transform.position = new Vector3(position, pos.y, pos.z);
                    break;
            }
            m_NOKParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            m_NOKParticleSystem.Play(true);
        }

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            m_SoundEntity = GetComponent<DedicatedSoundEntity>();
        }

        private void Start()
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

            // Side bands are made 1.3 times the screen height, while top and bottom bands span the
            // width exactly.
            float heightFactor = 1.3f;
            float wideness = SingletonMonoBehaviour<MainCamera>.Instance.GetHorizontalSize();
            float height = SingletonMonoBehaviour<MainCamera>.Instance.GetVerticalSize();
            float spriteWideness = spriteRenderer.sprite.bounds.size.x;
            float spriteHeight = spriteRenderer.sprite.bounds.size.y;
            switch (m_Positionning)
            {
                case OutOfScreenPositionning.Right:
                case OutOfScreenPositionning.Left:
                    // Each scale is the target size divided by the sprite size. A sprite 2 units
                    // tall on a view 10 high gets a y scale of 10 × 1.3 / 2 = 6.5, and a sprite
                    // 0.5 wide gets an x scale of 1 / 0.5 = 2.
                    transform.localScale = new Vector3(c_DefaultThickness / spriteWideness, height * heightFactor / spriteHeight, 1);
                    break;
                case OutOfScreenPositionning.Top:
                case OutOfScreenPositionning.Bottom:
                    transform.localScale = new Vector3(wideness / spriteWideness, c_DefaultThickness / spriteHeight, 1);
                    break;
            }

            switch (m_Positionning)
            {
                case OutOfScreenPositionning.Right:
                    // The offset is half the view plus half the band thickness, so the inner edge
                    // lies on the screen edge. A view 10 units wide puts a Right zone at x = 5 +
                    // 0.5 = 5.5, relative to its parent.
                    transform.localPosition = new Vector3(wideness / 2 + spriteRenderer.sprite.bounds.size.x * transform.localScale.x / 2, 0, 0);
                    break;
                case OutOfScreenPositionning.Left:
                    transform.localPosition = new Vector3(-wideness / 2 - spriteRenderer.sprite.bounds.size.x * transform.localScale.x / 2, 0, 0);
                    break;
                case OutOfScreenPositionning.Top:
                    transform.localPosition = new Vector3(0, height / 2 + spriteRenderer.sprite.bounds.size.y * transform.localScale.y / 2, 0);
                    break;
                case OutOfScreenPositionning.Bottom:
                    transform.localPosition = new Vector3(0, -height / 2 - spriteRenderer.sprite.bounds.size.y * transform.localScale.y / 2, 0);
                    break;
            }
        }
        #endregion
    }
}
