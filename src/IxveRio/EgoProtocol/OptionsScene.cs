/*
 * Edits persisted settings. Awake mirrors the Sound, Music, PanelsSwitched and Shaders preferences
 * onto four toggles, and each toggle handler writes its new state back as a bool string. Close
 * applies the mute state to the SoundPlayer, saves PlayerPrefs and returns to the main menu.
 * Clearing progress takes two steps: ClearProgress swaps to a confirmation frame, and
 * ConfirmClearProgress wipes stage, story and achievement data before swapping back.
 */
using IxveRio.EgoProtocol.Data;
using IxveRio.EgoProtocol.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class OptionsScene : MonoBehaviour
    {

        public RectTransform OptionsFrame, QuestionFrame;
        public Toggle SfxToggle, MusicToggle, UiSwapToggle, ShadersToggle;
        private float _soundVol;
        private float _musicVol;
        private SoundPlayer _soundPlayer;

        private void Awake()
        {
            // Each key must hold text that bool.Parse accepts, such as the True or False the
            // handlers below write with bool.ToString. Anything else throws FormatException, and
            // the rest of Awake does not run.
            SfxToggle.isOn = bool.Parse(PlayerPrefs.GetString("Sound"));
            MusicToggle.isOn = bool.Parse(PlayerPrefs.GetString("Music"));
            UiSwapToggle.isOn = bool.Parse(PlayerPrefs.GetString("PanelsSwitched"));
            ShadersToggle.isOn = bool.Parse(PlayerPrefs.GetString("Shaders"));

            _soundPlayer = FindObjectOfType<SoundPlayer>();
        }

        /// <summary>
        /// Unlocks every stage through a fresh StageRepository, with no confirmation step and no
        /// click sound.
        /// </summary>
        public void UnlockAll() {
            var repository = new StageRepository();
            repository.UnlockAllStages();
        }

        private void PlayButtonClick()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnLo");
            }
        }

        public void ClearProgress()
        {
            PlayButtonClick();
            OptionsFrame.gameObject.SetActive(false);
            QuestionFrame.gameObject.SetActive(true);
        }

        public void ConfirmClearProgress()
        {
            var repository = new StageRepository();
            repository.ClearData();
            var storyRepository = new StoryDataRepository();
            storyRepository.Clear();
            AchievementManager.Clear();

            // Reuses the cancel path to play the click and bring back the options frame after the
            // wipe.
            CancelClearProgress();
        }

        public void CancelClearProgress()
        {
            PlayButtonClick();
            OptionsFrame.gameObject.SetActive(true);
            QuestionFrame.gameObject.SetActive(false);
        }

        public void Close()
        {
            PlayButtonClick();
            UpdateVolume();
            // The toggle handlers only set values in PlayerPrefs; this Save commits them when the
            // screen closes.
            PlayerPrefs.Save();
            Application.LoadLevel("Main menu");
        }

        public void HandleSoundToggle(bool state)
        {
            PlayerPrefs.SetString("Sound", state.ToString());
        }

        public void HandleMusicToggle(bool state)
        {
            PlayerPrefs.SetString("Music", state.ToString());
        }

        public void HandleUiSwapToggle(bool state)
        {
            PlayerPrefs.SetString("PanelsSwitched", state.ToString());
        }

        public void HandleShadersToggle(bool state)
        {
            PlayerPrefs.SetString("Shaders", state.ToString());
            Debug.Log("Shaders " + state.ToString());
        }

        private void UpdateVolume()
        {
            if (_soundPlayer != null)
            {
                // The mute flags are the inverse of the toggles, so an SFX toggle that is off
                // mutes sound effects.
                _soundPlayer.SetMute(!SfxToggle.isOn, !MusicToggle.isOn);
            }
        }
    }
}
