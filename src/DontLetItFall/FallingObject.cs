/*
 * Drives one thrown object through its life. Initialize dresses it for a side (skin, material,
 * tag, gravity, spin), and Go turns a swipe into a level horizontal throw or refuses it.
 * OnTriggerEnter2D scores, fails or recycles the object when it hits a zone. Pause and Unpause
 * freeze and restore the rigidbody through the saved velocity, spin and gravity fields. Pause acts
 * only on an awake body and Unpause only on a sleeping one, so the two calls must alternate for
 * anything to be restored. The first ball of a game bobs in place until a correct swipe starts the
 * game, and outcomes are reported to the GameController singleton.
 */
using DorreMex.Framework.Audio;
using UnityEngine;
using DorreMex.Framework.PatternsAndStructures;
using SVGImporter;

namespace DorreMex.DontLetItFall
{
    public class FallingObject : MonoBehaviour
    {
        #region Attributes

        #region Constants

        /// <summary>
        /// Horizontal speed in units per second given on a throw; gravity is zeroed at the same
        /// moment, so the throw runs level.
        /// </summary>
        private const float c_ThrowSpeed = 24f;
        /// <summary>
        /// Upper end of the random spin; Initialize scales it by a factor between 0.2 and 0.7.
        /// </summary>
        private const float c_RotationSpeed = 150f;

        #endregion

        #region Members

        public AudioClip m_SwipeSound;

        private Rigidbody2D m_RigidBody;
        private SVGRenderer m_SVGRenderer;
        /// <summary>
        /// Spawn zone that handed out this object; Despawn gives the object back to it.
        /// </summary>
        private SpawnZone m_Owner;
        private DedicatedSoundEntity m_SoundEntity;
        private bool m_IsFirstBall;
        private bool m_IsStar;
        /// <summary>
        /// Snapshot written by Pause and read back by Unpause; a Pause on an already sleeping body
        /// leaves the previous snapshot in place.
        /// </summary>
        private Vector2 m_SavedVelocity;
        private float m_SavedAngularVelocity;
        private float m_SavedGravityScale;
        private bool m_RotateWithSwipe;
        private bool m_IsTutorialBall;
        private bool m_IsHelperBall;
        /// <summary>
        /// Each of these two zones reacts only once per Initialize.
        /// </summary>
        private bool m_TutorialZoneTriggered;
        private bool m_HelperZoneTriggered;
        /// <summary>
        /// Centre of the first-ball bob, captured in SetAsFirstBall and restored by Go before the
        /// throw.
        /// </summary>
        private Vector3 m_StartPosition;
        private float m_Clock;
        /// <summary>
        /// Together with c_Amplitude, the bob takes 2 seconds per cycle and moves 0.1 units up and
        /// down.
        /// </summary>
        private const float c_Period = 2f;
        private const float c_Amplitude = 0.1f;
        private Sides m_Side;
        private CompleteObjectSkin m_Skin;

        #endregion

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            m_RigidBody = GetComponent<Rigidbody2D>();
            m_SVGRenderer = GetComponent<SVGRenderer>();
            m_SoundEntity = GetComponent<DedicatedSoundEntity>();
            // The object starts frozen: if the body is awake, its motion and gravity are stored
            // and gravity is set to zero until Unpause.
            Pause();
        }

        #endregion

        #region Public methods

        public void Initialize(SpawnZone owner, Sides side, bool isStar, float gravity, bool isTutorialBall, bool isHelperBall)
        {
            m_Owner = owner;
            m_IsStar = isStar;
            m_Side = side;
            m_Skin = GameRules.GetObjectSkin(side);

            GameController gameController = SingletonMonoBehaviour<GameController>.Instance;

            m_SVGRenderer.vectorGraphics = m_Skin.VectorGraphics;
            m_SVGRenderer.opaqueMaterial = gameController.GetObjectMaterial(side);
            m_SVGRenderer.transparentMaterial = gameController.GetObjectMaterial(side);
            // The tag decides which zone counts as success. OnTriggerEnter2D compares zone tags
            // against it, and IsRightDirection reads it to accept or refuse a swipe.
            tag = GameRules.ZoneTags[(int)side];
            m_RigidBody.gravityScale = gravity;

            if (m_Skin.AutoRotate)
            {
                // A random sign times a factor from 0.2 to 0.7 of c_RotationSpeed gives a spin of
                // 30 to 105 degrees per second. For example, draws of 0.8 then 0.6 give +1 × 0.5 ×
                // 150 = 75.
                m_RigidBody.angularVelocity = Mathf.Sign(Random.value - 0.5f) * (Random.value * 0.5f + 0.2f) * c_RotationSpeed;
            }
            else
            {
                transform.rotation = Quaternion.identity;
            }
            m_RotateWithSwipe = m_Skin.RotateWithSwipe;

            m_IsTutorialBall = isTutorialBall;
            m_IsHelperBall = isHelperBall;
            m_TutorialZoneTriggered = false;
            m_HelperZoneTriggered = false;

            // Objects are reused, so the first-ball flag is cleared here; SetAsFirstBall must be
            // called after Initialize to set it again.
            m_IsFirstBall = false;
        }

        public void RefreshSkin()
        {
            m_Skin = GameRules.GetObjectSkin(m_Side);
            m_SVGRenderer.vectorGraphics = m_Skin.VectorGraphics;
        }

        public void Pause()
        {
            // This guard stops a second Pause from overwriting the snapshot with a sleeping body's
            // values.
            if (!m_RigidBody.IsSleeping())
            {
                m_SavedVelocity = m_RigidBody.velocity;
                m_SavedAngularVelocity = m_RigidBody.angularVelocity;
                m_SavedGravityScale = m_RigidBody.gravityScale;
                m_RigidBody.gravityScale = 0;
                m_RigidBody.Sleep();
            }
        }

        public void Unpause()
        {
            // Only a sleeping body is restored; on an awake body this does nothing.
            if (m_RigidBody.IsSleeping())
            {
                m_RigidBody.WakeUp();
                m_RigidBody.gravityScale = m_SavedGravityScale;
                m_RigidBody.velocity = m_SavedVelocity;
                m_RigidBody.angularVelocity = m_SavedAngularVelocity;
            }
        }

        public void Show()
        {
            m_SVGRenderer.enabled = true;
        }

        public void Hide()
        {
            m_SVGRenderer.enabled = false;
        }

        private void Despawn()
        {
            // The body is stopped before it goes back to the owner, so it does not keep moving
            // while it is recycled.
            m_RigidBody.Sleep();
            m_Owner.Despawn(this);
        }

        private void Update()
        {
            // Update runs only while the component is enabled: SetAsFirstBall enables it and the
            // accepted first swipe disables it. At m_Clock 0.5, sin(π/2) = 1, so the ball sits 0.1
            // above m_StartPosition.
            if (m_IsFirstBall)
            {
                transform.localPosition = m_StartPosition + new Vector3(0, Mathf.Sin(m_Clock / c_Period * Mathf.PI * 2) * c_Amplitude, 0);
                m_Clock += Time.deltaTime;
            }
        }

        private bool IsRightDirection(float direction)
        {
            // Direction -1 fits the side tagged ZoneTags[0] and +1 fits ZoneTags[1]; any other
            // direction value is never right.
            return (direction == -1 && tag == GameRules.ZoneTags[0]) ||
                   (direction == +1 && tag == GameRules.ZoneTags[1]);
        }

        public void SetAsFirstBall()
        {
            m_IsFirstBall = true;
            // Gravity and spin are zeroed before Pause, so on an awake body the snapshot holds no
            // gravity and a later Unpause leaves the ball hovering.
            m_RigidBody.gravityScale = 0;
            m_RigidBody.angularVelocity = 0;
            transform.rotation = Quaternion.identity;
            enabled = true;
            Pause();
            m_StartPosition = transform.localPosition;
        }

        /// <summary>
        /// Returns false when the swipe is refused and leaves the object untouched. The checks run
        /// in order (first ball, tutorial ball, helper ball), so a wrong swipe on any of them stops
        /// before the throw.
        /// </summary>
        public bool Go(float direction, float yFactor)
        {
            GameController gameController = SingletonMonoBehaviour<GameController>.Instance;

            if (m_IsFirstBall)
            {
                if (IsRightDirection(direction))
                {
                    gameController.StartGame();
                    // Removes the bob offset so the throw starts from the resting height.
                    transform.localPosition = m_StartPosition;
                    enabled = false;
                }
                else
                {
                    return false;
                }
            }

            if (m_IsTutorialBall)
            {
                if (IsRightDirection(direction))
                {
                    gameController.TutorialNextStep();
                }
                else
                {
                    return false;
                }
            }

            // A wrong swipe on a helper ball shows the helper arrows and slows time instead of
            // throwing. Marking the helper zone as triggered keeps that zone from showing the
            // helper again.
            if (m_IsHelperBall && !IsRightDirection(direction))
            {
                gameController.TutorialHelper(m_Side);
                m_HelperZoneTriggered = true;
                return false;
            }

            // Stars pay out only on a correct swipe; a star thrown the wrong way still flies but
            // earns nothing.
            if (m_IsStar && IsRightDirection(direction))
            {
                gameController.RewardStar(transform.position, direction);
            }
            // Every accepted throw ends the helper slow motion.
            gameController.EndTutorialHelper();

            yFactor = 1.25f + 3.50f * Mathf.Max(yFactor, 0f);
            m_RigidBody.velocity = new Vector2(direction * c_ThrowSpeed, 0);
            m_RigidBody.gravityScale = 0;
            if (m_RotateWithSwipe)
            {
                // Objects that turn with the swipe face the throw, -90 degrees for direction -1
                // and +90 for +1, with their spin stopped.
                transform.rotation = Quaternion.Euler(0, 0, direction * 90f);
                m_RigidBody.angularVelocity = 0;
            }
            m_SoundEntity.PlaySound(m_SwipeSound, true);

            return true;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag(GameRules.TutorialZoneTag))
            {
                if (!m_TutorialZoneTriggered)
                {
                    m_TutorialZoneTriggered = true;
                    // Snaps onto the trigger zone so the tutorial freeze shows the ball at a fixed
                    // spot.
                    transform.position = collision.transform.position;
                    SingletonMonoBehaviour<GameController>.Instance.TutorialNextStep();
                }
                return;
            }

            if (collision.CompareTag(GameRules.TutorialHelperTag))
            {
                if (!m_HelperZoneTriggered)
                {
                    m_HelperZoneTriggered = true;
                    SingletonMonoBehaviour<GameController>.Instance.TutorialHelper(m_Side);
                }
                return;
            }

            bool despawn = true;
            // A matching tag means the object reached its own side: the zone plays its effect at
            // the object's height, the score rises, and the object is recycled below.
            if (collision.CompareTag(tag))
            {
                collision.GetComponent<GameplayZone>().OK(m_Skin, transform.position.y);
                SingletonMonoBehaviour<GameController>.Instance.Success();
            }
            else if (collision.CompareTag(GameRules.DeathZoneTag) || collision.CompareTag(GameRules.GetOppositeZoneTag(tag)))
            {
                // The death zone gets the horizontal position and the wrong-side zone the vertical
                // one, which matches how GameplayZone places its failure effect along each edge.
                if (collision.CompareTag(GameRules.DeathZoneTag))
                {
                    collision.GetComponent<GameplayZone>().NOK(m_Skin, transform.position.x);
                    // The coroutine is started on the GameController, so it does not depend on
                    // this object staying active.
                    SingletonMonoBehaviour<GameController>.Instance.StartCoroutine(SingletonMonoBehaviour<GameController>.Instance.Defeat(true, Sides.Left));
                }
                else
                {
                    collision.GetComponent<GameplayZone>().NOK(m_Skin, transform.position.y);
                    SingletonMonoBehaviour<GameController>.Instance.StartCoroutine(SingletonMonoBehaviour<GameController>.Instance.Defeat(false, GameRules.GetOppositeSide(m_Side)));
                }
                // A failed object stays where it is instead of being recycled.
                despawn = false;
            }

            // Any other trigger, not only the object's own zone, also recycles the object.
            if (despawn)
            {
                Despawn();
            }
        }
        #endregion
    }
}
