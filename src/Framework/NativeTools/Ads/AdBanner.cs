/*
 * Wraps the Heyzap banner, with showing and hiding going straight to the static HZBannerAd calls.
 * Banner status events pass through StatusReceiver, which reports loads as views and clicks to the
 * AdManager and then forwards every status to an optional custom receiver.
 */
using UnityEngine;
using Heyzap;
using DorreMex.Framework.NativeTools.Ads;

namespace DorreMex.Framework.NativeTools.Ads
{
	public class AdBanner
	{
		private HZBannerShowOptions m_ShowOptions;
		private AdManager.AdCustomStatusReceiver m_CustomStatusReceiver;
		private AdManager m_Manager;

		public AdBanner(AdManager manager, string position)
		{
			HZBannerAd.SetDisplayListener(StatusReceiver);

			m_ShowOptions = new HZBannerShowOptions { Position = position };

			m_Manager = manager;
		}

		public void Destroy()
		{
			HZBannerAd.Destroy();
		}

		public void SetAdCustomStatusReceiver(AdManager.AdCustomStatusReceiver receiver)
		{
			m_CustomStatusReceiver = receiver;
		}

		public void Load(string tag = "default")
		{
			Debug.LogWarning("Banner ads are not preloadable");
		}

		public void Show(string tag = "default")
		{
			// The options object is reused, so each call overwrites the tag left by the previous
			// one.
			m_ShowOptions.Tag = tag;
			HZBannerAd.ShowWithOptions(m_ShowOptions);
		}

		public void Hide()
		{
			HZBannerAd.Hide();

			// Reports the hide through the same path as SDK events, always with the tag "default",
			// so a custom receiver also learns of it.
			StatusReceiver("hidden", "default");
		}

		private void StatusReceiver(string status, string tag)
		{
			switch (status)
			{
				case "loaded":
					OnAdLoadingSucceeded(tag);
					break;
				case "error":
					OnAdLoadingFailed(tag);
					break;
				case "click":
					OnAdClicked(tag);
					break;
				case "hidden":
					OnAdHidden(tag);
					break;
				default:
					break;
			}

			if (m_CustomStatusReceiver != null)
				m_CustomStatusReceiver(status, tag);
		}

		#region Callbacks
		private void OnAdLoadingSucceeded(string tag)
		{
			m_Manager.AdSeen(AdManager.AdType.Banner, tag);
		}

		private void OnAdLoadingFailed(string tag)
		{
		}

		private void OnAdClicked(string tag)
		{
			m_Manager.AdClicked(AdManager.AdType.Banner, tag);
		}

		private void OnAdHidden(string tag)
		{

		}

		#endregion
	}
}
