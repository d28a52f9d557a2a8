/*
 * Init fills the title, the stars tally and the grid from a World. Select raises WorldSelected
 * before the swap, and for a locked first stage it calls PlayErrorSelect on the scene's
 * NewSelectStage instead. Show, Hide and Select use the CanvasGroup cached in Awake, and Select
 * needs Init to have set the world.
 */
using System;
using IxveRio.EgoProtocol.Data;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    /// <summary>
    /// One world's panel on the stage select screen, shown or hidden through its CanvasGroup;
    /// selecting an unlocked world swaps the panel for the world's stage grid.
    /// </summary>
    public class WorldPresenter : MonoBehaviour
    {
        public event EventHandler WorldSelected;

        public Text Title, Stars;
        public StagesGridPresenter ButtonGrid;

        private World _world;
        private CanvasGroup _canvasGroup;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        public void Init(World world)
        {
            _world = world;
            Title.text = world.Title;
            // Example: 7 earned of 12 shows "7 / 12".
            Stars.text = world.StarsEarned + " / " + world.TotalStars;
            ButtonGrid.Init(world);
        }

        public void Show()
        {
            SetVisible(true);
            ButtonGrid.Hide();
        }

        public void Hide()
        {
            SetVisible(false);
        }

        public void Select()
        {
            // Only the first stage's lock decides; an empty Stages list throws here.
            if (_world.Stages[0].Unlocked)
            {
                var handler = WorldSelected;
                if (handler != null) handler(this, EventArgs.Empty);
                Hide();
                ButtonGrid.Show();
            }
            else
            {
                FindObjectOfType<NewSelectStage>().PlayErrorSelect();
            }
        }

        private void SetVisible(bool visible)
        {
            // Zero alpha alone would leave the hidden panel catching clicks, so interactable and
            // raycast blocking are switched with it.
            _canvasGroup.alpha = visible ? 1 : 0;
            _canvasGroup.interactable = visible;
            _canvasGroup.blocksRaycasts = visible;
        }
    }
}
