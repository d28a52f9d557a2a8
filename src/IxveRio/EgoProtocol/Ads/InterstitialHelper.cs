/*
 * Shows a Unity Ads video once every few calls and runs the caller's action either after the ad or
 * in its place. The call count is kept in PlayerPrefs under the given key, so it survives
 * restarts.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace IxveRio.EgoProtocol.Ads
{
	public class InterstitialHelper
	{
		private string _counterName;
		private int _interval;
		private AdManager _adManager;
		private Action _postAction;

		public InterstitialHelper(string counterName, int interval, AdManager adManager)
		{
			_counterName = counterName;
			_interval = interval;
			_adManager = adManager;

			if (!PlayerPrefs.HasKey(_counterName))
				PlayerPrefs.SetInt(_counterName, 1);
		}

		public void RouteInterstitial(Action postAction)
		{
			_postAction = postAction;

			if (_adManager != null && !_adManager.NoInterstitialAds)
			{
				// With interval 3, the count goes 1→2, then 2→3, and at 3 an ad shows. A finished
				// or skipped ad resets the count to 0, while a failed one increments it, so the
				// next call tries again.
				if (GetCounter() >= _interval)
				{
					// Subscribed before showing, because an unready ad raises the event
					// synchronously inside ShowUnityAd.
					_adManager.OnUnityAdEnded += OnUnityAdEndedCallback;
					_adManager.ShowUnityAd();
				}
				else
				{
					IncrementCounter();
					postAction();
				}
			}
			else
			{
				postAction();
			}
		}

		private void OnUnityAdEndedCallback(object sender, UnityAdShowEventArgs e)
		{
			if (e.ShowResult == ShowResult.Skipped || e.ShowResult == ShowResult.Finished)
			{
				ResetCounter();
			}
			else
			{
				IncrementCounter();
			}
			
			_adManager.OnUnityAdEnded -= OnUnityAdEndedCallback;
			_postAction();
		}

		private int GetCounter()
		{
			return PlayerPrefs.GetInt(_counterName);
		}

		private void ResetCounter()
		{
			PlayerPrefs.SetInt(_counterName, 0);
			PlayerPrefs.Save();
		}

		private void IncrementCounter()
		{
			var current = GetCounter();
			current++;
			PlayerPrefs.SetInt(_counterName, current);
			PlayerPrefs.Save();
		}
	}
}
