/*
 * Singleton star-counter widget. It registers as a currency listener on the player profile, so the
 * shown count follows the soft currency. It spawns pooled stars that fly to the star icon and add
 * their value when they arrive. The store button is disabled while a game runs, and the widget can
 * be re-anchored to the top-left or top-right corner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.EditorTools;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.Audio;
using DorreMex.Framework.GUITools;
   
namespace DorreMex.DontLetItFall
{
    public class StarCanvasBehaviour : SingletonMonoBehaviour<StarCanvasBehaviour>, PlayerProfile.ICurrencyListener, IStarSpawner
    {
        public enum ScreenPosition
        {
            Left,
            Right
        }

        public RectTransform m_WidgetTransform;
        public RectTransform m_StarTransform;
        public Text m_StarText;
        public ObjectPool m_RewardedStarPool;
        public Button m_StoreAccess;
        public AudioClip m_BurstSound;

        private int m_StarCount;
        
        public void Start()
        {
            PlayerProfile.GetInstance().AddCurrencyListener(this);
        }

        public void StartGame()
        {
            m_StoreAccess.interactable = false;
        }
        
        public void GameOver()
        {
            m_StoreAccess.interactable = true;
        }

        public void SpawnRewardedStar(Vector3 position, float direction, int starValue)
        {
            var star = m_RewardedStarPool.PoolTake();
            star.transform.position = position;

            var behaviour = star.GetComponent<RewardedStarBehaviour>();
            // The star's destination is the star icon, and its arrival comes back through
            // StarReachedDestination.
            behaviour.Initialize(this, position, m_StarTransform, starValue, true, direction);
        }

        public IEnumerator SpawnRewardedStarWithDelay(float delay, Vector3 position, int starValue)
        {
            yield return new WaitForSeconds(delay);
            SpawnRewardedStar(position, 0, starValue);
        }

        public void SpawnBurst(int amount, Vector3 position)
        {
            int starSpawned = 0;
            // Amounts 5..100 are remapped to 5..20 stars, all started in the same frame without
            // the stagger the collect button uses.
            int numberOfStars = amount.Remap(5, 100, 5, 20);
            float spawnStep = (float)amount / numberOfStars;

            SoundManager.Instance.PlayOneShotFX(m_BurstSound);
            
            for(int i = 0 ; i < numberOfStars ; i ++)
            {
                float stop = spawnStep * (i+1);
                int starsNeededToSpawn;
                if(i < numberOfStars - 1)
                {
                    starsNeededToSpawn = Mathf.FloorToInt(stop) - starSpawned;

                }
                else
                {
                    // The last parcel is ceiled, so the parcels sum to amount; for example 25 over
                    // 10 stars gives 2,3,2,3,... for a total of 25.
                    starsNeededToSpawn = Mathf.CeilToInt(stop) - starSpawned;
                }

                starSpawned += starsNeededToSpawn;

                SpawnRewardedStar(position, 0, starsNeededToSpawn);
            }
        }

        public void StarReachedDestination(RewardedStarBehaviour star)
        {
            // The flown value is added locally, while OnSoftCurrencyChanged overwrites the count
            // with the profile value.
            SetStarCount(m_StarCount + star.CoinValue);
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("StarCollected");
            m_RewardedStarPool.PoolReturn(star.gameObject);
        }

        public void SetStarCount(int count)
        {
            m_StarCount = count;
            // The leading "x" is dropped when IsiPhoneX reports true.
            m_StarText.text = (iPhoneXActivator.IsiPhoneX() ? string.Empty : "x") + count.ToString();
        }

        #region PlayerProfile.ICurrencyListener
        public void OnSoftCurrencyChanged(int value)
        {
            SetStarCount(value);
        }
        #endregion

        public void SetScreenPosition(ScreenPosition position)
        {
            UIPositionStorer positionStorer = m_WidgetTransform.GetComponent<UIPositionStorer>();

            switch (position)
            {
                case ScreenPosition.Left:
                    // The pivot and both anchors are moved together to the top-left (0,1) or
                    // top-right (1,1) corner.
                    m_WidgetTransform.pivot = new Vector2(0f, 1f);
                    m_WidgetTransform.anchorMin = new Vector2(0f, 1f);
                    m_WidgetTransform.anchorMax = new Vector2(0f, 1f);
                    break;
                case ScreenPosition.Right:
                    m_WidgetTransform.pivot = new Vector2(1f, 1f);
                    m_WidgetTransform.anchorMin = new Vector2(1f, 1f);
                    m_WidgetTransform.anchorMax = new Vector2(1f, 1f);
                    break;
            }

            Vector2 anchoredPosition = m_WidgetTransform.anchoredPosition;
            // Only y is reset, so the horizontal offset is kept. The world position is stored
            // after re-anchoring, so it reflects the new corner before the widget is hidden.
            anchoredPosition.y = 0;
            m_WidgetTransform.anchoredPosition = anchoredPosition;
            positionStorer.StoredPosition = m_WidgetTransform.position;
            m_WidgetTransform.gameObject.SetActive(false);
        }
        
        [EnumAction(typeof(ScreenPosition))]
        public void SetScreenPosition(int position)
        {
            SetScreenPosition((ScreenPosition)position);
        }
    }
}
