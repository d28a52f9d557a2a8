/*
 * Shows one stage as a button and forwards clicks. Init picks locked or unlocked visuals from the
 * stage, and Click raises OnClick with the button as sender so listeners can read its Stage.
 */
using System;
using IxveRio.EgoProtocol.Data;
using UnityEngine.UI;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class NewStageButton : MonoBehaviour
    {
        public Stage Stage { get; private set; }
        public Image Locked;
        public Image Unlocked;
        public Image Fill;
        public Text StageNumber;

        public void Init(Stage stage)
        {
            if (stage.Unlocked)
            {
                Locked.gameObject.SetActive(false);
                // 0, 1 and 2 stars fill 0, 0.33 and 0.66; three stars fill fully.
                Fill.fillAmount = stage.StarsEarned == 3 ? 1f : stage.StarsEarned * .33f;
                // Drops the first six characters of the title, so "Stage 12" would show "12".
                StageNumber.text = stage.Title.Substring(6);
            }
            else
            {
                Unlocked.gameObject.SetActive(false);
                Fill.gameObject.SetActive(false);
                StageNumber.gameObject.SetActive(false);
            }

            Stage = stage;
        }

        public event EventHandler OnClick;

        public void Click()
        {
            var handler = OnClick;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
