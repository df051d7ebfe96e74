// Stand-in for the Google Mobile Ads (interstitial) and Unity Ads (rewarded) plug-ins: they only log.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
	}

	/// <summary>An ad request, made with new AdRequest.Builder().Build().</summary>
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	/// <summary>A full-screen ad: loaded once LoadAd is called; Show only logs.</summary>
	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			loaded = true;
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			Debug.Log("[Ads] interstitial shown");
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	/// <summary>A rewarded ad that is always ready and is always watched to the end.</summary>
	public static class Advertisement
	{
		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			Debug.Log("[Ads] rewarded ad shown");
			if (options != null && options.resultCallback != null)
				options.resultCallback(ShowResult.Finished);
		}
	}
}
