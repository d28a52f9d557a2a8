/*
 * Drops bullets straight down from a fixed point and reports when one strikes the character. Start
 * builds a pool of two bullets, and Shoot hands them out in turn, re-enabling and repositioning
 * each one. HandleOnBulletCollision raises OnPlayerHit when the hit object has a CharacterAI, then
 * splashes and disables the bullet until its next turn. Start must run before Shoot, because the
 * pool is created there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class Cannon : MonoBehaviour
    {
        public Bullet Bullet;
        public delegate void Handler();
        public event Handler OnPlayerHit;

        private Vector2 _down;
        private List<Bullet> _bullets;
        /// <summary>
        /// Index of the pooled bullet that the next Shoot uses; it cycles 0, 1, 0, and so on.
        /// </summary>
        private int _current;

        private void Start()
        {
            _down = new Vector2(0, -1);
            _bullets = new List<Bullet>();
            for (int i = 0; i < 2; i++)
            {
                _bullets.Add(Instantiate(Bullet, transform.position, Quaternion.identity) as Bullet);
                _bullets[i].GetComponent<Renderer>().enabled = false;
                // The bullets become siblings of the cannon, so moving the cannon's own transform
                // does not carry them along.
                _bullets[i].transform.parent = transform.parent;
            }
        }

        public void Shoot()
        {
            _bullets[_current].GetComponent<Renderer>().enabled = true;
            _bullets[_current].transform.position = transform.position;
            _bullets[_current].GetComponent<Collider>().enabled = true;
            _bullets[_current].Shoot(5f, _down);
            // Removing before adding keeps exactly one subscription, since each bullet is fired
            // again on every other shot.
            _bullets[_current].OnBulletCollision -= HandleOnBulletCollision;
            _bullets[_current].OnBulletCollision += HandleOnBulletCollision;

            _current++;
            if (_current == _bullets.Count)
            {
                _current = 0;
            }
        }

        private void HandleOnBulletCollision(object sender, BulletCollisionEventArgs e)
        {
            Bullet bullet = sender as Bullet;
            if (e.GameObject.GetComponent<CharacterAI>() != null)
            {
                if (OnPlayerHit != null)
                {
                    OnPlayerHit();
                }
            }
            bullet.Animator.SetTrigger("Splash");
            bullet.Stop();
            // With the collider off, the splashing bullet raises no further hits; Shoot turns it
            // back on.
            bullet.GetComponent<Collider>().enabled = false;
        }
    }
}
