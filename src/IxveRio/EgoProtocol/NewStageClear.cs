/*
 * Drives the stage-results screen. On load it reads the stage named by the CurrentIndex preference
 * from a StageRepository. It then uses timed Invoke calls to play the ring animations and reveal
 * the star glyphs, the grade and the next stage title in order. Each of its four public button
 * handlers resets Time.timeScale to 1 and passes a scene-loading continuation to the shared
 * InterstitialHelper. The CurrentIndex preference is the shared state: it picks the stage shown
 * here, and the Next path advances it before the next scene loads.
 */
using System;
using IxveRio.EgoProtocol.Ads;
using IxveRio.EgoProtocol.Data;
using IxveRio.EgoProtocol.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class NewStageClear : MonoBehaviour
    {
        public Animator CenterArrowAnimator, MiddleArcAnimator, MiddleCircleAnimator, OuterFillAnimator, TopPointerAnimator, BottomPointerAnimator, LockShapeAnimator;
        public Text GradeText, PercentageText, NextStageText, CurrentStageText;
        public RectTransform LoadingScreen;
        public Image OuterFillImage;
        public CanvasGroup MenuContainer;
        /// <summary>
        /// Star count copied from the current stage in Start; only values 1 to 3 produce glyph,
        /// pointer and grade output.
        /// </summary>
        private int _stars;
        private StageRepository _repository;
        private Stage _currentStage;
        private SoundPlayer _soundPlayer;
        private AdManager _adManager;
        private InterstitialHelper _helper;

        private void Awake()
        {
            _soundPlayer = FindObjectOfType<SoundPlayer>();
            if (_soundPlayer != null) _soundPlayer.StopBGM();
            _adManager = FindObjectOfType<AdManager>();
            if (_adManager != null) _adManager.ShowBanner();
            // The counter key matches the one SplashScreen seeds to 0 on first launch. The helper
            // receives _adManager even when that lookup found nothing.
            _helper = new InterstitialHelper("AdCounterClearStage", 2, _adManager);
        }

        private void Start()
        {
            this._repository = new StageRepository();
            // The stage is found through a preference, not a parameter; scenes that open a stage
            // write CurrentIndex first, so it names the stage just finished.
            this._currentStage = this._repository.GetStage(PlayerPrefs.GetString("CurrentIndex"));
            this._stars = this._currentStage.CurrentStars;

            // Invoke finds methods by name, so renaming StartAnimation, ShowPercentageText or
            // ShowTopPointer silently drops these steps.
            Invoke("StartAnimation", 0.1f);
            Invoke("ShowPercentageText", 1f);
            // More stars delay the top pointer, and ShowGradeText follows 0.5 s after it: 1 star
            // shows the grade at 1.3 s and 3 stars at 2.3 s. Any other star count schedules
            // neither, so the grade, the lock animation and the next-stage title never appear.
            if (_stars == 1)
            {
                Invoke("ShowTopPointer", 0.8f);
            }
            if (_stars == 2)
            {
                Invoke("ShowTopPointer", 1.3f);
            }
            if (_stars == 3)
            {
                Invoke("ShowTopPointer", 1.8f);
            }

            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("stageclear_load");
            }

            CurrentStageText.text = _currentStage.Title + " complete";
        }

        private void StartAnimation()
        {
            CenterArrowAnimator.SetTrigger("Start");
            MiddleArcAnimator.SetTrigger("Start");
            MiddleCircleAnimator.SetTrigger("Start");
            BottomPointerAnimator.SetTrigger("Start");
            // The outer fill takes an integer parameter instead of a trigger, so the animator
            // controller chooses its fill state from the star count.
            OuterFillAnimator.SetInteger("StarsEarned", _stars);
        }

        private void ShowPercentageText()
        {
            // Writes one brace character per star; a count outside 1 to 3 leaves the text
            // unchanged.
            if (_stars == 1)
            {
                PercentageText.text = "{";
            }
            else if (_stars == 2)
            {
                PercentageText.text = "{{";
            }
            else if (_stars == 3)
            {
                PercentageText.text = "{{{";
            }
        }

        private void ShowTopPointer()
        {
            TopPointerAnimator.SetTrigger("Start");
            Invoke("ShowGradeText", 0.5f);
        }

        private void ShowGradeText()
        {

            if (_stars == 1)
            {
                GradeText.text = "Average";
            }
            if (_stars == 2)
            {
                GradeText.text = "Good";
            }
            if (_stars == 3)
            {
                GradeText.text = "Perfect!";
            }

            LockShapeAnimator.SetTrigger("Start");
            // For every stage except the one with this literal index, the next stage's title is
            // found via GetNextIndex and shown without its first six characters. Substring throws
            // if that title has fewer than six characters.
            if (_currentStage.Index != "D5S45")
            {
                NextStageText.text = this._repository.GetStage(this._repository.GetNextIndex(PlayerPrefs.GetString("CurrentIndex"))).Title.Substring(6);
            }
        }

        public void Next()
        {
            // Time scale persists across scene loads, so it is restored before routing to keep the
            // next scene from starting paused or slowed.
            Time.timeScale = 1f;
            _helper.RouteInterstitial(NextAfterAd);
        }

        private void NextAfterAd()
        {
            var currentIndex = PlayerPrefs.GetString("CurrentIndex");
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnHi");
            }

            // A null or empty next index means no stage follows, so the congrats scene loads
            // instead.
            var nextIndex = this._repository.GetNextIndex(currentIndex);
            if (!string.IsNullOrEmpty(nextIndex))
            {
                LoadingScreen.gameObject.SetActive(true);
                // Scene names equal stage indexes. CurrentIndex is written before the load so the
                // next stage and its results screen read the new index.
                PlayerPrefs.SetString("CurrentIndex", nextIndex);
                Application.LoadLevel(nextIndex);
            }
            else
            {
                LoadingScreen.gameObject.SetActive(true);
                // Credits is set to 0 here, while SplashScreen sets it to 1 on every launch.
                PlayerPrefs.SetInt("Credits", 0);
                Application.LoadLevel("congrats");
            }
        }

        private void RestartAfterAd()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnLo");
            }

            LoadingScreen.gameObject.SetActive(true);
            Application.LoadLevel(PlayerPrefs.GetString("CurrentIndex"));
        }

        public void Restart()
        {
            Time.timeScale = 1f;
            _helper.RouteInterstitial(RestartAfterAd);
        }

        private void StagesAfterAd()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnLo");
            }

            LoadingScreen.gameObject.SetActive(true);
            Application.LoadLevel("Select stage");
        }

        public void Stages()
        {
            Time.timeScale = 1f;
            _helper.RouteInterstitial(StagesAfterAd);
        }

        private void QuitAfterAd()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnLo");
            }

            LoadingScreen.gameObject.SetActive(true);
            Application.LoadLevel("Main menu");
        }

        public void Quit()
        {
            Time.timeScale = 1f;
            _helper.RouteInterstitial(QuitAfterAd);
        }
    }
}
