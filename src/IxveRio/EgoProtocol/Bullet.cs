/*
 * Moves a projectile at a constant velocity and reports whatever it touches through
 * OnBulletCollision, which carries the touched GameObject in BulletCollisionEventArgs. Shoot sets
 * the velocity, LateUpdate applies it every frame, and Stop zeroes it. Owners such as Cannon and
 * CharacterShooting subscribe to the event and decide what a hit means.
 */
using System;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class BulletCollisionEventArgs : EventArgs
    {
        public BulletCollisionEventArgs(GameObject gameObject)
        {
            GameObject = gameObject;
        }

        public GameObject GameObject { get; private set; }
    }

    public class Bullet : MonoBehaviour
    {
        public event EventHandler<BulletCollisionEventArgs> OnBulletCollision;

        private Vector2 _velocity;

        public Vector2 Velocity { get { return _velocity; } }
        public Animator Animator { get; private set; }

        private void Start()
        {
            Animator = GetComponent<Animator>();
        }

        public void Shoot(float speed, Vector2 direction)
        {
            // The direction is normalized so that speed alone sets the rate: Shoot(5, (0, -3))
            // gives (0, -5), which is five units per second downward.
            _velocity = direction.normalized * speed;
        }

        public void Stop()
        {
            _velocity = Vector2.zero;
        }

        private void LateUpdate()
        {
            // Scaling by frame time keeps the distance per second independent of frame rate.
            transform.Translate(_velocity * Time.deltaTime);
        }

        /// <summary>
        /// Solid collisions and trigger overlaps raise the same event, so subscribers cannot tell
        /// them apart.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            NotifyCollision(collision.gameObject);
        }

        private void OnTriggerEnter(Collider collider)
        {
            NotifyCollision(collider.gameObject);
        }

        private void NotifyCollision(GameObject gameObject)
        {
            if (OnBulletCollision != null)
            {
                OnBulletCollision(this, new BulletCollisionEventArgs(gameObject));
            }
        }

        // Animation Callbacks

        public void SplashAnimationEnded()
        {
            // Only the renderer is hidden, so the object stays alive and Cannon can fire it again.
            GetComponent<Renderer>().enabled = false;
        }
    }
}
