/*
 * Shows one world of stage buttons at a time on the stage-select screen. Start initialises every
 * WorldContainer found in the scene with its world and first stage number and hides all but the
 * first. It then steps forward with Next until the last unlocked world is showing. _current is the
 * shared cursor: Next, Previous and SetCurrent each hide the old container, show the new one, and
 * move the deck sprite and the indicator to the same index.
 */
using System.Collections.Generic;
using System.Linq;
using IxveRio.EgoProtocol.Data;
using IxveRio.EgoProtocol.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class SelectStage : MonoBehaviour
    {
        public RectTransform Loading;
        public Sprite[] DeckSprites;
        public Image DeckImage;
        public RectTransform Indicator;
        public Image[] SmallImages;
        private List<WorldContainer> _worldContainers;
        /// <summary>
        /// The same index reads _worldContainers, DeckSprites and SmallImages, so each needs an
        /// entry for every world.
        /// </summary>
        private int _current;

        private void Start()
        {
            var repository = new StageRepository();

            _worldContainers = FindObjectsOfType<WorldContainer>().ToList();

            for (var i = 0; i < repository.Worlds.Count; i++)
            {
                // Stage numbers run nine per world: world 0 starts at 1, world 1 at 10 and world 2
                // at 19.
                _worldContainers[i].Init(repository.Worlds[i], i * 9 + 1, this.Loading);
                if (i > 0) _worldContainers[i].gameObject.SetActive(false);
            }

            _current = 0;
            DeckImage.sprite = DeckSprites[_current];

            // Calling Next lastUnlockedIndex times lands on that world. If IndexOf returns -1, the
            // loop does not run and world 0 stays shown.
            var lastUnlockedIndex = repository.Worlds.IndexOf(repository.GetLastUnlockedWorld());
            for (var i = 0; i < lastUnlockedIndex; i++)
            {
                Next();
            }
        }

        public void Back()
        {
            Application.LoadLevel("Main menu");
        }

        public void Story() {
            PlayerPrefs.SetString("StorySceneQueryString", "?from="+Application.loadedLevelName+"&index=D1S1");
            Application.LoadLevel("Story");
        }

        public void Next()
        {
            if (_current < _worldContainers.Count - 1)
            {
                _worldContainers[_current].gameObject.SetActive(false);
                _current++;
                _worldContainers[_current].gameObject.SetActive(true);
                DeckImage.sprite = DeckSprites[_current];
                Indicator.position = SmallImages[_current].rectTransform.position;
            }
        }

        public void Previous()
        {
            if (_current > 0)
            {
                _worldContainers[_current].gameObject.SetActive(false);
                _current--;
                _worldContainers[_current].gameObject.SetActive(true);
                DeckImage.sprite = DeckSprites[_current];
                Indicator.position = SmallImages[_current].rectTransform.position;
            }
        }

        /// <summary>
        /// Unlike Next and Previous, this has no range check, so current must be a valid index into
        /// all three collections.
        /// </summary>
        public void SetCurrent(int current)
        {
            _worldContainers[_current].gameObject.SetActive(false);
            this._current = current;
            _worldContainers[_current].gameObject.SetActive(true);
            DeckImage.sprite = DeckSprites[_current];
            Indicator.position = SmallImages[_current].rectTransform.position;
        }
    }
}
