/*
 * Moves the character kinematically. Each FixedUpdate applies gravity, snaps to the ground using
 * downward raycasts, stops at walls and ceilings using sideways and upward raycasts, and then
 * translates the transform by the velocity. Callers steer it through Walk, Jump, Freeze, Unfreeze
 * and StopWalk. It reports state changes, ground or ceiling hits, wall hits and jumps through
 * events. Only colliders on TilesLayer are probed, and a trigger under the feet neither grounds
 * the character nor stops its walk.
 */
using System;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class CharacterPhysicsEventArgs : EventArgs
    {
        public CharacterPhysicsEventArgs(CharacterPhysicsState previousState, CharacterPhysicsState currentState)
        {
            PreviousState = previousState;
            CurrentState = currentState;
        }

        public CharacterPhysicsState PreviousState { get; private set; }
        public CharacterPhysicsState CurrentState { get; private set; }
    }

    public class CharacterPhysics : MonoBehaviour
    {
        public event EventHandler<CharacterPhysicsEventArgs> OnPhysicsStateChanged;
        public event EventHandler<RaycastHitEventArgs> OnVerticalRaycastHit;
        public event EventHandler<MultipleHorizontalRaycastHitsEventArgs> OnHorizontalRaycastHit;
        public event EventHandler OnCharacterJump;

        public LayerMask TilesLayer;

        private Vector2 _velocity;
        private HorizontalDirection _currentDirection;
        private BoxCollider _collider;

        private bool _isGrounded;
        private bool _isJumping;
        private bool _freeze;

        /// <summary>
        /// Velocity is in units per second. A jump sets y to 8 and gravity removes 0.3 per fixed
        /// step, so at time scale 1 an unobstructed rise lasts about 27 steps.
        /// </summary>
        private float _jumpForce = 8;
        private float _maxWalkSpeed = 2.5f;
        private float _gravityForce = 0.3f;
        /// <summary>
        /// Gap left between the collider's bottom and the ground after snapping.
        /// </summary>
        private float _skin = 0.1f;
        private float _jumpHorizontalBoost = 1.5f;
        private float _lastFrameVerticalSpeed;
        private float _fallStartY;

        private GameplayAchievement _skyDiverAchiv;

        public bool IsGrounded { get { return _isGrounded; } }

        public CharacterPhysicsState CurrentState { get; private set; }

        /// <summary>
        /// Not read anywhere; ammo lives on CharacterAI.
        /// </summary>
        public int AmmoCount { get; set; }

        private void Start()
        {
            _collider = GetComponent<BoxCollider>();
            CurrentState = CharacterPhysicsState.Standing;
        }

        // Public API

        public void Walk(HorizontalDirection direction)
        {
            if (_freeze)
            {
                return;
            }

            if (_isJumping)
            {
                // Airborne walking is faster: 2.5 + 1.5 = 4 units per second, multiplied by the
                // direction's integer value.
                _velocity.x = (_maxWalkSpeed + _jumpHorizontalBoost) * (int)direction;
            }
            else
            {
                _velocity.x = _maxWalkSpeed * (int)direction;
            }

            if (direction != _currentDirection)
            {
                // The x scale mirrors the character to face the new direction, and it is written
                // only when the direction changes.
                transform.localScale = new Vector3((int)direction, 1, 1);
                _currentDirection = direction;
            }
        }

        public void Jump()
        {
            Jump(_jumpForce);
        }

        public void Jump(float jumpForce)
        {
            // Only grounded jumps count. CalculateGravity refreshes _isGrounded each fixed step,
            // so a second Jump before the next step is ignored.
            if (_isGrounded)
            {
                _velocity.y = jumpForce;
                _isJumping = true;
                _isGrounded = false;
                if (OnCharacterJump != null)
                {
                    OnCharacterJump(this, EventArgs.Empty);
                }
            }
        }

        public void Freeze()
        {
            // Freezing skips the whole FixedUpdate, so gravity and state changes pause as well;
            // vertical velocity is kept and resumes on Unfreeze.
            _freeze = true;
            _velocity.x = 0;
        }

        public void Unfreeze()
        {
            _freeze = false;
        }

        public void StopWalk()
        {
            // Unlike Freeze, this keeps physics running, and it also lifts any freeze.
            _velocity.x = 0;
            _freeze = false;
        }

        private void FixedUpdate()
        {
            if (_freeze)
            {
                return;
            }

            // Gravity and ground snapping run first; the wall and ceiling checks and SetState then
            // work on the velocity they leave.
            CalculateGravity();
            WalkCollision();
            WalkDamp();
            JumpCollision();

            if (!_isJumping && _velocity.y < 0)
            {
                // Falling without having jumped, as when walking off a ledge, drops straight down
                // with no horizontal speed.
                _velocity.x = 0;
            }

            SetState();

            // set velocity
            transform.Translate(_velocity * Time.deltaTime);
        }

        private void LateUpdate()
        {
        }

        private void SetState()
        {
            CharacterPhysicsState previousState = CurrentState;
            // Vertical speed takes precedence: any downward speed means Falling and any upward
            // speed means Rising. With y at 0, no horizontal speed means Standing and any means
            // Walking. Landing comes only from CalculateGravity, so in the same step this method
            // moves it on to Standing or Walking with a second event.
            if (_velocity.y < 0)
            {
                CurrentState = CharacterPhysicsState.Falling;
            }
            else if (_velocity.y > 0)
            {
                CurrentState = CharacterPhysicsState.Rising;
            }
            else if (_velocity.x == 0 && !_freeze)
            {
                CurrentState = CharacterPhysicsState.Standing;
            }
            else if (Mathf.Abs(_velocity.x) > 0 && _velocity.y == 0)
            {
                CurrentState = CharacterPhysicsState.Walking;
            }

            if (previousState != CurrentState)
            {
                NotifyStateChanged(previousState, CurrentState);
            }
        }

        private void NotifyStateChanged(CharacterPhysicsState previous, CharacterPhysicsState current)
        {
            if (OnPhysicsStateChanged != null)
            {
                OnPhysicsStateChanged(this, new CharacterPhysicsEventArgs(previous, current));
            }
        }

        private void NotifyVerticalRaycastHit(RaycastHit hit)
        {
            if (OnVerticalRaycastHit != null)
            {
                OnVerticalRaycastHit(this, new RaycastHitEventArgs(hit));
            }
        }

        private void NotifyHorizontalRaycastHits(RaycastHit feetHit, RaycastHit bodyHit, RaycastHit headHit)
        {
            if (OnHorizontalRaycastHit != null)
            {
                OnHorizontalRaycastHit(this, new MultipleHorizontalRaycastHitsEventArgs(feetHit, bodyHit, headHit));
            }
        }

        private void WalkDamp()
        {
        }

        private void WalkCollision()
        {
            RaycastHit feetHit, bodyHit, headHit;
            // Rays are cast only while moving horizontally, along the facing direction kept by
            // Walk.
            if (Mathf.Abs(_velocity.x) > 0 && HorizontalRaycasts(_currentDirection, out feetHit, out bodyHit, out headHit))
            {
                // hit world bottom / leaving world
                if ((feetHit.collider != null && !feetHit.collider.isTrigger) || feetHit.collider == null)
                {
                    _velocity.x = 0;
                    NotifyHorizontalRaycastHits(feetHit, bodyHit, headHit);
                }
            }
        }

        private void JumpCollision()
        {
            if (_velocity.y > 0)
            {
                // Three rays go upward from the top edge, at min.x plus 0, 1 and 2 half-widths
                // (left, centre and right); the first hit within 0.32 ends the rise.
                for (int i = 0; i < 3; i++)
                {
                    Vector3 rayPos = new Vector3(_collider.bounds.min.x + _collider.bounds.extents.x * i,
                        _collider.bounds.max.y, transform.position.z);

                    RaycastHit hit;
                    if (Physics.Raycast(new Ray(rayPos, Vector3.up), out hit, 0.32f, TilesLayer))
                    {
                        _velocity.y = 0;
                        NotifyVerticalRaycastHit(hit);
                        break;
                    }
                }
            }
        }

        private bool HorizontalRaycasts(HorizontalDirection horizontalDirection, out RaycastHit feetHit,
            out RaycastHit bodyHit, out RaycastHit headHit)
        {
            // All three rays start at the collider's front edge, at its bottom, top and middle, at
            // z 0, and each reaches 0.1 times the time scale.
            Ray feetRay = new Ray(
                new Vector3(transform.position.x + _collider.bounds.extents.x * (int)horizontalDirection,
                            transform.position.y - _collider.bounds.extents.y,
                            0),
                new Vector3((int)horizontalDirection, 0, 0));

            Ray headRay = new Ray(
                new Vector3(transform.position.x + _collider.bounds.extents.x * (int)horizontalDirection,
                            transform.position.y + _collider.bounds.extents.y,
                            0),
                new Vector3((int)horizontalDirection, 0, 0));

            Ray bodyRay = new Ray(
                new Vector3(transform.position.x + _collider.bounds.extents.x * (int)horizontalDirection,
                            transform.position.y,
                            0),
                new Vector3((int)horizontalDirection, 0, 0));

            bool feetSide = Physics.Raycast(feetRay, out feetHit, 0.1f * Time.timeScale, TilesLayer);
            bool headSide = Physics.Raycast(headRay, out headHit, 0.1f * Time.timeScale, TilesLayer);
            bool bodySide = Physics.Raycast(bodyRay, out bodyHit, 0.1f * Time.timeScale, TilesLayer);

            // Returns true if any ray hit; each out parameter still holds its own ray's result.
            return feetSide || headSide || bodySide;
        }

        private void CalculateGravity()
        {
            // Gravity is divided by the time scale while the probe length is multiplied by it. At
            // scale 1, velocity drops by 0.3 per step and the probes reach 0.5.
            _velocity.y -= _gravityForce / Time.timeScale;
            bool grounded = false;

            for (int i = 0; i < 3; i++)
            {
                Vector3 rayPos = new Vector3(_collider.bounds.min.x + _collider.bounds.extents.x * i,
                    _collider.bounds.min.y, transform.position.z);

                RaycastHit hit;
                if (Physics.Raycast(new Ray(rayPos, Vector3.down), out hit, (_gravityForce + 0.2f) * Time.timeScale,
                        TilesLayer))
                {
                    if (!hit.collider.isTrigger)
                    {
                        Tile tile = hit.collider.GetComponent<Tile>();

                        // A tile whose IsMoving is set only zeroes vertical speed and counts as
                        // ground, with no snapping.
                        if (tile != null && tile.IsMoving)
                        {
                            _velocity.y = 0;
                            grounded = true;
                            break;
                        }

                        // calculate the distance between the raycast position and the ground
                        float distance = Vector3.Distance(rayPos, hit.point);

                        // move back character
                        if (_velocity.y < 0.15f)
                        {
                            transform.Translate(new Vector3(0, -distance + _skin, 0));
                            _velocity.y = 0;
                            if (_isJumping)
                            {
                                _isJumping = false;
                            }

                            // Landing is reported directly here because SetState never produces
                            // it.
                            if (CurrentState == CharacterPhysicsState.Falling ||
                                CurrentState == CharacterPhysicsState.Rising)
                            {
                                CharacterPhysicsState previousState = CurrentState;
                                CurrentState = CharacterPhysicsState.Landing;
                                NotifyStateChanged(previousState, CurrentState);
                            }
                        }

                        // The vertical hit event fires only on the step in which the character
                        // becomes grounded.
                        if (!_isGrounded && _velocity.y < 0.15f)
                        {
                            NotifyVerticalRaycastHit(hit);
                        }

                        // The first solid hit decides; a trigger hit lets the next ray try.
                        grounded = _velocity.y < 0.15f;
                        break;
                    }
                }
                else
                {
                    grounded = false;
                }
            }

            _isGrounded = grounded;
        }
    }
}
