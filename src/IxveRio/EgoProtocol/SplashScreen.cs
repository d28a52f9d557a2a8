/*
 * Runs once in the splash scene: it applies fixed frame-rate, quality and sleep settings, seeds
 * default preferences, and loads the main menu after 1.5 seconds.
 */
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class SplashScreen : MonoBehaviour {
        
        private void Start() {
            Application.targetFrameRate = 45;
            QualitySettings.vSyncCount = 0;
            QualitySettings.antiAliasing = 0;
            QualitySettings.shadowCascades = 0;
            QualitySettings.shadowDistance = 15;
            // Defaults are written only when a key is absent, so the player's later choices
            // survive relaunches. Credits, by contrast, is reset to 1 on every launch.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            PlayerPrefs.SetInt("Credits", 1);

            if(!PlayerPrefs.HasKey("Shaders")){
                PlayerPrefs.SetString("Shaders", true.ToString());
            }

            if(!PlayerPrefs.HasKey("PanelsSwitched")) {
                PlayerPrefs.SetString("PanelsSwitched", false.ToString());
            }

            if(!PlayerPrefs.HasKey("AdCounterClearStage")) {
                PlayerPrefs.SetInt("AdCounterClearStage", 0);
            }

            if(!PlayerPrefs.HasKey("AdCounterPlayerDeaths")) {
                PlayerPrefs.SetInt("AdCounterPlayerDeaths", 0);
            }

            // Writes the seeded defaults to disk even if the app exits before any other save.
            PlayerPrefs.Save();

            // The repository is created and discarded; only its constructor's work happens here.
            new Data.StageRepository();
            
            // Invoke runs on scaled time, so normal time flow is restored to make the delayed Load
            // below fire after 1.5 s.
            if (Time.timeScale != 1)
            {
                Time.timeScale = 1;
            }
            
            Invoke("Load", 1.5f);
        }

        private void Load() {
            Application.LoadLevel("Main menu");
        }
    }

}
