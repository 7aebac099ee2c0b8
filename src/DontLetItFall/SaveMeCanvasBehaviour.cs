/*
 * Counts down a four-second choice to watch a save-me ad, filling a timer image and showing the
 * whole seconds left. StartSaveMe resets the clock and shows the panel. TrySaveMe stops the
 * countdown and passes the ad result to GameController.DecideSaveMe; the countdown calls the same
 * method with false when time runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.PatternsAndStructures;

namespace DorreMex.DontLetItFall
{
    public class SaveMeCanvasBehaviour : MonoBehaviour
    {
        public Image m_TimerImage;
        public Text m_TimerText;

        public NativeHelper m_NativeHelper;

        const float c_SaveMeDecisionTime = 4.0f;
        float m_Clock;
        bool m_SaveMeTried;

        public void StartSaveMe()
        {
            m_SaveMeTried = false;
            m_Clock = c_SaveMeDecisionTime;
            UIAnimationController.Instance.FireEvent("ShowSaveMe");
        }

        public void HideSaveMe()
        {
            UIAnimationController.Instance.FireEvent("HideSaveMe");
        }

        public void TrySaveMe()
        {
            m_SaveMeTried = true;
            m_NativeHelper.ShowSaveMeAd(SaveMeResult);
        }

        void SaveMeResult(bool result)
        {
            GameController.Instance.DecideSaveMe(result);
        }

        void Update()
        {
            if (!m_SaveMeTried)
            {
                // The fill grows from 0 to 1 as time passes, and the text rounds up, so 3.2 s left
                // shows 4.
                m_TimerImage.fillAmount = 1.0f - m_Clock / c_SaveMeDecisionTime;

                m_Clock -= Time.deltaTime;
                m_TimerText.text = Mathf.CeilToInt(m_Clock).ToString();

                if (m_Clock < 0.0f)
                {
                    GameController.Instance.DecideSaveMe(false);
                }
            }
        }
    }
}
