/*
 * Shows a count-up timer against the current stage's target time, starting only after the first
 * push of the action button. Elapsed seconds accumulate each frame and show rounded with a " /
 * target" suffix, and the text turns red once the target is reached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class TempTimer : MonoBehaviour
    {
        private Text _text;
        private int _tick;
        private string _tailText;
        private float _elapsedTime = .0f;
        private bool _enabled;
        private StageEngine _engine;

        private NewActionButton _actionButton;

        public int CurrentTime
        {
            // Rounds through the displayed text, so 12.6 seconds gives 13.
            get { return Int32.Parse(_elapsedTime.ToString("F0")); }
        }

        private void Awake()
        {
            _engine = FindObjectOfType<StageEngine>();
        }

        private void Start()
        {
            _tailText = " / " + _engine.CurrentStage.TargetTime.ToString();
            _text = GetComponent<Text>();
            _text.text = "0" + _tailText;

            _actionButton = FindObjectOfType<NewActionButton>();
            _actionButton.OnPush += HandleOnPush;
        }

        void HandleOnPush(object sender, EventArgs e)
        {
            _enabled = true;
            // Unsubscribing makes only the first push count.
            _actionButton.OnPush -= HandleOnPush;
        }

        private void Update()
        {
            if (_enabled)
            {
                if ((int) _elapsedTime >= _engine.CurrentStage.TargetTime)
                {
                    _text.color = Color.red;
                }

                // Counting stops once 99 seconds is reached.
                if (_elapsedTime < 99)
                {
                    _elapsedTime += Time.deltaTime;
                    _text.text = _elapsedTime.ToString("F0") + _tailText;
                }
            }
        }
    }
}
