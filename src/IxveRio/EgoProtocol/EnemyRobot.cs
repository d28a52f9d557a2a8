/*
 * Enemy that sleeps until the character enters one of its activator triggers, then patrols
 * horizontally and kills the character on contact. Activation picks a direction and fires the
 * Awake animation, but movement starts only when AwakeAnimationEndedCallback sets _isAwake;
 * LateUpdate then translates by _velocity. When a non-character collider enters either bound,
 * direction, velocity and x scale are flipped together. Die stops the robot and plays Death, and
 * DeathAnimationCallback detaches every trigger handler before destroying the object.
 */
using IxveRio.EgoProtocol.Sound;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class EnemyRobot : MonoBehaviour, IShootable
    {
        private Animator _animator;
        private CharacterAI _character;
        private HorizontalDirection _currentDirection;
        private bool _isActivated;
        private bool _isAwake;

        private float _maxSpeed = 1f;
        private SoundPlayer _soundPlayer;
        private Vector3 _velocity;
        public TriggerCollisionItem Bound1;
        public TriggerCollisionItem Bound2;

        public TriggerCollisionItem[] Activators;

        public void Die()
        {
            Debug.Log("Robot dies");
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("robot_destroy");
            }
            _isAwake = false;
            // Disabling the collider stops OnTriggerEnter, so a dying robot can no longer kill the
            // character.
            GetComponent<Collider>().enabled = false;
            _animator.SetTrigger("Death");
            Destroyed = true;
        }

        public bool Destroyed { get; set; }

        private void Awake()
        {
            _soundPlayer = FindObjectOfType<SoundPlayer>();
        }

        private void Start()
        {
            for (var i = 0; i < Activators.Length; i++)
            {
                Activators[i].OnColliderEnter += HandleOnActivatorEnter;
            }
            _currentDirection = HorizontalDirection.Left;
            _animator = GetComponent<Animator>();
            _character = FindObjectOfType<CharacterAI>();
            Bound1.OnColliderEnter += HandleOnBoundCollision;
            Bound2.OnColliderEnter += HandleOnBoundCollision;
        }

        private void HandleOnBoundCollision(object sender, TriggerColliderEventArgs e)
        {
            // The character crossing a bound is ignored, and any other collider reverses the
            // robot.
            if (e.Collider.gameObject == _character.gameObject)
            {
                return;
            }
            Flip();
        }

        private void HandleOnActivatorEnter(object sender, TriggerColliderEventArgs e)
        {
            // Only the first character entry counts, because _isActivated is never cleared, even
            // after the robot has been put to sleep.
            if (_isActivated)
            {
                return;
            }

            if (e.Collider.gameObject != _character.gameObject)
            {
                return;
            }
            var coll = sender as TriggerCollisionItem;
            _isActivated = true;

            // A robot to the right of the activator that fired heads left, otherwise right, so it
            // moves toward that activator.
            _currentDirection = transform.position.x > coll.transform.position.x
                ? HorizontalDirection.Left
                : HorizontalDirection.Right;
            _velocity = new Vector3((int)_currentDirection * _maxSpeed, 0, 0);
            transform.localScale = new Vector3((int)_currentDirection * -1, 1, 1);
            _animator.SetTrigger("Awake");
        }

        private void Flip()
        {
            // Bounds can fire before activation, so Flip may run while the robot sleeps.
            // Activation overwrites the direction, and LateUpdate does not move the robot until it
            // is awake.
            _currentDirection = _currentDirection == HorizontalDirection.Left
                ? HorizontalDirection.Right
                : HorizontalDirection.Left;

            transform.localScale = new Vector3((int)_currentDirection * -1, 1, 1);
            _velocity = new Vector3((int)_currentDirection * _maxSpeed, 0, 0);
        }

        public void AwakeAnimationEndedCallback()
        {
            _isAwake = true;
        }

        private void LateUpdate()
        {
            if (!_isAwake)
            {
                return;
            }

            transform.Translate(_velocity * Time.deltaTime);
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (collider.gameObject == _character.gameObject)
            {
                Debug.Log("Robot killed char");
                // Contact kills the character and puts the robot back to sleep; it will not wake
                // again because _isActivated stays true.
                _character.Die();
                _isAwake = false;
                _animator.SetTrigger("Sleep");
            }
        }

        /// <summary>
        /// Вызывается из анимации Death.
        /// </summary>
        public void DeathAnimationCallback()
        {
            // Handlers are detached and the triggers disabled before Destroy, so bound and
            // activator events can no longer reach this robot.
            Bound1.OnColliderEnter -= HandleOnBoundCollision;
            Bound2.OnColliderEnter -= HandleOnBoundCollision;
            Bound1.enabled = false;
            Bound2.enabled = false;
            for (var i = 0; i < Activators.Length; i++)
            {
                Activators[i].OnColliderEnter -= HandleOnActivatorEnter;
                Activators[i].enabled = false;
            }
            Destroy(gameObject);
        }
    }
}
