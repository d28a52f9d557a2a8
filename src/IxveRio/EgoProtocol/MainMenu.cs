/*
 * Runs the main menu: it wires buttons to scene loads with a click sound and handles buying and
 * consuming the "noads" product. Depending on the AdManager flags, it either shows the banner or
 * hides the No Ads button. AdManager and SoundPlayer are looked up once in Awake and may be
 * absent, which Awake and the sound helpers check for.
 */
using IxveRio.EgoProtocol.Ads;
using IxveRio.EgoProtocol.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class MainMenu : MonoBehaviour
    {
        public Button NoAdsButton;
        public Animator MainMenuAnimator;
        public RectTransform Loading;
        private SoundPlayer _soundPlayer;
        private AdManager _adManager;

        private void Awake()
        {
            _soundPlayer = FindObjectOfType<SoundPlayer>();
            _adManager = FindObjectOfType<AdManager>();
            if (_adManager != null)
            {
                // Either flag set hides the purchase button; the banner is shown only when both
                // are clear.
                if (_adManager.NoBannerAds || _adManager.NoInterstitialAds)
                {
                    NoAdsButton.gameObject.SetActive(false);
                }
                else
                {
                    _adManager.ShowBanner();
                }
            }

			PlayerPrefs.SetString("ShowIntroSplash", "true");
            PlayMenuMusic();
        }

        public void Play()
        {
            // Each navigation button plays the low click first; Play and Options also show the
            // Loading panel before the synchronous LoadLevel.
            PlayButtonClick();
            Loading.gameObject.SetActive(true);
            Application.LoadLevel("Select stage");
        }

        public void Options()
        {
            PlayButtonClick();
            Loading.gameObject.SetActive(true);
            Application.LoadLevel("Options");
        }

        public void Quit()
        {
            PlayButtonClick();
            Application.Quit();
        }

        public void Tutorial()
        {
            PlayButtonClick();
            Application.LoadLevel("Tutorial");
        }

        public void Credits()
        {
            PlayButtonClick();
            Application.LoadLevel("congrats");
        }

        public void BuyNoAds()
        {
            PlayButtonClick();
            // The handler is attached before the purchase starts, so a quick success is not
            // missed.
            GoogleIABManager.purchaseSucceededEvent += GoogleIABManager_purchaseSucceededEvent;
            GoogleIAB.purchaseProduct("noads");
        }

        void GoogleIABManager_purchaseSucceededEvent(GooglePurchase obj)
        {
            if (obj.productId == "noads")
            {
                var adManager = FindObjectOfType<AdManager>();
                // Hidden before the flags are set, because HideBanner returns early once
                // NoBannerAds is true.
                adManager.HideBanner();
                adManager.NoBannerAds = true;
                adManager.NoInterstitialAds = true;
                NoAdsButton.gameObject.SetActive(false);
            }
        }

        public void Consume()
        {
            GoogleIABManager.consumePurchaseSucceededEvent += GoogleIABManager_consumePurchaseSucceededEvent;
            GoogleIAB.consumeProduct("noads");
        }

        /// <summary>
        /// After a consume succeeds, this clears NoBannerAds and loads the SplashScreen scene,
        /// whichever product was consumed.
        /// </summary>
        void GoogleIABManager_consumePurchaseSucceededEvent(GooglePurchase obj)
        {
            var adManager = FindObjectOfType<AdManager>();
            adManager.NoBannerAds = false;
            Application.LoadLevel("SplashScreen");
        }

        private void PlayButtonClick()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnLo");
            }
        }

        private void PlayMenuMusic()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayBGM(SoundManager.BGM.none);
            }
        }
    }
}
