/*
 * Fires the character's horizontal bullets, either at once or after a delay, and handles what they
 * hit. A bullet is destroyed unless it touched a StageItem, and any EnemyRobot it touches is
 * counted and dies.
 */
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class CharacterShooting : MonoBehaviour
    {
        public Bullet Bullet;

        private HorizontalDirection _direction;
        private Vector2 _spawnPosition;

        public void Shoot(HorizontalDirection direction, Vector2 spawnPosition, float delay)
        {
            _direction = direction;
            // These values are kept in fields for the delayed spawn, so another call before it
            // fires changes the direction and position that spawn uses.
            _spawnPosition = spawnPosition;
            if (delay == 0)
            {
                Spawn();
            }
            else
            {
                Invoke("ShootDelayed", delay);
            }
        }

        private void Spawn()
        {
            Bullet newBullet = Instantiate(Bullet, _spawnPosition, Quaternion.identity) as Bullet;

            // set local scale for direction
            newBullet.transform.localScale = new Vector3((int)_direction, 1, 1);

            // start movement
            newBullet.Shoot(10f, new Vector2((int)_direction, 0));

            // register handler
            newBullet.OnBulletCollision += HandleOnBulletCollision;
        }

        private void HandleOnBulletCollision(object sender, BulletCollisionEventArgs e)
        {
            // Bullets pass through StageItem objects and keep flying; anything else destroys them.
            if (e.GameObject.GetComponent<StageItem>() == null)
            {
                Destroy(((Bullet)sender).gameObject);
            }
            EnemyRobot robot = e.GameObject.GetComponent<EnemyRobot>();
            if (robot != null)
            {
                AchievementManager.RobotsKilled++;
                robot.Die();
            }
        }

        private void ShootDelayed()
        {
            Spawn();
        }
    }
}
