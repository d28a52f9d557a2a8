/*
 * Drives the player character automatically. It walks in its current direction, turns at walls,
 * hops over low steps, and reacts to tile actions by jumping, shooting or halting. Requests are
 * stored as flags and applied to CharacterPhysics in FixedUpdate. Physics state changes come back
 * as events that set animator triggers. Animation events call the public callbacks that finish the
 * multi-step actions: shooting, teleporting, dying and leaving the stage. Ammo and gizmo counts
 * raise change events, and sounds go through an optional SoundPlayer.
 */
using System;
using UnityEngine;
using IxveRio.EgoProtocol.Sound;

namespace IxveRio.EgoProtocol
{
    [RequireComponent(typeof(CharacterPhysics))]
    public class CharacterAI : MonoBehaviour
    {
        public event EventHandler OnAmmoCountChanged;
        public event EventHandler OnCharacterDying;
        public event EventHandler OnCharacterDead;
        public event EventHandler OnGizmoCountChanged;

        private CharacterPhysics _physics;
        private Animator _animator;
        private CharacterShooting _shooting;

        /// <summary>
        /// Seconds before a halt ends by itself; HaltTime exposes this value truncated to whole
        /// seconds.
        /// </summary>
        private float _haltTime = 5;
        private int _ammoCount;
        private int _gizmoCount;
        private bool _jump;
        private bool _stop;
        private bool _walk;
        private bool _exit;
        private bool _teleport;

        private HorizontalDirection _currentDirection;
        private TeleportItem _currentTargetTeleport;
        private HaltTimerCountdown _haltTimerCountdown;

        private bool _isHalting;
        private SoundPlayer _soundPlayer;

        public CharacterPhysics CharacterPhysics { get { return _physics; } }
        public Animator NoAmmoAnimator;

        public int HaltTime { get { return (int)_haltTime; } }

        public bool IsDead { get; private set; }
        public bool IsHalting { get { return _isHalting; } }

        public int AmmoCount
        {
            get { return _ammoCount; }
            set
            {
                // An event is raised only on a real change, so assigning the current value is
                // silent; the AmmoCount-- in Shoot also goes through this setter.
                if (value != _ammoCount)
                {
                    _ammoCount = value;
                    NotifyAmmoCountChanged();
                }
            }
        }

        public int GizmoCount
        {
            get { return _gizmoCount; }
            set
            {
                if (value != _gizmoCount)
                {
                    _gizmoCount = value;
                    NotifyGizmoCountChanged();
                }
            }
        }

        private void Awake()
        {
            // This lookup happens in Awake, and the result is null-checked at every use, so the
            // character still works in a scene without a SoundPlayer.
            _soundPlayer = FindObjectOfType<SoundPlayer>();
        }

        private void Start()
        {
            _physics = GetComponent<CharacterPhysics>();
            _physics.OnPhysicsStateChanged += HandleOnPhysicsStateChanged;
            _physics.OnHorizontalRaycastHit += HandleOnHorizontalRaycastHit;

            _animator = GetComponent<Animator>();
            _shooting = GetComponent<CharacterShooting>();

            _currentDirection = HorizontalDirection.Right;
            _haltTimerCountdown = FindObjectOfType<HaltTimerCountdown>();
        }

        // Animation Callbacks

        public void DeathAnimationCallback()
        {
            if (OnCharacterDead != null)
            {
                OnCharacterDead(this, EventArgs.Empty);
            }
        }

        public void ShootingAnimationEndedCallback()
        {
            // Ends the freeze begun in Shoot and resumes walking.
            _physics.Unfreeze();
            _walk = true;
            _animator.SetTrigger("Walking");
        }

        public void TeleportInEndedCallback()
        {
            // Runs at the end of the TeleportIn animation and moves the character to 0.3 above the
            // target teleport, at z 0. Physics stays frozen until TeleportOutEndedCallback.
            transform.position = new Vector3(
                _currentTargetTeleport.transform.position.x,
                _currentTargetTeleport.transform.position.y + 0.3f,
                0
                );
        }

        public void TeleportOutEndedCallback()
        {
            _physics.Unfreeze();
        }

        public void ExitStageAnimationEndedCallback()
        {
            // The scene to load is whatever string is saved under "CurrentIndex" in PlayerPrefs.
            Application.LoadLevel(PlayerPrefs.GetString("CurrentIndex"));
        }

        public void AppearOnStageAnimationEndedCallback()
        {
            _animator.ResetTrigger("Appear");
        }

        private void HandleOnHorizontalRaycastHit(object sender, MultipleHorizontalRaycastHitsEventArgs e)
        {
            // When both the feet and head rays are blocked, the obstacle is a wall as tall as the
            // character, so it turns around, but only while grounded.
            if (e.FeetHit.collider != null && e.HeadHit.collider != null)
            {
                if (_physics.IsGrounded)
                {
                    Flip();
                }
            }
            else if (e.FeetHit.collider != null && e.HeadHit.collider == null)
            {
                // When only the feet ray is blocked, the obstacle is a low step. A hop of 4.5,
                // weaker than the default jump force of 8, clears it. Trigger colliders and the
                // body ray are not considered here.
                if (!e.FeetHit.collider.isTrigger)
                {
                    _physics.Jump(4.5f);
                }
            }
        }

        private void HandleOnPhysicsStateChanged(object sender, CharacterPhysicsEventArgs e)
        {
            switch (e.CurrentState)
            {
                case CharacterPhysicsState.Walking:
                    _animator.SetTrigger("Walking");
                    break;
                case CharacterPhysicsState.Standing:
                    _animator.SetTrigger("Standing");
                    break;
                case CharacterPhysicsState.Rising:
                    _animator.SetTrigger("Rising");
                    break;
                case CharacterPhysicsState.Falling:
                    _animator.SetTrigger("Falling");
                    break;
                case CharacterPhysicsState.Landing:
                    _animator.SetTrigger("Landing");
                    break;
            }
        }
        
        public void AppearOnStage()
        {
            GetComponent<Renderer>().enabled = true;
            _animator.SetTrigger("Appear");
        }

        public void PerformTileAction(TileAction action)
        {
            switch (action)
            {
                case TileAction.Start:
                    // This only raises the walk flag; movement begins on the next FixedUpdate.
                    _walk = true;
                    break;
                case TileAction.Jump:
                    _jump = true;
                    AchievementManager.Jumps++;
                    break;
                case TileAction.Shoot:
                    // In the air a Shoot action is ignored entirely: no ammo is spent and no
                    // no-ammo feedback plays.
                    if (this.CharacterPhysics.IsGrounded)
                    {
                        Shoot();
                    }
                    break;
                case TileAction.Halt:
                    Halt();
                    break;
            }
        }

        public void Die()
        {
            // The IsDead guard makes repeated calls do nothing, so the dying event and death
            // sounds occur once.
            if (!IsDead)
            {
                if (OnCharacterDying != null)
                {
                    OnCharacterDying(this, EventArgs.Empty);
                }

                if (_soundPlayer != null)
                {
                    // play blopping + death
                    _soundPlayer.StopBGM();
                    _soundPlayer.PlayClip("gameover");
                    _soundPlayer.PlayClip("player_death");
                }
                // Freezing physics, clearing the movement flags, and disabling the collider and
                // the CharacterPhysics component stop all motion and further hits. OnCharacterDead
                // follows later, from DeathAnimationCallback.
                _physics.Freeze();
                _walk = false;
                _jump = false;
                _stop = false;
                _animator.SetTrigger("Dead");
                GetComponent<Collider>().enabled = false;
                _physics.enabled = false;
                IsDead = true;
            }
        }

        public void ExitStage()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("stage_exit");
            }
            // The character is frozen in place, and the exit flag makes FixedUpdate set the
            // ExitStage trigger; ExitStageAnimationEndedCallback then loads the level.
            _physics.Freeze();
            _exit = true;
        }

        public void Teleport(TeleportItem from, TeleportItem to)
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("teleport");
            }
            // Only the destination is stored here. FixedUpdate starts TeleportIn once, and the two
            // teleport callbacks then move the character and unfreeze it.
            _physics.Freeze();
            _currentTargetTeleport = to;
            _teleport = true;
        }

        private void Halt()
        {
            // A halt starts only when grounded and not already halting. Any other call goes to
            // UnHalt, which ends a running halt early and otherwise does nothing, so a Halt tile
            // met in the air has no effect.
            if (!_isHalting && _physics.IsGrounded)
            {
                _walk = false;
                _stop = true;
                _isHalting = true;
                Invoke("UnHalt", _haltTime);
                _haltTimerCountdown.Show();

                AchievementManager.Stops++;
            }
            else
            {
                UnHalt();
            }
        }

        private void UnHalt()
        {
            if (_isHalting)
            {
                // Cancelling the scheduled call matters when UnHalt runs early, so that the
                // pending call cannot end a later halt.
                CancelInvoke("UnHalt");
                _haltTimerCountdown.Hide();
                _stop = false;
                _isHalting = false;
                _walk = true;
            }
        }

        private void Shoot()
        {
            if (AmmoCount > 0)
            {
                // Physics stays frozen and walking stays off until ShootingAnimationEndedCallback
                // runs. The bullet spawns 0.3 seconds later, from the position captured now.
                _physics.Freeze();
                _animator.SetTrigger("Shoot");
                _shooting.Shoot(_currentDirection, transform.position, 0.3f);
                _walk = false;
                AmmoCount--;

                if (_soundPlayer != null)
                {
                    _soundPlayer.PlayClip("shoot");
                }
            }
            else
            {
                // With no ammo, NoAmmoAnimator is triggered instead and nothing is fired.
                NoAmmoAnimator.SetTrigger("dupa");
                if (_soundPlayer != null)
                {
                    _soundPlayer.PlayClip("no_ammo");
                }
            }
        }

        private void Flip()
        {
            // Negating the enum's integer value relies on the two directions having opposite
            // values; CharacterPhysics uses the same value as the x scale.
            _currentDirection = (HorizontalDirection)((int)_currentDirection * -1);
        }

        private void FixedUpdate()
        {
            if (_jump)
            {
                // A jump request is consumed after one step, and Jump does nothing unless
                // grounded, so a request made in the air is dropped.
                _physics.Jump();
                _jump = false;
            }

            // Stop is checked before walk: while halting, _stop clears _walk every step, so
            // walking resumes only after UnHalt clears _stop.
            if (_stop)
            {
                _physics.StopWalk();
                _walk = false;
            }

            if (_walk)
            {
                _physics.Walk(_currentDirection);
                _stop = false;
            }

            if (_exit)
            {
                // The exit flag is never cleared here, so this trigger is set again on every fixed
                // step until the level loads.
                _animator.SetTrigger("ExitStage");
            }

            if (_teleport)
            {
                _animator.SetTrigger("TeleportIn");
                // Clearing the flag starts TeleportIn only once per teleport.
                _teleport = false;
            }
        }

        private void NotifyAmmoCountChanged()
        {
            if (OnAmmoCountChanged != null)
            {
                OnAmmoCountChanged(this, EventArgs.Empty);
            }
        }

        private void NotifyGizmoCountChanged()
        {
            if (OnGizmoCountChanged != null)
            {
                OnGizmoCountChanged(this, EventArgs.Empty);
            }
        }
    }
}
