/*
 * Drives the lobby: the home and game over layouts, attention animations on the custo, gift and
 * share buttons, the swipe tutorial arrows and the sound toggle. ShowGameOver stores whether the
 * run set a best score and whether a skin was unlocked. These two flags later decide which buttons
 * animate, whether the new-environment banner appears and whether the polaroid fires. OnDisable
 * stops all three animators and clears both flags, so each game over has to report them again.
 */
using System.Collections.Generic;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.PatternsAndStructures;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.DontLetItFall
{
    public class LobbyCanvasBehaviour : MonoBehaviour
    {
        [Header("Home")]
        public Canvas m_HomeCanvas;

        [Header("Game Over")]
        public Canvas m_GameOverCanvas;
        public GameObject m_BestOnlyObject;
        public GameObject m_BestAndLastObject;
        public Text m_GameOverScore;
        public List<Text> m_BestScore;
        public Transform m_BottomButtonPanel;

        [Header("Custo")]
        public Animator m_CustoButtonAnimator;
        public List<SVGImage> m_CustoButtonImages;

        public GameObject m_NewEnvironmentUnlocked;
        public GameObject m_NewEnvironmentUnlocked_LockIcon;

        [Header("Gift")]
        public Animator m_GiftButtonAnimator;

        [Header("No ads / Watch Ad")]
        public WatchOrNoAdsButton m_WatchOrNoAdsButton;

        [Header("Tutorial")]
        public Transform m_FirstBallHomeTransform;
        public Transform m_FirstBallGameOverTransform;
        public Transform m_SwipeTutoText;
        public Transform m_SwipeLeftTutoArrow;
        public Transform m_SwipeRightTutoArrow;

        [Header("Share")]
        public Polaroid m_Polaroid;
        public Animator m_ShareButtonAnimator;

        [Header("Sound")]
        public MultiStateButton m_SoundButton;

        /// <summary>
        /// Set by ShowGameOver and cleared on disable; it makes the custo button animate even when
        /// no skin is affordable, and it gates the new-environment banner.
        /// </summary>
        bool m_HasUnlockedSkin;
        /// <summary>
        /// Side of the first ball, recorded by SetBallTutorial and used to choose the left or right
        /// tutorial arrow event.
        /// </summary>
        Sides m_FirstBallSide;

        bool m_IsBest;

        public void OnEnable()
        {
            // Restarted on every enable, and OnDisable switches all the animators off, so each
            // visit starts from still buttons.
            StartCoroutine(ButtonAnimatorCoroutine());
        }

        public void SetEnvironmentLockVisibility(bool visible)
        {
            if (visible == false)
            {
                m_NewEnvironmentUnlocked_LockIcon.SetActive(false);
            }
            else
            {
                // Passing visible=true still leaves the icon hidden unless the profile reports new
                // environment skins.
                m_NewEnvironmentUnlocked_LockIcon.SetActive(PlayerProfile.GetInstance().HasNewEnvironmentSkins());
            }
        }

        public void InitializeNewEnvironmentLock()
        {
            SetEnvironmentLockVisibility(true);
        }

        public void InitializeSoundButton(bool soundEnabled)
        {
            // Enabled sound maps to button state 0 and disabled sound to state 1.
            m_SoundButton.m_ButtonState = soundEnabled ? 0 : 1;
            m_SoundButton.OnButtonStateChange(true);
        }

        public void PrepareForTutorial(bool hasCompletedTutorial)
        {
            if (!hasCompletedTutorial)
            {
                // Every child of the bottom panel is hidden during the first tutorial; this method
                // only hides them and never shows them again.
                foreach (Transform t in m_BottomButtonPanel)
                {
                    t.gameObject.SetActive(false);
                }
            }
        }

        IEnumerator<YieldInstruction> ButtonAnimatorCoroutine()
        {
            // The three checks are staggered 0.7 s apart, so the buttons start one after another:
            // custo at once, gift at 0.7 s and share at 1.4 s.
            SetAnimatorStatus(m_CustoButtonAnimator, CustoCanvasBehaviour.HasEnoughToBuyAnySkin() || m_HasUnlockedSkin);
            yield return new WaitForSeconds(0.7f);
            SetAnimatorStatus(m_GiftButtonAnimator, WheelCanvasBehaviour.IsWheelAvailable());
            yield return new WaitForSeconds(0.7f);
            SetAnimatorStatus(m_ShareButtonAnimator, m_IsBest);
        }

        void SetAnimatorStatus(Animator a, bool enabled)
        {
            // A disabled Animator leaves the transform wherever the animation stopped, so rotation
            // and scale are reset to leave the button upright and at full size.
            a.enabled = enabled;
            if (!enabled)
            {
                a.transform.rotation = Quaternion.identity;
                a.transform.localScale = Vector3.one;
            }
        }

        public void OnDisable()
        {
            SetAnimatorStatus(m_CustoButtonAnimator, false);
            SetAnimatorStatus(m_GiftButtonAnimator, false);
            SetAnimatorStatus(m_ShareButtonAnimator, false);

            m_HasUnlockedSkin = false;
            m_IsBest = false;
            m_NewEnvironmentUnlocked.SetActive(false);
        }

        public void StartGame()
        {
            m_HomeCanvas.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        public void SetBallTutorial(bool fromHome, Sides side)
        {
            // Moves the arrow for the ball's side, and the tutorial text 1 unit above it, to the
            // first ball's height on either the home layout or the game over layout.
            Transform t = side == Sides.Left ? m_SwipeLeftTutoArrow : m_SwipeRightTutoArrow;
            float y = fromHome ? m_FirstBallHomeTransform.position.y : m_FirstBallGameOverTransform.position.y;
            t.position = new Vector3(t.position.x, y, t.position.z);
            m_SwipeTutoText.position = new Vector3(m_SwipeTutoText.position.x, y + 1.0f, t.position.z);

            // Only the home layout activates the arrow and the text here; from game over they are
            // only positioned.
            if (fromHome)
            {
                t.gameObject.SetActive(true);
                m_SwipeTutoText.gameObject.SetActive(true);
            }
            m_FirstBallSide = side;
        }

        public void FireShowArrowEvent()
        {
            UIAnimationController.Instance.FireEvent(m_FirstBallSide == Sides.Left ? "TutorialSwipeLeft_NoPanel" : "TutorialSwipeRight_NoPanel");
        }

        public void FireHideArrowEvent()
        {
            UIAnimationController.Instance.FireEvent(m_FirstBallSide == Sides.Left ? "TutorialSwipeLeftDone_NoPanel" : "TutorialSwipeRightDone_NoPanel");
        }

        public void ShowGameOver(int score, int bestscore, bool isBest, bool hasUnlockedSkin)
        {
            // Swap(true) rerolls between the watch-ad button and the no-ads button on each game
            // over.
            m_WatchOrNoAdsButton.Swap(true);

            m_GameOverScore.text = score.ToString();

            // Every label in the list receives the same best score.
            for (int i = 0; i < m_BestScore.Count; ++i)
            {
                m_BestScore[i].text = bestscore.ToString();
            }

            // Exactly one of the two score layouts is active: best-only when this run set the
            // record, best-and-last otherwise.
            m_BestOnlyObject.SetActive(isBest);
            m_BestAndLastObject.SetActive(!isBest);

            m_HasUnlockedSkin = hasUnlockedSkin;
            m_IsBest = isBest;
        }

        public void ShowNewEnvironmentUnlocked()
        {
            m_NewEnvironmentUnlocked.SetActive(m_HasUnlockedSkin);
        }

        public void UpdateCustoButtonSkin()
        {
            // Each image index is cast to Sides, so the list order has to match the order of the
            // Sides enum.
            for (int i = 0; i < m_CustoButtonImages.Count; ++i)
            {
                SVGImage image = m_CustoButtonImages[i];
                CompleteObjectSkin skin = GameRules.GetObjectSkin((Sides)i);
                // Store item offsets are scaled by 0.6 to fit the button; for example, an offset
                // of (50, 20) becomes (30, 12).
                image.rectTransform.anchoredPosition = skin.StoreItemPosition * 0.6f;
                image.transform.localRotation = Quaternion.Euler(0, 0, skin.StoreItemRotation);
                image.vectorGraphics = skin.VectorGraphics;
                image.material = GameController.Instance.GetObjectMaterial((Sides)i);
                image.SetNativeSize();
            }
        }

        public void PreparePolaroid()
        {
            // The polaroid snapshot is only taken for a best score.
            if (m_IsBest)
            {
                m_Polaroid.Trigger();
            }
        }
    }
}
