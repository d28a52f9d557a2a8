/*
 * Turns a hidden trigger box into enter and exit events that carry the touching collider. Start
 * hides the renderer and forces the collider into trigger mode, and each Unity trigger callback is
 * forwarded to subscribers.
 */
using System;
using UnityEngine;
namespace IxveRio.EgoProtocol
{
    /// <summary>
    /// Carries the collider that entered or left the trigger.
    /// </summary>
    public class TriggerColliderEventArgs : EventArgs
    {
        public TriggerColliderEventArgs(Collider collider)
        {
            Collider = collider;
        }

        public Collider Collider { get; private set; }
    }

    [RequireComponent(typeof (BoxCollider))]
    public class TriggerCollisionItem : MonoBehaviour
    {
        public event EventHandler<TriggerColliderEventArgs> OnColliderEnter;
        public event EventHandler<TriggerColliderEventArgs> OnColliderExit;

        private void Start()
        {
            GetComponent<Renderer>().enabled = false;
            GetComponent<Collider>().isTrigger = true;
        }

        private void OnTriggerEnter(Collider collider)
        {
            // The local copy avoids a null call if the last handler unsubscribes after the check.
            var onColliderEnter = OnColliderEnter;
            if (onColliderEnter != null)
            {
                onColliderEnter(this, new TriggerColliderEventArgs(collider));
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            var onColliderExit = OnColliderExit;
            if (onColliderExit != null)
            {
                onColliderExit(this, new TriggerColliderEventArgs(collider));
            }
        }
    }
}
