/*
 * Collects wheel winnings. Spawn bursts pooled stars from the wheel centre toward this button.
 * Each arrival adds its value to a localized counter, and when the last star lands this button and
 * the bonus spin button become interactable. SetStarsToSpawn records the base reward and
 * SetStarsMultiplier turns a multiplier into the extra stars still to fly. Collect passes the
 * total to the shared star canvas and the player profile, schedules the wheel notification and
 * logs the reward.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.Analytics;
using DorreMex.Framework.Localization;

namespace DorreMex.DontLetItFall
{
    public class CollectButtonBehaviour : MonoBehaviour, IStarSpawner
    {
        public ObjectPool m_RewardedStarPool;
        public LocalizedText m_StarText;
        public Transform m_WheelCenter;
        public Button m_BonusSpinButton;
        public NativeHelper m_NativeHelper;

        private int m_StarCount;
        private int m_StarsToSpawn;
        private int m_SpawnStep;
        private int m_StarsLeft;

        private int m_BaseReward;
        private int m_MultiplierReward;

        public void ResetCount()
        {
            // A multiplier of 1 is the state Collect reads to fire the first-collect event instead
            // of the second.
            SetStarCount(0);
            m_BaseReward = 0;
            m_MultiplierReward = 1;
        }

        public void Spawn()
        {
            // disable button
            GetComponent<Button>().interactable = false;

            SpawnBurst(m_StarsToSpawn, m_WheelCenter.position);
        }

        public void Collect()
        {
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent(m_MultiplierReward == 1
                ? "Wheel_CollectFirst"
                : "Wheel_CollectSecond");

            SingletonMonoBehaviour<StarCanvasBehaviour>.Instance.SpawnBurst(m_StarCount, transform.position);
            // The notification is scheduled with the delay WheelCanvasBehaviour reports before the
            // next wheel.
            m_NativeHelper.ShootWheelNotification(WheelCanvasBehaviour.SecondsBeforeNextWheel());

            // update wheel timers and currency
            var playerProfile = PlayerProfile.GetInstance();
            playerProfile.AddCurrency(m_StarCount, true, false);
            // WheelUsed runs before the analytics call, so the logged WheelsLifetime already
            // counts this wheel.
            playerProfile.WheelUsed();

            // log event
            Analytics.LogGift(playerProfile.WheelsLifetime, m_BaseReward, m_MultiplierReward);
        }

        #region IStarSpawner
        public void SpawnRewardedStar(Vector3 position, float direction, int starValue)
        {
            var star = m_RewardedStarPool.PoolTake();
            star.transform.position = position;

            var behaviour = star.GetComponent<RewardedStarBehaviour>();
            behaviour.Initialize(this, position, transform, starValue, true, direction);
        }

        public IEnumerator SpawnRewardedStarWithDelay(float delay, Vector3 position, int starValue)
        {
            yield return new WaitForSeconds(delay);
            SpawnRewardedStar(position, 0, starValue);
        }

        public void SpawnBurst(int amount, Vector3 position)
        {
            int starSpawned = 0;
            // m_SpawnStep 1 (base reward) remaps amounts 10..99 to 10..40 stars, and step 2
            // (multiplier bonus) remaps 10..900 to 10..80.
            int numberOfStars = m_SpawnStep == 1 ? amount.Remap(10, 99, 10, 40) : amount.Remap(10, 900, 10, 80);

            m_StarsLeft = numberOfStars;

            // amount is split into numberOfStars parcels. All but the last are floored and the
            // last is ceiled, so the parcels sum to amount; 25 over 10 stars gives 2,3,2,3,... for
            // a total of 25.
            double spawnStep = (double)amount / numberOfStars;

            for (int i = 0; i < numberOfStars; i++)
            {
                double nextStopPoint = spawnStep * (i + 1);
                int starsNeededToSpawn;
                if (i < numberOfStars - 1)
                {
                    starsNeededToSpawn = (int) System.Math.Floor(nextStopPoint) - starSpawned;
                }
                else
                {
                    starsNeededToSpawn = (int) System.Math.Ceiling(nextStopPoint) - starSpawned;
                }

                starSpawned += starsNeededToSpawn;

                // Each star starts 0.05 s after the previous one.
                StartCoroutine(SpawnRewardedStarWithDelay(i * 0.05f, position, starsNeededToSpawn));
            }
        }

        public void StarReachedDestination(RewardedStarBehaviour star)
        {
            SetStarCount(m_StarCount + star.CoinValue);
            SingletonMonoBehaviour<UIAnimationController>.Instance.FireEvent("CollectButtonStarCollected");
            m_RewardedStarPool.PoolReturn(star.gameObject);
            // Once the last star of the burst arrives, the buttons are enabled again.
            m_StarsLeft--;
            
            if (m_StarsLeft == 0)
            {
                GetComponent<Button>().interactable = true;
                m_BonusSpinButton.interactable = true;
            }
        }

        public void SetStarsToSpawn(int count)
        {
            m_SpawnStep = 1;
            m_StarsToSpawn = count;
            m_BaseReward = count;
        }

        public void SetStarsMultiplier(int count)
        {
            m_SpawnStep = 2;
            // The base stars were already counted, so a multiplier adds base*(count-1): base 25 at
            // x3 flies 50 more for 75 in total. SetStarsToSpawn must run first.
            m_StarsToSpawn *= (count - 1);
            m_MultiplierReward = count;
        }

        public void SetStarCount(int count)
        {
            m_StarCount = count;
            m_StarText.SetVariable("NBSTARS", count);
            m_StarText.Localize();
        }
        #endregion
    }
}
