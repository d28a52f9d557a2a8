/*
 * Shows the results of the stage named by the CurrentIndex preference: a stage number, time and
 * coin stats, and a row of star images lit one at a time. When the lighting finishes, it hands the
 * stage to AchievementManager. Any achievement raised through the static AchievementEarned event
 * is queued on the scene's AchievementPresenter. The subscription made in Start is removed in
 * OnDestroy. The buttons load the next stage, the same stage, stage select or the story scene.
 */
using System;
using System.Linq;
using IxveRio.EgoProtocol.Data;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class StageClear : MonoBehaviour
    {
        public Text CurrentStageTextField;
        public Image[] Images;
        public Text StatsTimeText, StatsCoinsText;
        public Sprite Off, On;

        private StageRepository _repository;
        /// <summary>
        /// Position of the next star image to light; each LightUp call advances it by one.
        /// </summary>
        private int _index;
        private Stage _currentStage;
        public RectTransform Loading;
        public RectTransform LogIcon;

        void Start()
        {
            _repository = new StageRepository();
            _currentStage = _repository.GetStage(PlayerPrefs.GetString("CurrentIndex"));

            // The number shown is the stage's position in the flattened list plus one, so the
            // tenth stage reads Stage 10 Clear.
            CurrentStageTextField.text = "Stage " + (_repository.GetStagesFlat().IndexOf(_currentStage) + 1) + " Clear";
            StatsTimeText.text = _currentStage.CurrentRunTime + " / " + _currentStage.TargetTime;
            StatsCoinsText.text = _currentStage.CurrentCoins + " / " + _currentStage.TotalCoins;
            Invoke("LightUp", 1f);
            // The event is static, so without the matching removal in OnDestroy it would keep a
            // reference to this destroyed component.
            AchievementManager.AchievementEarned += HandleAchievementEarned;
        }

        void HandleAchievementEarned(object sender, AchievementEventArgs e)
        {
            FindObjectOfType<AchievementPresenter>().EnqueueAchievement(e.Achievement);
        }

        /// <summary>
        /// The first call comes 1 s after Start and lights image 0 unconditionally; each later call
        /// follows 0.3 s after the one before. With 3 stars, images 0, 1 and 2 light at 1.0, 1.3
        /// and 1.6 s, and achievements are processed on that last call. Images needs at least as
        /// many entries as CurrentStars.
        /// </summary>
        void LightUp()
        {
            Images[_index].sprite = On;
            _index++;
            if (_index < _currentStage.CurrentStars)
            {
                Invoke("LightUp", 0.3f);
            }
            else
            {//finished lighting stars
                AchievementManager.ProcessClearedStage(_currentStage); //check for achievements, this is the best place for it
            }
        }

        public void Next()
        {
            // On the final stage nextIndex is empty and nothing loads, so the loading overlay stays
            // hidden.
            var nextIndex = _repository.GetNextIndex(PlayerPrefs.GetString("CurrentIndex"));
            if (!string.IsNullOrEmpty(nextIndex))
            {
                Loading.gameObject.SetActive(true);
                PlayerPrefs.SetString("ShowIntroSplash", "true");
                PlayerPrefs.SetString("CurrentIndex", nextIndex);
                Application.LoadLevel(nextIndex);
            }
        }

        public void Restart()
        {
            PlayerPrefs.SetString("ShowIntroSplash", "true");
            Loading.gameObject.SetActive(true);
            Application.LoadLevel(PlayerPrefs.GetString("CurrentIndex"));
        }

        public void Stages()
        {
            PlayerPrefs.SetString("ShowIntroSplash", "true");
            Loading.gameObject.SetActive(true);
            Application.LoadLevel("Select stage");
        }

        /// <summary>
        /// The story scene gets its arguments as a query string in a preference, naming this scene
        /// and the current stage index.
        /// </summary>
        public void Story() {
            PlayerPrefs.SetString("StorySceneQueryString", "?from="+Application.loadedLevelName+"&index="+PlayerPrefs.GetString("CurrentIndex"));
            Application.LoadLevel("Story");
        }

        void OnDestroy()
        {
            AchievementManager.AchievementEarned -= HandleAchievementEarned;
        }
    }
}
