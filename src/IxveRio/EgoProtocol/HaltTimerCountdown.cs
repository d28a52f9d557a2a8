/*
 * Shows a draining image above the character during a halt. Show places it and starts a tick every
 * 0.2 seconds that lowers the fill by 0.04. Hide stops the ticks, hides the image and refills it
 * for the next halt.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class HaltTimerCountdown : MonoBehaviour
    {
        private Image _image;
        private CanvasGroup _canvasGroup;
        private CharacterAI _character;

        private void Start()
        {
            _character = FindObjectOfType<CharacterAI>();
            _canvasGroup = GetComponent<CanvasGroup>();
            _image = GetComponent<Image>();
        }

        public void Show()
        {
            _canvasGroup.alpha = 1;
            transform.position = new Vector3(
                _character.transform.position.x,
                _character.transform.position.y + 1.5f,
                -1
                );

            InvokeRepeating("TimerTick", 0.1f, 0.2f);
        }

        private void TimerTick()
        {
            // Starting from full, about 25 ticks, roughly five seconds, empty the image, after
            // which it hides itself.
            _image.fillAmount -= 0.04f;
            if (_image.fillAmount <= 0)
            {
                Hide();
            }
        }

        public void Hide()
        {
            CancelInvoke("TimerTick");
            _canvasGroup.alpha = 0;
            _image.fillAmount = 1;
        }
    }
}
