/*
 * Steps through an array of tutorial screens with a cursor, showing only the current one. Next and
 * Previous stop at the ends and play a click only when they move.
 */
using System.Linq;
using IxveRio.EgoProtocol.Sound;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class Tutorial : MonoBehaviour
    {

        public TutorialScreen[] Screens;

        private SoundPlayer _soundPlayer;
        /// <summary>
        /// Starts at 0, matching the screen that Start shows.
        /// </summary>
        private int _cursor;

        private void Awake()
        {
            _soundPlayer = FindObjectOfType<SoundPlayer>();
        }

        private void Start()
        {
            // Screens needs at least one entry.
            Screens[0].Show();
        }

        public void Next()
        {
            if (_cursor < Screens.Count() - 1)
            {
                if (_soundPlayer != null)
                {
                    _soundPlayer.PlayClip("btnHi");
                }

                Screens[_cursor].Hide();
                _cursor++;
                Screens[_cursor].Show();
            }
        }

        public void Previous()
        {
            if (_cursor > 0)
            {
                if (_soundPlayer != null)
                {
                    _soundPlayer.PlayClip("btnHi");
                }

                Screens[_cursor].Hide();
                _cursor--;
                Screens[_cursor].Show();
            }
        }

        public void Back()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnLo");
            }

            Application.LoadLevel("Main menu");
        }

    }
}
