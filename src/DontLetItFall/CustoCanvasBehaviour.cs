/*
 * Runs the customisation shop screen, which holds one list of object-skin tiles and one of
 * environment-skin tiles. CreateTiles instantiates both lists once from GameController's ordered
 * skin lists, and OnEnable refreshes them every time the screen opens. Tiles report selection back
 * through SetCurrentObjectSkin and SetCurrentEnvironmentSkin, which track the one current tile per
 * list and forward player choices to GameController. The screen also pops tiles in with staggered
 * animations, can scroll to the bottom on a curve driven from Update, and shrinks its scroll area
 * while a banner ad is loaded.
 */
using DorreMex.Framework.Audio;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.PatternsAndStructures;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.DontLetItFall
{
    public class CustoCanvasBehaviour : MonoBehaviour
    {
        [Header("Transform references")]
        public Transform m_ShopContentTransform;
        public Transform m_ObjectTilesTransform;
        public GameObject m_ObjectButtonTile;

        /// <summary>
        /// Both tile lists are allocated only in CreateTiles, so OnEnable and the refresh methods
        /// need it to have run first.
        /// </summary>
        private List<ObjectShopTile> m_ObjectShopTiles;
        private ObjectShopTile m_CurrentObjectTile;

        public Transform m_EnvironmentTilesTransform;
        public GameObject m_EnvironmentButtonTile;

        private List<EnvironmentShopTile> m_EnvironmentShopTiles;
        private EnvironmentShopTile m_CurrentEnvironmentTile;

        public GameObject m_DoubleStarsButton;
        public Button m_StarWidgetButton;
        public Text m_HeaderCountText;
        public GameObject m_NewEnvironmentNotification;
        public UILoopAnimation m_NewEnvironmentScaleLoop;

        [Header("Scroll zone resizing")]
        public RectTransform m_ScrollZone;
        public RectTransform m_niP10_AdDeadZone;
        public RectTransform m_iP10_AdDeadZone;
        /// <summary>
        /// Chosen on the first banner callback, not in Awake, together with the original scroll
        /// size.
        /// </summary>
        private RectTransform m_AdDeadZone;
        private Vector2 m_OriginalScrollZoneSize;

        [Header("Scroll rect bottom behaviour")]
        public ScrollRect m_ScrollRect;
        public AnimationCurve m_ScrollToBottomAnimation;
        /// <summary>
        /// Length in seconds of the scroll-to-bottom curve; Update stops once the clock passes it.
        /// </summary>
        private float m_ScrollBottomDuration = 0.75f;

        [Header("Sound")]
        private DedicatedSoundEntity m_SoundEntity;
        public AudioClip m_PopSound;
        public AudioClip m_SelectSound;
        public AudioClip m_UnlockSound;

        [Header("FX")]
        public FlashEffect m_Flash;
        public ParticleSystem m_StarParticles;

        private bool m_TilesCreated = false;
        /// <summary>
        /// Set by AskToGoBottom and consumed by the next PopTiles, which schedules the scroll only
        /// once.
        /// </summary>
        private bool m_NextTimeGoBottom = false;
        /// <summary>
        /// Stagger between tile pops: tile i starts after i × 0.025 s, so the 21st tile (i = 20)
        /// starts at 0.5 s.
        /// </summary>
        private const float c_DelayBetweenPops = 0.025f;

        private void Awake()
        {
            m_SoundEntity = GetComponent<DedicatedSoundEntity>();
        }

        /// <summary>
        /// Guarded by m_TilesCreated, so repeat calls create no duplicate tiles. Each tile gets its
        /// owner before LinkWithSkin, because linking can already call back into this canvas
        /// through RefreshStatus. The loop index becomes the tile's index, which object tiles turn
        /// into a price.
        /// </summary>
        public void CreateTiles()
        {
            if (m_TilesCreated)
                return;

            var gameInstance = SingletonMonoBehaviour<GameController>.Instance;
            m_ObjectShopTiles = new List<ObjectShopTile>();
            m_EnvironmentShopTiles = new List<EnvironmentShopTile>();

            {
                var list = gameInstance.GetObjectSkinList().GetOrderedSkinList();
                for (var i = 0; i < list.Count; i++)
                {
                    GameObject tile = Instantiate(m_ObjectButtonTile, m_ObjectTilesTransform);
                    var tileInstance = tile.GetComponent<ObjectShopTile>();

                    tileInstance.SetOwner(this);
                    tileInstance.LinkWithSkin(list[i], i);

                    m_ObjectShopTiles.Add(tileInstance);
                }
            }

            {
                var list = gameInstance.GetEnvironmentSkinList().GetOrderedSkinList();
                for (var i = 0; i < list.Count; i++)
                {
                    GameObject tile = Instantiate(m_EnvironmentButtonTile, m_EnvironmentTilesTransform);
                    var tileInstance = tile.GetComponent<EnvironmentShopTile>();

                    tileInstance.SetOwner(this);
                    tileInstance.LinkWithSkin(list[i], i);

                    m_EnvironmentShopTiles.Add(tileInstance);
                }
            }
            
            m_TilesCreated = true;
        }

        private bool m_BannerBehaviourReady = false;
        /// <summary>
        /// The first call caches the dead zone and the unshrunk scroll size, so later "loaded"
        /// calls always subtract from the original and never shrink twice. Status strings other
        /// than "loaded" and "hidden" change nothing.
        /// </summary>
        public void OnBannerStatusChanged(string status, string tag)
        {
            if (!m_BannerBehaviourReady)
            {
                m_AdDeadZone = iPhoneXActivator.IsiPhoneX() ? m_iP10_AdDeadZone : m_niP10_AdDeadZone;

                m_OriginalScrollZoneSize = m_ScrollZone.sizeDelta;
                m_BannerBehaviourReady = true;
            }

            switch (status)
            {
                case "loaded":
                    // Only the height shrinks: for example a 1600-high zone with a 100-high dead
                    // zone becomes 1500.
                    m_ScrollZone.sizeDelta = m_OriginalScrollZoneSize - new Vector2(0, m_AdDeadZone.sizeDelta.y);
                break;
                case "hidden":
                    m_ScrollZone.sizeDelta = m_OriginalScrollZoneSize;
                break;
            }
        }

        /// <summary>
        /// Refreshes the state and previews of every tile and the header on each opening, since
        /// unlocks can happen while the screen is hidden.
        /// </summary>
        public void OnEnable()
        {
            RefreshObjects();
            RefreshEnvironmentTiles();
            RefreshUnlockCosmetics();
        }

        private void RefreshEnvironmentTiles()
        {
            for (int i = 0; i < m_EnvironmentShopTiles.Count; i++)
            {
                m_EnvironmentShopTiles[i].RefreshStatus();
            }
        }

        public void RefreshObjects()
        {
            for (int i = 0; i < m_ObjectShopTiles.Count; i++)
            {
                m_ObjectShopTiles[i].RefreshStatus();
                m_ObjectShopTiles[i].RefreshSkin();
            }
        }

        /// <summary>
        /// Rebuilds only the object previews and leaves their status alone. Turning the shop
        /// content off and back on makes Unity run OnDisable and OnEnable on it and its active
        /// children.
        /// </summary>
        private void RefreshObjectTiles()
        {
            for (int i = 0; i < m_ObjectShopTiles.Count; i++)
            {
                m_ObjectShopTiles[i].RefreshSkin();
            }
            m_ShopContentTransform.gameObject.SetActive(false);
            m_ShopContentTransform.gameObject.SetActive(true);
        }

        public void RefreshUnlockCosmetics()
        {
            var profile = PlayerProfile.GetInstance();

            var unlockedCount = profile.GetUnlockEnvironmentCount() + profile.GetUnlockObjectCount();
            var totalCount = m_EnvironmentShopTiles.Count + m_ObjectShopTiles.Count;

            // Pads single-digit counts with one zero: 7 unlocked of 25 reads "07 / 25", and 3 of 8
            // reads "03 / 08".
            m_HeaderCountText.text = (unlockedCount < 10 ? "0" : string.Empty) + unlockedCount + " / " +
                                         (totalCount < 10 ? "0" : string.Empty) + totalCount;

            // Resets the scale before the loop animation is turned on or off, so a stopped
            // animation never leaves the badge stuck mid-pulse.
            m_NewEnvironmentScaleLoop.transform.localScale = Vector3.one;

            if (profile.HasNewEnvironmentSkins())
            {
                m_NewEnvironmentNotification.SetActive(true);
                m_NewEnvironmentScaleLoop.enabled = true;
            }
            else
            {
                m_NewEnvironmentNotification.SetActive(false);
                m_NewEnvironmentScaleLoop.enabled = false;
            }
        }

        public void RefreshDoubleStars()
        {
            m_DoubleStarsButton.SetActive(!PlayerProfile.GetInstance().HasPurchasedStarsDoubled());
        }

        public void Flash()
        {
            m_Flash.Flash(1);
        }

        public void SpawnUnlockParticles(Vector3 position)
        {
            SoundManager.Instance.PlayOneShotFX(m_UnlockSound);

            m_StarParticles.gameObject.SetActive(true);

            m_StarParticles.transform.position = position;
            // Stopping and clearing first restarts the burst from scratch at the new position,
            // even when particles from an earlier unlock are still alive.
            m_StarParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            m_StarParticles.Play(true);
        }

        public void PlaySelectSound()
        {
            SoundManager.Instance.PlayOneShotFX(m_SelectSound);
        }

        /// <summary>
        /// While the scroll is running, the vertical position follows the curve over clock / 0.75.
        /// The end test runs before the clock advances, so the last frame samples the curve
        /// slightly past 1.
        /// </summary>
        public void Update()
        {
            if (m_ScrollBottomUnderway)
            {
                m_ScrollRect.normalizedPosition = new Vector2(0, m_ScrollToBottomAnimation.Evaluate(m_ScrollBottomClock / m_ScrollBottomDuration));

                if (m_ScrollBottomClock > m_ScrollBottomDuration)
                {
                    m_ScrollBottomUnderway = false;
                }
                m_ScrollBottomClock += Time.deltaTime;
            }
        }

        public void AskToGoBottom()
        {
            m_NextTimeGoBottom = true;
        }

        /// <summary>
        /// Stops any running scroll and jumps to the top (normalized y = 1) before popping. Only
        /// the first 21 children animate. With 30 children, tiles 0 to 20 pop over 0.5 s and the
        /// other 9 are simply set to full scale.
        /// </summary>
        public void PopTiles(Transform parentTileTransform)
        {
            m_ScrollBottomUnderway = false;
            m_ScrollRect.normalizedPosition = Vector2.one;

            m_SoundEntity.ResetPitch();

            var count = parentTileTransform.childCount;
            var range = Mathf.Min(count, 21);

            for (int i = 0; i < range; i++)
            {
                StartCoroutine(PopAnimation(i * c_DelayBetweenPops, parentTileTransform.GetChild(i).GetComponent<UISingleAnimationComponent>()));
            }

            if (m_NextTimeGoBottom)
            {
                // The scroll starts once the last animated pop has begun, for example 21 × 0.025 =
                // 0.525 s.
                StartCoroutine(GoBottom(range * c_DelayBetweenPops));
                m_NextTimeGoBottom = false;
            }

            for (int i = range; i < count; i++)
            {
                parentTileTransform.GetChild(i).localScale = Vector3.one;
            }

            // The double-stars button pops after the tiles only when every tile was animated; if
            // some were skipped it just appears at full scale.
            if (!PlayerProfile.GetInstance().HasPurchasedStarsDoubled())
            {
                if (range < count)
                    m_DoubleStarsButton.transform.localScale = Vector3.one;
                else
                    StartCoroutine(PopAnimation(parentTileTransform.childCount * c_DelayBetweenPops, m_DoubleStarsButton.GetComponent<UISingleAnimationComponent>()));
            }
        }

        bool m_ScrollBottomUnderway = false;
        float m_ScrollBottomClock = 0f;
        private IEnumerator PopAnimation(float delay, UISingleAnimationComponent a)
        {
            // The tile is hidden at zero scale at once, so it stays invisible during its delay
            // before the pop sound and animation.
            a.transform.localScale = Vector3.zero;
            yield return new WaitForSeconds(delay);
            m_SoundEntity.PlaySound(m_PopSound, true);
            a.StartAnimation();
        }

        private IEnumerator GoBottom(float delay)
        {
            yield return new WaitForSeconds(delay);
                m_ScrollBottomClock = 0f;
                m_ScrollBottomUnderway = true;
        }

        /// <summary>
        /// Selecting the tile that is already current returns before anything happens, so the game
        /// state is not written again. The previous tile is deselected before the new one is
        /// stored, which keeps exactly one object tile current.
        /// </summary>
        public void SetCurrentObjectSkin(ObjectShopTile tile, bool warnProfile)
        {
            if (m_CurrentObjectTile != null)
            {
                if (m_CurrentObjectTile == tile)
                {
                    return;
                }

                m_CurrentObjectTile.Deselect();
            }

            m_CurrentObjectTile = tile;

            if (warnProfile)
                SingletonMonoBehaviour<GameController>.Instance.SetObjectSkin(tile.m_LinkedSkin);
        }

        /// <summary>
        /// Works like SetCurrentObjectSkin, but a player-driven environment change also rebuilds
        /// every object preview through RefreshObjectTiles.
        /// </summary>
        public void SetCurrentEnvironmentSkin( EnvironmentShopTile tile, bool warnProfile)
        {
            if (m_CurrentEnvironmentTile != null)
            {
                if (m_CurrentEnvironmentTile == tile)
                    return;

                m_CurrentEnvironmentTile.Deselect();
            }
            m_CurrentEnvironmentTile = tile;

            if (warnProfile)
            {
                SingletonMonoBehaviour<GameController>.Instance.SetEnvironmentSkin(tile.m_LinkedSkin);
                RefreshObjectTiles();
            }
        }

        /// <summary>
        /// Triggers the star widget button's own click listeners, so the store opens the same way
        /// it does from that widget.
        /// </summary>
        public void GoToStore()
        {
            m_StarWidgetButton.onClick.Invoke();
        }

        public void GoToWheel()
        {
            var animationInstance = SingletonMonoBehaviour<UIAnimationController>.Instance;
            animationInstance.PeekBackEvent("Wheel");
            animationInstance.PushBackScreen("Wheel");
        }

        /// <summary>
        /// Returns true when at least one star-priced object skin is still locked and affordable,
        /// and false on an empty list. The prices come from the same ordered list that
        /// ObjectShopTile.LinkWithSkin passes to SetStarPrice.
        /// </summary>
        public static bool HasEnoughToBuyAnySkin()
        {
            var profile = PlayerProfile.GetInstance();
            var list = SingletonMonoBehaviour<GameController>.Instance.GetObjectSkinList().GetOrderedSkinList();

            for (int i = 0; i < list.Count; i++)
            {
                var skin = list[i];

                if (skin.UnlockMethod == UnlockType.Stars && 
                    !profile.HasUnlockedObjectSkin(skin.Name) && 
                    profile.HasEnoughCurrency(skin.GetStarPrice()))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
