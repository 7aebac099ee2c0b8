/*
 * Wraps one Heyzap full-screen ad kind, static or video, chosen once in the constructor. Show
 * displays an ad only if the per-instance cap and the manager's timing check both pass and the SDK
 * reports an ad available for the tag. It then reports the view and notifies the manager. Of the
 * SDK status events, only clicks reach the manager.
 */
using UnityEngine;
using Heyzap;
using DorreMex.Framework.NativeTools.Ads;

namespace DorreMex.Framework.NativeTools.Ads
{
	public class AdInterstitial
	{
		private int m_InterstitialCount = 0;
		private int m_InterstitialsShown = 0;

		private bool m_IsVideo = false;

		private AdManager m_Manager;

		public AdInterstitial(AdManager manager, bool isVideoInterstitial, int interstitialCount)
		{
			if (isVideoInterstitial)
				HZVideoAd.SetDisplayListener(StatusReceiver);
			else
				HZInterstitialAd.SetDisplayListener(StatusReceiver);

			m_Manager = manager;
			// Zero means no cap; otherwise this is the most ads this instance will show.
			m_InterstitialCount = interstitialCount;
			m_IsVideo = isVideoInterstitial;
		}

		public void Load(string tag = "default")
		{

			if (!m_IsVideo)
				HZInterstitialAd.Fetch(tag);
			else
				HZVideoAd.Fetch(tag);
			
		}

		public void Show(string tag = "default")
		{
			// Example with a cap of 3: shown counts of 0, 1 and 2 pass, and the fourth call fails.
			// Nothing is queued when a check fails or no ad is available.
			if (CheckViewCountCondition() && CheckTimeCondition())
			{
				if (!m_IsVideo)
				{
					if (HZInterstitialAd.IsAvailable(tag))
					{
						HZInterstitialAd.ShowWithOptions(new HZShowOptions { Tag = tag });
						// The view is reported as soon as the show call returns, not from an SDK
						// display event.
						OnAdShown(tag);

						++m_InterstitialsShown;
						m_Manager.NotifyFullScreenAdDisplayed();
					}
				}
				else
				{
					if (HZVideoAd.IsAvailable(tag))
					{
						HZVideoAd.ShowWithOptions(new HZShowOptions { Tag = tag });
						OnAdShown(tag);

						++m_InterstitialsShown;
						m_Manager.NotifyFullScreenAdDisplayed();
					}
				}
			}
		}

		public void Hide()
		{
			Debug.LogWarning("Cannot manually hide interstitials");
		}

		private bool CheckViewCountCondition()
		{
			return m_InterstitialCount == 0 || m_InterstitialsShown < m_InterstitialCount;
		}

		private bool CheckTimeCondition()
		{
			return m_Manager.CheckFullScreenTimeCondition();
		}

		private void StatusReceiver(string status, string tag)
		{
			switch (status)
			{
				// Apart from clicks, every listed status lands in an empty handler, and unlisted
				// statuses are ignored.
				case "hide":
					OnAdHidden(tag);
					break;
				case "click":
					OnAdClicked(tag);
					break;
				case "failed":
					OnAdShowFailed(tag);
					break;
				case "available":
					OnAdLoaded(tag);
					break;
				case "fetch_failed":
					OnAdLoadingFailed(tag);
					break;
				case "audio_starting":
					OnAdAudioRequired(tag);
					break;
				case "audio_finished":
					OnAdAudioReleased(tag);
					break;
				default:
					break;
			}
		}

		#region Callbacks

		private void OnAdShown(string tag)
		{
			if (!m_IsVideo)
				m_Manager.AdSeen(AdManager.AdType.StaticInterstitial, tag);
			else
				m_Manager.AdSeen(AdManager.AdType.VideoInterstitial, tag);
		}

		private void OnAdHidden(string tag)
		{
		}
		

		private void OnAdClicked(string tag)
		{
			if (!m_IsVideo)
				m_Manager.AdClicked(AdManager.AdType.StaticInterstitial, tag);
			else
				m_Manager.AdClicked(AdManager.AdType.VideoInterstitial, tag);

		}

		private void OnAdShowFailed(string tag)
		{
		}

		private void OnAdLoaded(string tag)
		{
		}

		private void OnAdLoadingFailed(string tag)
		{
		}

		private void OnAdAudioRequired(string tag)
		{
		}

		private void OnAdAudioReleased(string tag)
		{
		}
		#endregion
	}
}
