/*
 * Writes the in-game score into a text label and makes that label visible; SetScore does not show
 * the label, so ShowScore has to be called as well.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.DontLetItFall
{
    public class GameCanvasBehaviour : MonoBehaviour
    {
        public Text m_Score;

        public void SetScore(int score)
        {
            m_Score.text = score.ToString();
        }

        public void ShowScore()
        {
            m_Score.gameObject.SetActive(true);
        }
    }
}
