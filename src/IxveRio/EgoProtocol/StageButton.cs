/*
 * Represents one stage button in a world grid. Init picks the sprite from the stage's lock state
 * and stars earned, sets the label, and wires the click to Load. Load opens the stage scene only
 * when the stage is unlocked.
 */
using System;
using IxveRio.EgoProtocol.Data;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{

    public class StageButton : MonoBehaviour {

        public Sprite Locked, ZeroStars, OneStar, TwoStars, ThreeStars;

        private Stage _stage;
        private Image _image;
        private Button _button;
        private RectTransform _loading;

        void Awake () {
        
            _image = GetComponent<Image>();
            _button = GetComponent<Button>();

        }
        /// <summary>
        /// Needs Awake to have cached the Image and the Button. Star counts outside 1 to 3,
        /// including 0, show ZeroStars, and a locked stage shows Locked whatever its stars. Each
        /// call adds another click listener.
        /// </summary>
        public void Init(Stage stage, string text, RectTransform Loading)
        {
            this._loading = Loading;
            _stage = stage;

            if (_stage.Unlocked) {

                switch (_stage.StarsEarned) {
                    case 1: {
                        _image.sprite = OneStar;
                        break;
                    }
                    case 2: {
                        _image.sprite = TwoStars;
                        break;
                    }
                    case 3: {
                        _image.sprite = ThreeStars;
                        break;
                    }
                    default: {
                        _image.sprite = ZeroStars;
                        break;
                    }
                } 
            } else {
                _image.sprite = Locked;
            }
            
            // The label goes into the first Text found on this object or its children.
            GetComponentInChildren<Text>().text = text;
            _button.onClick.AddListener(() => Load());
        }

        void Load() {
            // A click on a locked stage does nothing. Stage indexes double as scene names, and the
            // CurrentIndex written here is what StageClear later reads.
            if (_stage.Unlocked) {
                PlayerPrefs.SetString("ShowIntroSplash", "true");
                _loading.gameObject.SetActive(true);
                Application.LoadLevel(_stage.Index);
                PlayerPrefs.SetString("CurrentIndex", _stage.Index);
            }
        }
    }
}
