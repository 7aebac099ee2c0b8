/*
 * Front layer between the game flow and its canvases. Calls for initialization, game start,
 * tutorial steps, score, skins, save-me, pause and game over are forwarded to the owning canvas or
 * fired as named UIAnimationController events. Skin refreshes wait until both the object skins and
 * an environment skin have been reported, in either order. Banner ad status changes are passed on
 * to the panel and customization canvases.
 */
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.NativeTools.Ads;
using DorreMex.Framework.Audio;

namespace DorreMex.DontLetItFall
{
    public class UIManager : MonoBehaviour
    {
        public GameCanvasBehaviour m_GameCanvasBehaviour;
        public LobbyCanvasBehaviour m_LobbyCanvasBehaviour;
        public StarCanvasBehaviour m_StarsBehaviour;
        public PanelCanvasBehaviour m_PanelBehaviour;
        public CustoCanvasBehaviour m_CustoCanvasBehaviour;
        public SaveMeCanvasBehaviour m_SaveMeCanvasBehaviour;
        public GameObject m_PauseCanvas;

        [Header("Tutorial")]
        public GameObject m_TutorialCanvas;
        public RectTransform  m_CircleMask;

        /// <summary>
        /// Both flags only ever become true, so once both skins are reported every later call
        /// refreshes right away.
        /// </summary>
        private bool m_ObjectSkinReady = false;
        private bool m_EnvironmentSkinReady = false;
        private EnvironmentSkin m_EnvironmentSkin;

        public void Initialize(bool hasCompletedTutorial, bool soundEnabled, int currency)
        {
            m_LobbyCanvasBehaviour.PrepareForTutorial(hasCompletedTutorial);
            m_LobbyCanvasBehaviour.InitializeSoundButton(soundEnabled);
            m_LobbyCanvasBehaviour.InitializeNewEnvironmentLock();
            m_CustoCanvasBehaviour.CreateTiles();

            if (hasCompletedTutorial == true)
            {
                // The Home screen is pushed only for players who have finished the tutorial.
                SingletonMonoBehaviour<UIAnimationController>.Instance.PushBackScreen("Home");
            }

            SetStarCount(currency);
        }

        private void Start()
        {
            // Registers for banner ad status changes, which OnBannerStatusChanged hands on to two
            // canvases.
            AdManager.Instance.SetCustomAdReceiver(AdManager.AdType.Banner, OnBannerStatusChanged);
        }

        private void OnBannerStatusChanged(string status, string tag)
        {
            m_PanelBehaviour.OnBannerStatusChanged(status, tag);
            m_CustoCanvasBehaviour.OnBannerStatusChanged(status, tag);
        }

        public void StartGame(bool isFirstSession)
        {
            if (isFirstSession == true)
            {
                SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("StartFirstGame");
            }
            else
            {
                SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("StartGame");
            }

            m_StarsBehaviour.StartGame();
        }

        public void SetScore(int score)
        {
            m_GameCanvasBehaviour.SetScore(score);
        }

        public void UpdateObjectSkins()
        {
            // True only on the first object-skin report. If an environment skin arrived earlier,
            // its panel skins were held back and are applied here before the object skins.
            bool environmentSkinWaiting = !m_ObjectSkinReady;
            m_ObjectSkinReady = true;
            if (m_ObjectSkinReady && m_EnvironmentSkinReady)
            {
                if (environmentSkinWaiting)
                {
                    // An environment skin reported first is applied now, under the object skins.
                    m_PanelBehaviour.UpdatePanelSkins(m_EnvironmentSkin);
                }
                m_PanelBehaviour.UpdateObjectSkins();
                m_LobbyCanvasBehaviour.UpdateCustoButtonSkin();
            }
        }

        public void UpdateEnvironmentSkin(EnvironmentSkin skin)
        {
            // The skin is stored even when object skins are not ready yet, so UpdateObjectSkins
            // can apply it later.
            m_EnvironmentSkin = skin;
            m_EnvironmentSkinReady = true;
            if (m_ObjectSkinReady && m_EnvironmentSkinReady)
            {
                m_PanelBehaviour.UpdatePanelSkins(skin);
                m_PanelBehaviour.UpdateObjectSkins();
                m_LobbyCanvasBehaviour.UpdateCustoButtonSkin();
            } 
        }

        public void StartSaveMe()
        {
            m_SaveMeCanvasBehaviour.StartSaveMe();
        }

        public void HideSaveMe()
        {
            m_SaveMeCanvasBehaviour.HideSaveMe();
        }

        public void PrepareLobby(bool fromHome, Sides side)
        {
            m_LobbyCanvasBehaviour.SetBallTutorial(fromHome, side);
        }

        public void GameOver(int score, int bestscore, bool isBest, bool hasUnlockedSkin)
        {
            // The store button is enabled again before the game-over events and screen.
            m_StarsBehaviour.GameOver();
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("GameOver");
            SingletonMonoBehaviour<UIAnimationController>.Instance.PushBackScreen("GameOver");
            m_LobbyCanvasBehaviour.ShowGameOver(score, bestscore, isBest, hasUnlockedSkin);
        }

        public void RewardSingleStar(Vector3 position, float direction, int value)
        {
            // The star flies to the star widget and adds its value to the count there.
            m_StarsBehaviour.SpawnRewardedStar(position, direction, value);
        }

        public void SetStarCount(int stars)
        {
            m_StarsBehaviour.SetStarCount(stars);
        }

        public void Pause()
        {
            m_PauseCanvas.SetActive(true);
        }

        public void Unpause()
        {
            m_PauseCanvas.SetActive(false);
        }
 
        public void StartTutorial()
        {
            // The game canvas is activated and shows its score before the lobby starts the game
            // and the tutorial event fires.
            m_GameCanvasBehaviour.gameObject.SetActive(true);
            m_GameCanvasBehaviour.ShowScore();
            m_LobbyCanvasBehaviour.StartGame();
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("StartTutorial");
        }

        // SWIPE LEFT
        public void TutorialMaskLeft()
        {
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("TutorialMaskLeft");
        }

        public void TutorialSwipeLeft()
        {
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("TutorialSwipeLeft");
        }

        public void TutorialSwipeLeftDone()
        {
            // Moves the circle mask to the bottom-right anchor. The negative x scale mirrors it
            // horizontally at five times its size for the right-swipe step.
            m_CircleMask.anchorMin = new Vector2(1, 0);
            m_CircleMask.anchorMax = new Vector2(1, 0);
            m_CircleMask.anchoredPosition = Vector2.zero;
            m_CircleMask.localScale = new Vector3(-5,5,5);
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("TutorialSwipeLeftDone");
        }

        // SWIPE RIGHT
        public void TutorialSwipeRight()
        {
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("TutorialSwipeRight");
        }

        public void TutorialSwipeRightDone()
        {
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("TutorialSwipeRightDone");
        }

        // READY
        public void TutorialReadyGo()
        {
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("TutorialReadyGo");
        }
    }
}
