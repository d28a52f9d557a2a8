/*
 * Runs the end screen: Awake relabels it as a credits view when the Credits preference is 1, and
 * Start plays the game-over clip. The OK button plays a click and loads the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using IxveRio.EgoProtocol.Sound;

namespace IxveRio.EgoProtocol
{
    public class CongratsScreen : MonoBehaviour
    {
        public Text TopText;
        public Text MiddleText;

        private SoundPlayer _soundPlayer;

        private void Awake()
        {
            _soundPlayer = FindObjectOfType<SoundPlayer>();

            // GetInt returns 0 for a missing key, so the inspector texts stay unless Credits was
            // set to 1.
            if (PlayerPrefs.GetInt("Credits") == 1)
            {
                TopText.text = "Ego Protocol";
                MiddleText.text = "Credits";
            }
        }

        private void Start()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("gameover");
            }
        }

        public void OkClick()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnHi");
            }

            Application.LoadLevel("Main menu");
        }
    }
}
