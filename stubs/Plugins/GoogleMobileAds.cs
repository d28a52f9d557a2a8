// Stand-in for the Google Mobile Ads plug-in: a banner that loads a frame later and prints what it shows.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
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

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> AdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            // Always succeeds a frame later without fetching; the real plug-in requests an ad and
            // can fail.
            Engine.Later.Add(delegate
            {
                if (AdLoaded != null)
                {
                    AdLoaded(this, EventArgs.Empty);
                }
            });
        }

        public void Show()
        {
            Engine.Print("ad banner shown");
        }

        public void Hide()
        {
            Engine.Print("ad banner hidden");
        }
    }
}
