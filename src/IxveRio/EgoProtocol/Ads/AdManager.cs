/*
 * Decides at startup whether ads run, then drives an AdMob top banner and Unity Ads videos. Awake
 * keeps the object across scene loads and starts Google billing. Once billing is reported
 * supported, the inventory is queried for the "noads" product. Only if that product is not owned
 * are the banner and Unity Ads initialised, so until then the banner is null and the flags keep
 * their inspector values. Other scenes call ShowBanner, HideBanner and ShowUnityAd, and learn each
 * video's outcome through OnUnityAdEnded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.Advertisements;

namespace IxveRio.EgoProtocol.Ads
{
	/// <summary>
	/// Carries the ShowResult of one Unity Ads attempt to OnUnityAdEnded subscribers.
	/// </summary>
	public class UnityAdShowEventArgs : EventArgs
	{
		public UnityAdShowEventArgs(ShowResult result)
		{
			ShowResult = result;
		}
		public ShowResult ShowResult { get; private set; }
	}

	public class AdManager : MonoBehaviour
	{
		public bool NoBannerAds;
		public bool NoInterstitialAds;
		public event EventHandler<UnityAdShowEventArgs> OnUnityAdEnded;

		public string UnityAdsGameID;
		public string AdMobBannerID;

		private BannerView _banner;
		private AdRequest _request;
		/// <summary>
		/// Tracks whether Show was last called, so repeated ShowBanner or HideBanner calls do
		/// nothing.
		/// </summary>
		private bool _bannerVisible;

		private void Awake()
		{
			DontDestroyOnLoad(this);

			GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
			GoogleIABManager.billingSupportedEvent += GoogleIABManager_billingSupportedEvent;
		}

		void GoogleIABManager_billingSupportedEvent()
		{
			var skus = new List<string>();
			skus.Add("noads");
			GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_queryInventorySucceededEvent;
			GoogleIAB.queryInventory(skus.ToArray());
		}

		void GoogleIABManager_queryInventorySucceededEvent(List<GooglePurchase> arg1, List<GoogleSkuInfo> arg2)
		{
			foreach (var p in arg1)
			{
				if (p.productId == "noads" && p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					// Owning the product turns off both ad kinds, and returning here skips all SDK
					// setup.
					NoBannerAds = NoInterstitialAds = true;
					return;
				}
			}

			InitializeAdmob();
			InitializeUnityAds();
		}

		private void InitializeAdmob()
		{
			_banner = new BannerView(AdMobBannerID, AdSize.Banner, AdPosition.Top);
			_request = new AdRequest.Builder().Build();
			_banner.LoadAd(_request);
			_banner.AdLoaded += (s, e) =>
			{
				Debug.Log("Admob banner initialized");
			};
			// The banner starts hidden; scenes reveal it through ShowBanner.
			_banner.Hide();
		}

		public void ShowBanner()
		{
			if (NoBannerAds)
				return;

			if (_banner != null && !_bannerVisible)
			{
				_bannerVisible = true;
				_banner.Show();
				Debug.Log("Admob banner Show()");
			}
		}

		public void HideBanner()
		{
			if(NoBannerAds)
				return;

			if (_banner != null && _bannerVisible)
			{
				_banner.Hide();
				_bannerVisible = false;
				Debug.Log("Admob banner Hide()");
			}
		}

		private void InitializeUnityAds()
		{
			if (Advertisement.isSupported)
			{
				Advertisement.debugLevel = Advertisement.DebugLevel.Info;
				Advertisement.allowPrecache = true;
				Advertisement.Initialize(UnityAdsGameID, false);

				Debug.Log("Unity Ads initialized");
			}
			else
			{
				// Without Unity Ads support, interstitials are switched off, so ShowUnityAd
				// returns at once.
				NoInterstitialAds = true;
				Debug.Log("Unity Ads NOT initialized - platform not supported");
			}
		}

		public void ShowUnityAd()
		{
			if (NoInterstitialAds)
				return;

			if (Advertisement.isReady(null))
			{
				var options = new ShowOptions {pause = true, resultCallback = NotifyUnityAdsEnded};
				Advertisement.Show(null, options);
			}
			else
			{
				Debug.Log("Unity Ads not ready");
				// Subscribers are told of the failure synchronously, inside this call, so flows
				// waiting on the event still continue.
				NotifyUnityAdsEnded(ShowResult.Failed);
			}
		}

		private void NotifyUnityAdsEnded(ShowResult result)
		{
			var handler = OnUnityAdEnded;
			if (handler != null)
				handler(this, new UnityAdShowEventArgs(result));
		}
	}
}
