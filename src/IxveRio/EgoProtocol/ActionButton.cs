/*
 * Shows a sprite picked from a tile action, animates the button's visibility, and raises OnPush
 * when pushed while shown. Show and Hide change the image object and the "Visible" animator bool
 * only when the cached visible flag flips. Push fires the "Push" trigger and the event only while
 * visible. Start must run before the first Show, since that call uses the animator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class ActionButton : MonoBehaviour
    {
        private bool _isVisible;
        private PlayerInputManager _input;
        private Animator _animator;
        public Image _image;
        public Sprite StartAction;
        public Sprite HaltAction;
        public Sprite JumpAction;
        public Sprite ShootAction;

        public event EventHandler OnPush;

        private void Start()
        {
            _animator = GetComponent<Animator>();
        }

        public void Show(TileAction action)
        {
            switch(action)
            {
                case TileAction.Start:
                    _image.sprite = StartAction;
                    break;
                case TileAction.Jump:
                    _image.sprite = JumpAction;
                    break;
                case TileAction.Halt:
                    _image.sprite = HaltAction;
                    break;
                case TileAction.Shoot:
                    _image.sprite = ShootAction;
                    break;
                // Any action outside the four listed cases hides the button rather than leaving an
                // old sprite shown.
                default:
                    Hide();
                    return;
            }

            // Only the first Show after hiding turns the button on; later calls just swap the
            // sprite.
            if(!_isVisible)
            {
                _image.gameObject.SetActive(true);
                _animator.SetBool("Visible", true);
                _isVisible = true;
            }
        }

        public void Hide()
        {
            if(_isVisible)
            {
                _image.gameObject.SetActive(false);
                _animator.SetBool("Visible", false);
                _isVisible = false;
            }
        }

        public void Push()
        {
            if(_isVisible)
            {
                _animator.SetTrigger("Push");
                // Copying the event to a local makes the null check and the call use the same
                // handler list.
                EventHandler handler = OnPush;
                if(handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public void PushAnimationEndedCallback()
        {
        }
    }
}
