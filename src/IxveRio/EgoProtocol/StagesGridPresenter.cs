/*
 * Presents one world's nine stage buttons on a CanvasGroup panel. Init binds each NewStageButton
 * to a stage and subscribes to its OnClick. A click plays a sound, stores the stage index as
 * CurrentIndex, shows the Loading object found by name, and loads the scene named after that
 * index. Show and Hide switch the panel's visibility and input together with the screen title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveRio.EgoProtocol.Data;
using IxveRio.EgoProtocol.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class StagesGridPresenter : MonoBehaviour
    {
        public Text ScreenTitle, WorldName;

        private List<NewStageButton> _buttons;
        private CanvasGroup _canvasGroup;
        private GameObject _loadingScreen;
        private SoundPlayer _soundPlayer;

        private void Awake()
        {
            _buttons = GetComponentsInChildren<NewStageButton>().ToList();
            _canvasGroup = GetComponent<CanvasGroup>();
            _soundPlayer = FindObjectOfType<SoundPlayer>();
        }

        private void Start()
        {
            // GameObject.Find returns only active objects, so an object named Loading must be
            // active when Start runs; otherwise _loadingScreen is null when a click uses it.
            _loadingScreen = GameObject.Find("Loading");
        }

        public void Init(World world)
        {
            // Exactly nine pairs are bound, so the world needs at least nine stages and the panel
            // at least nine NewStageButton children. Each Init adds one more subscription per
            // button.
            for (int i = 0; i < 9; i++)
            {
                _buttons[i].Init(world.Stages[i]);
                _buttons[i].OnClick += StagesGridPresenter_OnClick;
            }
            WorldName.text = world.Title;
        }

        public void StagesGridPresenter_OnClick(object sender, EventArgs e)
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("btnHi");
            }
            NewStageButton sb = sender as NewStageButton;
            PlayerPrefs.SetString("CurrentIndex", sb.Stage.Index);
            _loadingScreen.SetActive(true);
            // Activating the object is not enough if its CanvasGroup alpha is 0, so the alpha is
            // forced to fully opaque.
            _loadingScreen.GetComponent<CanvasGroup>().alpha = 1f;
            Application.LoadLevel(sb.Stage.Index);
        }

        public void Show()
        {
            ScreenTitle.text = "Stage Select";
            // Alpha, interactable and blocksRaycasts change together, so a hidden panel also stops
            // taking clicks.
            _canvasGroup.alpha = 1;
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
        }
        public void Hide()
        {
            ScreenTitle.text = "World Select";
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        }
    }
}
