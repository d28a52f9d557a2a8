/*
 * Drives the stage-select screen. Start builds the stage data, gives each WorldPresenter the world
 * at its own index, then shows the first. _cursor marks the current presenter, and ShowingButtons
 * switches between browsing worlds and browsing a world's stage button grid. Next and Previous
 * move the cursor within bounds and keep the mode. Back leaves grid mode or, if no world is
 * selected, returns to the main menu.
 */
using System.Linq;
using UnityEngine;
using IxveRio.EgoProtocol.Data;
using IxveRio.EgoProtocol.Sound;

namespace IxveRio.EgoProtocol
{
    public class NewSelectStage : MonoBehaviour
    {
        public WorldPresenter[] Presenters;
        public RectTransform[] TransformsToHide;
        private WorldPresenter _selectedPresenter;
        private int _cursor;
        private SoundPlayer _soundPlayer;
        private bool _buttonsShown;

        public bool ShowingButtons
        {
            get { return _buttonsShown; }
            set { _buttonsShown = value; }
        }

        private void Awake()
        {
            _soundPlayer = FindObjectOfType<SoundPlayer>();
        }

        private void Start()
        {
            // Restores normal time so animations and timers run here even if an earlier scene
            // changed the scale.
            if (Time.timeScale != 1)
            {
                Time.timeScale = 1;
            }

            var repo = new StageRepository();

            // repo.Worlds must hold at least as many worlds as there are presenters, or indexing
            // throws.
            for (var i = 0; i < Presenters.Length; i++)
            {
                Presenters[i].Init(repo.Worlds[i]);
                Presenters[i].WorldSelected += HandleWorldSelected;
            }

            Presenters[0].Show();
        }

        public void PlayErrorSelect()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnErr");
            }
        }

        private void HandleWorldSelected(object sender, System.EventArgs e)
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnLo");
            }

            _selectedPresenter = sender as WorldPresenter;
            // Switches Next and Previous to grid mode.
            ShowingButtons = true;
        }

        public void Next()
        {
            // With 3 presenters the cursor runs from 0 to 2; at 2, this call does nothing.
            if (_cursor < Presenters.Count() - 1)
            {
                if (_soundPlayer != null)
                {
                    _soundPlayer.PlayClip("btnHi");
                }

                if (!ShowingButtons) Presenters[_cursor].Hide();
                if (ShowingButtons) Presenters[_cursor].ButtonGrid.Hide();

                _cursor++;

                if (!ShowingButtons) Presenters[_cursor].Show();
                // In grid mode, the new presenter's world view is hidden and its button grid shown
                // instead.
                if (ShowingButtons)
                {
                    Presenters[_cursor].Hide();
                    Presenters[_cursor].ButtonGrid.Show();
                }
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

                if (!ShowingButtons) Presenters[_cursor].Hide();
                if (ShowingButtons) Presenters[_cursor].ButtonGrid.Hide();

                _cursor--;

                if (!ShowingButtons) Presenters[_cursor].Show();
                if (ShowingButtons)
                {
                    Presenters[_cursor].Hide();
                    Presenters[_cursor].ButtonGrid.Show();
                }
            }
        }

        public void Back()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnLo");
            }

            // A null selection means the world list is showing, so Back leaves the scene.
            if (_selectedPresenter == null)
            {
                Application.LoadLevel("Main menu");
            }
            else
            {
                _selectedPresenter = null;
                ShowingButtons = false;
                // Returns to world view at the current cursor, which may differ from the selected
                // world after Next or Previous.
                Presenters[_cursor].Show();
            }
        }
    }
}
