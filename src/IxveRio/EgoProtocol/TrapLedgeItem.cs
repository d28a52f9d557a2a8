/*
 * When the CharacterAI enters this trigger, sets the animator's Clear trigger half a second later.
 * FadeAnimationEndedCallback then disables both the floor collider and this trigger, so the ledge
 * stops holding or detecting the character.
 */
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class TrapLedgeItem : MonoBehaviour
    {
        private BoxCollider _colliderTrigger;

        private Animator _animator;

        private CharacterAI _character;

        private void Start()
        {
            _colliderTrigger = GetComponent<BoxCollider>();
            _character = FindObjectOfType<CharacterAI>();
            _animator = GetComponent<Animator>();
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (collider.gameObject == _character.gameObject)
            {
                // Invoke finds Clear by its name, so renaming that method breaks the delay.
                Invoke("Clear", 0.5f);
            }
        }

        private void Clear()
        {
            _animator.SetTrigger("Clear");
        }

        
        public BoxCollider FloorCollider;

        public void FadeAnimationEndedCallback()
        {
            FloorCollider.enabled = false;
            _colliderTrigger.enabled = false;
        }
    }
}
