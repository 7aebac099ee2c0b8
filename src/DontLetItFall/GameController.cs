/*
 * Runs the session flow. Awake wires the managers, applies saved skins and sound, and freezes the
 * rules. Start then prepares the first game and either runs the tutorial or shows the banner ad.
 * Update drives input and the SpawnZone separately, gated by two pause flags that Pause, Unpause,
 * Defeat and the tutorial steps switch. FallingObject calls back into StartGame, Success,
 * RewardStar, Defeat and the tutorial methods. Defeat is a coroutine: it waits out the game-over
 * delay and an optional save-me choice, then records scores, unlocks environment skins, shows ads
 * and prepares the next game.
 */
using DorreMex.Framework.Analytics;
using DorreMex.Framework.Audio;
using System.Collections;
using DorreMex.Framework.Controls;
using UnityEngine;
using DorreMex.Framework.NativeTools.Ads;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.GUITools;
using SVGImporter;
using System.Collections.Generic;
using DorreMex.Framework.Extensions;
using DorreMex.Framework.NativeTools;

namespace DorreMex.DontLetItFall
{
    public class GameController : SingletonMonoBehaviour<GameController>
    {
        #region Attributes

        #region Constants

        /// <summary>
        /// Analytics event names sent by StartGame and by the game-over branch of Defeat.
        /// </summary>
        private const string c_Analytics_Event_GameStarted = "start_game";
        private const string c_Analytics_Event_GameOver = "game_over";

        #endregion

        #region Members

        [Header("Sub-references")]
        public UIManager m_UIBehaviour;
        public SpawnZone m_SpawnZone;
        public Transform m_EnvironmentSkinTransform;
        public MainCamera m_Camera;

        // Managers
        private ControlManager m_ControlManager;
        private PlayerProfile m_PlayerProfile;
        private AdManager m_AdManager;
        private NativeHelper m_NativeHelper;

        // Sounds
        private SoundManager m_SoundManager;

        // Temp stuff
        private int m_Score;
        /// <summary>
        /// Incremented by every PrepareGame, so it is 1 during the session's first game and grows
        /// with each game over.
        /// </summary>
        private int m_GamesThisSession;
        /// <summary>
        /// Either 1 or 2, fixed at StartGame from the doubled-stars purchase; each star pays this
        /// many.
        /// </summary>
        private int m_StarMultiplier = 1;
        /// <summary>
        /// The two flags are independent: rules freeze the SpawnZone and the game clock, while
        /// controls stop the ControlManager update.
        /// </summary>
        private bool m_RulesPaused;
        private bool m_ControlsPaused;
        private bool m_IsBest;
        /// <summary>
        /// Save-me is offered at most once per game; StartGame clears this flag.
        /// </summary>
        private bool m_SaveMeUsed;
        /// <summary>
        /// DecideSaveMe writes these and Defeat polls them; Defeat resets both before it waits.
        /// </summary>
        private bool m_SaveMeHasDecided;
        private bool m_SaveMeDecision;

        // Materials
        [Header("Materials")]
        public Material m_ObjectLeftMaterial;
        public Material m_ObjectRightMaterial;
        public Material m_ObjectLeftMaterialUI;
        public Material m_ObjectRightMaterialUI;
        public Material m_ButtonOutlineMaterial;
        public Material m_ButtonContentMaterial;
        public Material m_TextMaterial;
        public Material m_TextMeshProMaterial;
        public Material m_TextMeshProRestorePurchaseMaterial;
        public Material m_ShopHeaderTextMaterial;
        public Material m_ShopHeaderBGMaterial;
        public Material m_SpikesMaterial;

        // Sounds
        [Header("Sounds")]
        public AudioClip m_StarBurstSound;

        // Lists

        [Header("Lists")]
        public ObjectSkinList m_ObjectSkinList;
        public EnvironmentSkinList m_EnvironmentSkinList;

        // Tutorial

        [Header("Tutorial")]
        public GameObject m_TutorialTriggerZone;
        public GameObject m_TutorialHelperZone;
        public Transform m_HelperArrowsTransform;
        /// <summary>
        /// Current tutorial stage; StartTutorial sets it to 0 and advances straight to 1.
        /// </summary>
        private int m_TutorialStep;
        /// <summary>
        /// Seconds of unpaused play in the current game, reported at game over.
        /// </summary>
        private float m_GameTime;
        private bool m_TutorialStarted;
        /// <summary>
        /// True while the helper arrows and the slow motion are active.
        /// </summary>
        private bool m_HelperStarted;

        // Delays

        [Header("Flow")]
        public float m_GameOverDelay;

        [Header("Debug")]
        public ObjectSkin m_ObjectSkin;
        public EnvironmentSkin m_EnvironmentSkin;

        #endregion

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// The order matters here: the profile is initialized before its saved skin names are read,
        /// and both skins are applied before the UI receives its initial state.
        /// </summary>
        public new void Awake()
        {
            // Managers init
            m_ControlManager = Singleton<ControlManager>.Instance;
            m_ControlManager.Initialize();
            m_PlayerProfile = PlayerProfile.GetInstance();
            m_PlayerProfile.Initialize();
            m_AdManager = SingletonMonoBehaviour<AdManager>.Instance;
            m_NativeHelper = GetComponent<NativeHelper>();

            // Data
            LevelDesignData.Initialize();
            m_GamesThisSession = 0;

            // GUI init
            SetObjectSkin(m_ObjectSkinList.GetSkinByName(m_PlayerProfile.CurrentObjectSkin));
            // SetEnvironmentSkin also recolors the shared materials and needs the MainCamera
            // singleton for the new prefab's canvas.
            SetEnvironmentSkin(m_EnvironmentSkinList.GetSkinByName(m_PlayerProfile.CurrentEnvironmentSkin));

            // Sound init
            m_SoundManager = GetComponent<SoundManager>();
            m_SoundManager.Initialize();
            bool soundEnabled;
            // Only the saved sound setting is used; the UI shows it on the sound button.
            m_SoundManager.LoadSoundProfile(out bool unused, out soundEnabled);
            m_UIBehaviour.Initialize(m_PlayerProfile.HasCompletedTutorial(), soundEnabled, m_PlayerProfile.SoftCurrency);

            // Physics stays frozen from launch until StartGame unpauses the rules, so spawned
            // objects do not move before a game begins.
            PauseRules();

            m_PlayerProfile.NewSession();

            // Cap frame rate
            Application.targetFrameRate = 60;
            QualitySettings.vSyncCount = 1;
        }

        public void Start()
        {
            // Prepare for a first game
            PrepareGame(true);

            m_NativeHelper.InitializeGameServices();

            // A player in the tutorial gets no banner at launch; Defeat shows it after the first
            // game ever.
            if (!m_PlayerProfile.HasCompletedTutorial())
            {
                // Play the tutorial game if player has not completed it previously
                StartTutorial();
            }
            else
            {
                // Show the banner
                m_AdManager.ShowAd(AdManager.AdType.Banner, "default");
            }
        }

        public void PrepareGame(bool isFirstSession)
        {
            // Counted at preparation rather than at start. Start prepares once (count 1) and each
            // game over prepares again, while a save-me continuation keeps the same count.
            m_GamesThisSession++;

            // Reset returns the side of the first object, which the lobby needs.
            Sides firstSide = m_SpawnZone.Reset(isFirstSession);

            if (m_PlayerProfile.HasCompletedTutorial()) // One cannot change skin during first tutorial game
            {
                m_UIBehaviour.PrepareLobby(isFirstSession, firstSide);
            }
        }

        public void StartGame()
        {
            m_Score = 0;
            m_GameTime = 0;
            m_SaveMeUsed = false;
            m_UIBehaviour.SetScore(m_Score);
            m_UIBehaviour.StartGame(m_GamesThisSession == 1);
            // Read at every game start, so a purchase made in the lobby applies from the next
            // game.
            m_StarMultiplier = m_PlayerProfile.HasPurchasedStarsDoubled() ? 2 : 1;

            // Counted before the analytics event, so index_lifetime already includes this game;
            // Defeat relies on the same count.
            m_PlayerProfile.GamePlayed();

            Analytics.LogEvent(c_Analytics_Event_GameStarted, new Dictionary<string, object>()
            {
                { "index", m_GamesThisSession},
                { "currency_lifetime", PlayerProfile.GetInstance().SoftCurrencyLifetime },
                { "index_lifetime", PlayerProfile.GetInstance().GamesPlayed }
            });

            // The rules are unpaused only after score, clock and save-me state have been reset.
            UnpauseRules();
        }

        public void PauseRules()
        {
            m_RulesPaused = true;
            m_SpawnZone.PausePhysics();
        }

        public void UnpauseRules()
        {
            m_RulesPaused = false;
            m_SpawnZone.UnpausePhysics();
        }

        public void PauseControls()
        {
            // Lock blocks input inside the ControlManager, and the flag also skips its
            // ManualUpdate in Update.
            Singleton<ControlManager>.Instance.Lock = true;
            m_ControlsPaused = true;
        }

        public void UnpauseControls()
        {
            Singleton<ControlManager>.Instance.Lock = false;
            m_ControlsPaused = false;
        }

        private void OnApplicationPause(bool pause)
        {
            // Unity calls this both when the app goes to the background and when it returns, and
            // the argument is ignored. The first call pauses; the second finds everything paused
            // and does nothing, so play stays paused until Unpause.
            Pause();
        }

        public void Pause()
        {
            // Acts only when both parts are running, so it does not stack on a game-over or
            // tutorial freeze where only the rules are paused; Unpause likewise needs both parts
            // paused.
            if (!m_RulesPaused && !m_ControlsPaused)
            {
                PauseControls();
                PauseRules();
                m_UIBehaviour.Pause();
                m_SpawnZone.HideBalls();
            }
        }

        public void Unpause()
        {
            if (m_RulesPaused && m_ControlsPaused)
            {
                UnpauseControls();
                UnpauseRules();
                m_UIBehaviour.Unpause();
                m_SpawnZone.ShowBalls();
            }
        }

        public void Success()
        {
            // Checked before the increment, so the helper zone switches off on the success after
            // the score has reached c_MaxTutorialHelperCount.
            if (m_Score >= GameRules.c_MaxTutorialHelperCount)
            {
                m_TutorialHelperZone.SetActive(false);
            }
            m_Score++;
            m_UIBehaviour.SetScore(m_Score);
        }

        public void DecideSaveMe(bool decision)
        {
            // Sets the flag that Defeat polls each frame; true continues the game, false ends it.
            m_SaveMeHasDecided = true;
            m_SaveMeDecision = decision;
        }

        public IEnumerator Defeat(bool fallen, Sides side)
        {
            // The decision flags are cleared before anything waits, so a choice left over from an
            // earlier defeat cannot skip the prompt.
            m_SaveMeHasDecided = false;
            m_SaveMeDecision = false;
            PauseRules();
            m_TutorialHelperZone.SetActive(false);
            // Normal time scale comes back before the delay; WaitForSeconds runs on scaled time,
            // so at the helper's 0.05 scale the wait would last 20 times longer.
            EndTutorialHelper();
            m_Camera.GameOver();
            m_SpawnZone.SoftReset();
            yield return new WaitForSeconds(m_GameOverDelay);

            // Save-me needs three things: it is unused this game, the score is at least
            // c_SaveMeMinimumScore, and a rewarded ad is available. Otherwise m_SaveMeDecision
            // stays false and the game-over branch runs at once.
            if (!m_SaveMeUsed && m_Score >= GameRules.c_SaveMeMinimumScore && Heyzap.HZIncentivizedAd.IsAvailable())
            {
                m_UIBehaviour.StartSaveMe();

                // Checked once per frame until DecideSaveMe is called.
                while (!m_SaveMeHasDecided)
                {
                    yield return null;
                }

                m_UIBehaviour.HideSaveMe();
            }

            if (!m_SaveMeDecision)
            {
                // Game over: input is locked, best score and currency are saved, and the lobby is
                // prepared at the end of this branch.
                m_IsBest = m_PlayerProfile.SetAndSaveBestScore(m_Score);
                PauseControls();
                m_PlayerProfile.SaveCurrencyStatus();

                bool unlockedNewSkin = false;
                List<EnvironmentSkin> orderedUnlockings = m_EnvironmentSkinList.GetOrderedSkinList();
                // Every environment skin whose UnlockLevel the best score has reached, and which
                // is not yet unlocked, is unlocked, so several can unlock at once. With a best
                // score of 30, skins at levels 10 and 25 unlock but one at 40 does not.
                for (int i = 0; i < orderedUnlockings.Count; i++)
                {
                    if (m_PlayerProfile.BestScore >= orderedUnlockings[i].UnlockLevel && !m_PlayerProfile.HasUnlockedEnvironmentSkin(orderedUnlockings[i].name))
                    {
                        Analytics.LogUnlockedAchievementEvent(orderedUnlockings[i].Name);
                        m_PlayerProfile.UnlockEnvironmentSkin(orderedUnlockings[i].Name);
                        unlockedNewSkin = true;
                    }
                }

                Analytics.LogEvent(c_Analytics_Event_GameOver, new Dictionary<string, object>()
                {
                    { "index", m_GamesThisSession },
                    { "level", m_Score },
                    { "save_me", m_SaveMeUsed },
                    { "index_lifetime", PlayerProfile.GetInstance().GamesPlayed },
                    { "time", m_GameTime },
                    { "session_index", PlayerProfile.GetInstance().Sessions }
                });

                // Send score (leaderboard) to Android/Apple services
                if (m_IsBest)
                {
                    m_NativeHelper.SendScore(m_Score);
                }

                // Activate game over UI
                m_UIBehaviour.GameOver(m_Score, m_PlayerProfile.BestScore, m_IsBest, unlockedNewSkin);

                // Declenche une interstitielle
                if (m_PlayerProfile.GamesPlayed > 1)
                {
                    // GamesPlayed already includes this game, so the interstitial is skipped only
                    // after the very first game ever.
                    m_AdManager.ShowAd(AdManager.AdType.VideoInterstitial, "default");
                }

                // The rate prompt needs a returning player (more than one session) with at least 4
                // games in total, and it appears only on the first game of the session. A fifth
                // game overall that opens a second session qualifies.
                if (m_PlayerProfile.Sessions > 1 && m_PlayerProfile.GamesPlayed >= 4 && m_GamesThisSession == 1)
                {
                    m_NativeHelper.AskRate();
                }

                // GamePlayed already counted this game at start, so the first game ever has a
                // count of 1.
                if (m_PlayerProfile.GamesPlayed == 1) // i.e. 1st game ever
                {
                    // Show banner in case of first fame ever as it has been kept hidden in tutorial game
                    m_AdManager.ShowAd(AdManager.AdType.Banner, "default");
                }

                PrepareGame(false);
            }
            else
            {
                // Save-me accepted: the game is neither ended nor prepared again, the rules stay
                // paused from the start of this coroutine, and m_SaveMeUsed blocks a second offer
                // until the next StartGame.
                SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("SaveMeValidated");
                Analytics.LogSaveMe(m_Score);
                m_SaveMeUsed = true;
            }
        }

        public void RewardStar(Vector3 position, float direction)
        {
            m_SoundManager.PlayOneShotFX(m_StarBurstSound);
            // One star is worth m_StarMultiplier units of currency, so 2 with the doubled-stars
            // purchase.
            int amount = m_StarMultiplier;
            m_PlayerProfile.AddCurrency(amount, false, false);
            m_UIBehaviour.RewardSingleStar(position, direction, amount);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Meaningful after Defeat has set m_IsBest; during play, isBest still reflects the
        /// previous game over.
        /// </summary>
        public int GetLastScore(out bool isBest)
        {
            isBest = m_IsBest;
            return m_Score;
        }

        public ObjectSkinList GetObjectSkinList()
        {
            return m_ObjectSkinList;
        }

        public EnvironmentSkinList GetEnvironmentSkinList()
        {
            return m_EnvironmentSkinList;
        }

        public void SetObjectSkin(ObjectSkin skin)
        {
            m_PlayerProfile.SetCurrentObjectSkin(skin.Name);
            GameRules.SetObjectSkin(skin);
            m_UIBehaviour.UpdateObjectSkins();
            m_SpawnZone.RefreshFirstObject();
        }

        public Material GetObjectMaterial(Sides side)
        {
            switch (side)
            {
                case Sides.Left:
                    return m_ObjectLeftMaterial;
                case Sides.Right:
                // Any side other than Left falls through to the right-hand material.
                default:
                    return m_ObjectRightMaterial;
            }
        }

        public void SetEnvironmentSkin(EnvironmentSkin skin)
        {
            m_PlayerProfile.SetCurrentEnvironmentSkin(skin.Name);
            GameRules.SetEnvironmentSkin(skin);
            m_UIBehaviour.UpdateEnvironmentSkin(skin);
            // Old environment children are cleared before the new prefab is placed under the same
            // transform.
            m_EnvironmentSkinTransform.ClearChildren();
            GameObject skinPrefab = Instantiate(skin.EnvironmentPrefab, m_EnvironmentSkinTransform);
            // The prefab's root must carry a Canvas, whose camera is set to the main camera here.
            skinPrefab.GetComponent<Canvas>().worldCamera = SingletonMonoBehaviour<MainCamera>.Instance.GetComponent<Camera>();
            m_SpawnZone.RefreshFirstObject();

            // Materials
            m_ObjectLeftMaterial.color = skin.ObjectColors[0];
            // These are shared material assets, so every renderer using them changes color at
            // once. ObjectColors index 0 tints the left-side materials and index 1 the right-side
            // ones, so a skin needs at least two entries.
            m_ObjectLeftMaterialUI.color = skin.ObjectColors[0];
            m_ObjectRightMaterial.color = skin.ObjectColors[1];
            m_ObjectRightMaterialUI.color = skin.ObjectColors[1];
            m_ButtonContentMaterial.color = skin.ButtonContentColor;
            m_ButtonOutlineMaterial.color = skin.ButtonOutlineColor;
            m_TextMaterial.color = skin.TextColor;
            // TextMeshPro materials take their color through the "_FaceColor" shader property
            // rather than Material.color.
            m_TextMeshProMaterial.SetColor("_FaceColor", skin.TextColor);
            m_ShopHeaderTextMaterial.color = skin.ShopHeaderTextColor;
            m_ShopHeaderBGMaterial.color = skin.ShopHeaderBGColor;
            m_SpikesMaterial.color = skin.SpikesColor;

            // The restore-purchase text reuses the shop header background color.
            m_TextMeshProRestorePurchaseMaterial.SetColor("_FaceColor", skin.ShopHeaderBGColor);

            Camera.main.backgroundColor = skin.CameraBackColor;
        }

        #endregion

        #region Control

        public void Update()
        {
            // Input and rules are gated separately, so the tutorial can freeze the rules while
            // still letting a swipe through.
            if (!m_ControlsPaused)
            {
                m_ControlManager.ManualUpdate();
            }

            if (!m_RulesPaused)
            {
                // The game clock advances only while the rules run, so pauses, tutorial holds and
                // the game-over delay are left out.
                m_GameTime += Time.deltaTime;
                m_SpawnZone.ManualUpdate();
            }

            // Check up the helper arrow position
            if (m_HelperStarted)
            {
                // Only y changes: the arrows follow the first object's height and keep their own x
                // and z.
                Vector3 helperArrowPosition = m_HelperArrowsTransform.position;
                helperArrowPosition.y = m_SpawnZone.GetFirstObject().transform.position.y;
                m_HelperArrowsTransform.position = helperArrowPosition;
            }
        }

        #endregion

        #region Tutorial

        public void StartTutorial()
        {
            m_TutorialStarted = true;
            m_UIBehaviour.StartTutorial();
            m_TutorialTriggerZone.SetActive(true);
            m_TutorialHelperZone.SetActive(true);
            // Starts at 0 so the immediate TutorialNextStep lands on step 1.
            m_TutorialStep = 0;
            TutorialNextStep();
        }

        public void TutorialHelper(Sides side)
        {
            m_HelperArrowsTransform.gameObject.SetActive(true);
            Transform helperLeft = m_HelperArrowsTransform.Find("Left");
            Transform helperRight = m_HelperArrowsTransform.Find("Right");
            helperLeft.gameObject.SetActive(side == Sides.Left);
            helperRight.gameObject.SetActive(side == Sides.Right);
            m_HelperStarted = true;
            // Slow motion at 5 percent. fixedDeltaTime is scaled by the same factor (0.02 × 0.05 =
            // 0.001), so physics still steps 50 times per real second.
            Time.timeScale = 0.05f;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
        }

        public void EndTutorialHelper()
        {
            // The guard makes repeated calls harmless, such as the one FallingObject.Go makes on
            // every accepted throw.
            if (m_HelperStarted)
            {
                m_HelperStarted = false;
                m_HelperArrowsTransform.gameObject.SetActive(false);
                Time.timeScale = 1.0f;
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
            }
        }

        public void TutorialDone()
        {
            Analytics.LogCompletedTutorialEvent();
            // Clearing the flag turns every later TutorialNextStep into a no-op.
            m_TutorialStarted = false;
            m_TutorialTriggerZone.SetActive(false);
            m_PlayerProfile.TutorialCompleted();
        }

        public void TutorialNextStep()
        {
            if (m_TutorialStarted)
            {
                // Each call advances exactly one step; a step past 7 matches no case and does
                // nothing.
                m_TutorialStep++;

                switch (m_TutorialStep)
                {
                    // Step 1 locks input and masks the left half while the ball falls toward the
                    // trigger zone.
                    case 1:
                        m_ControlManager.Lock = true;
                        m_UIBehaviour.TutorialMaskLeft();
                        m_UIBehaviour.SetScore(m_Score);
                        break;
                    // Step 2 freezes play under the left-swipe hint, and step 3 reopens input so
                    // the hinted swipe can be made.
                    case 2:
                        m_UIBehaviour.TutorialSwipeLeft();
                        PauseRules();
                        m_SpawnZone.PausePhysics();
                        break;
                    case 3:
                        m_ControlManager.Lock = false;
                        break;
                    // Step 4 clears the hint, locks input again once the frame ends, and resumes
                    // physics; steps 5 and 6 repeat the freeze and unlock for the right swipe.
                    case 4:
                        m_UIBehaviour.TutorialSwipeLeftDone();
                        StartCoroutine(Tutorial_LockInput());
                        m_SpawnZone.UnpausePhysics();
                        break;
                    case 5:
                        m_UIBehaviour.TutorialSwipeRight();
                        PauseRules();
                        m_SpawnZone.PausePhysics();
                        break;
                    case 6:
                        m_ControlManager.Lock = false;
                        break;
                    // Step 7 resumes physics and finishes the tutorial, which records completion
                    // in the profile.
                    case 7:
                        m_UIBehaviour.TutorialSwipeRightDone();
                        m_UIBehaviour.TutorialReadyGo();
                        m_SpawnZone.UnpausePhysics();
                        TutorialDone();
                        break;
                }
            }
        }

        private IEnumerator Tutorial_LockInput()
        {
            // Waiting for the end of the frame lets the rest of the current frame run with input
            // still open before the lock applies.
            yield return new WaitForEndOfFrame();
            m_ControlManager.Lock = true;
        }

        #endregion
    }
}
