/*
 * Runs a 2D platformer character as a MonoBehaviour. Awake caches components and registers one
 * state object per ECharacterState in a GenericStateMachine, each built with this Player so it can
 * reach the public movement and physics helpers. Every Update counts down damage immunity, fires a
 * buffered jump once grounded, ticks the state machine and turns the sprite toward horizontal
 * input; FixedUpdate ticks the machine's physics step. Jump, Dash and AttackRequest check flags in
 * the shared flagsSettings object and then switch state or set request flags. Coroutine handles
 * double as timers: a non-null handle means that jump delay, dash cooldown or attack cooldown is
 * still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AlriVia.Scripts.Gameplay;
using AlriVia.Scripts.Jam.Damageable;
using FSM;
using Managers;
using Player.Settings;
using Unity.Cinemachine;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Player
{
    /// <summary>
    /// TryTakeDamage is the IDamageable entry point; everything else is driven by Unity callbacks,
    /// the state objects and input callers.
    /// </summary>
    public class Player : MonoBehaviour, IDamageable
    {
        [Header("References")]
        [SerializeField]
        private PlayerReferencesSettings referencesSettings;
        [Header("Horizontal Movement")]
        [SerializeField]
        private PlayerHorizontalMovementSettings horizontalMovementSettings;
        [Header("Jumping")]
        [SerializeField]
        private PlayerJumpingSettings jumpingSettings;
        [Header("Load Next Jump")]
        [SerializeField]
        private PlayerLoadNextJumpSettings loadNextJumpSettings;
        [Header("Dashing")]
        [SerializeField]
        private PlayerDashingSettings dashingSettings;
        [Header("Parallax Long dash")]
        [SerializeField]
        private PlayerParallaxLongDashSettings parallaxLongDashSettings;
        [Header("Knockback On Damage")]
        [SerializeField]
        private PlayerKnockbackOnDamageSettings knockbackOnDamageSettings;
        [Header("Interactions")]
        [SerializeField]
        private PlayerInteractionsSettings interactionSettings;
        [Header("Attack Settings")]
        [SerializeField]
        private PlayerAttackSettings attackSettings;
        [Header("VFX")]
        [SerializeField]
        private PlayerVFXSettings vfxSettings;
        [Header("SFX")]
        [SerializeField]
        private PlayerSFXSettings sfxSettings;
        [Header("Flags")]
        [SerializeField]
        private PlayerFlagsSettings flagsSettings;
        /// <summary>
        /// Seconds of immunity after an accepted hit; TryTakeDamage copies this into
        /// invincibilityTimeRemaining and Update counts that down.
        /// </summary>
        [Header("InvibilityTime")] 
        [SerializeField] private float invincibilityTime = 0.5f;
        
        /// <summary>
        /// Replaced in Start by the BubblePower on this GameObject; it holds the health
        /// TryTakeDamage checks and fires the special attack.
        /// </summary>
        public BubblePower bubblePower;
        /// <summary>
        /// Cleared by TryTakeDamage on a fatal hit, and this class never sets it back to true.
        /// </summary>
        public bool IsAlive = true;
        /// <summary>
        /// Separate gate from flagsSettings.CanDash: this one is toggled from outside through
        /// DashAvailable, while CanDash follows the cooldown.
        /// </summary>
        private bool _dashAvailable = true;
        private OnomatopoeiaPower OnomatopeiaPower;
        /// <summary>
        /// Time left before hits land again; it can dip slightly below zero, which is harmless
        /// because checks use greater than zero.
        /// </summary>
        private float invincibilityTimeRemaining = 0f;
       
        /// <summary>
        /// PlayRandomSuonoPassi picks from this list, so it needs at least one clip or the index
        /// throws.
        /// </summary>
        [SerializeField] private List<AudioClip> audioPassi;
        
        [HideInInspector]
        public Vector2 LastDirection;
        /// <summary>
        /// Set to DashingSpeed when a dash starts and reset to zero in Start.
        /// </summary>
        [HideInInspector]
        public float CurrentDashingSpeed;
        [HideInInspector]
        public bool DirectionInterruptedOnDash;

        /// <summary>
        /// Buffered jump: TryPrepareJump sets it when a press comes just before landing, and Update
        /// consumes it on the first grounded frame.
        /// </summary>
        private bool _prepearedJump;
        private bool _doubleJumpAvailable;
        private bool _swordAvailable;
        /// <summary>
        /// Cached result of the last GroundCheck; Jump, TryGoDown and Update read this value, so it
        /// is only as fresh as that call.
        /// </summary>
        private bool _isGrounded;
        private bool _isDying;
        /// <summary>
        /// Upward push budget: loaded with VerticalSpeed when a jump starts, drained by each
        /// VerticalAcceleration call and zeroed by CancelJump.
        /// </summary>
        private float _currentVerticalSpeed;
        private Collider2D _polygonCollider;
        private Checkpoint _currentCheckpoint;
        private Animator _animator;
        private Rigidbody2D _rigidbody;
        private SpriteRenderer _spriteRenderer;
        private EDirection _facingDirection;
        private Vector2 _direction;
        /// <summary>
        /// Spawn position from Awake, used by ResetPlayerPosition when there is no checkpoint.
        /// </summary>
        private Vector3 _firstPosition;
        private Camera _camera;
        /// <summary>
        /// Each of these four handles is non-null only while its coroutine runs; Jump, Dash and the
        /// attack methods read that as "still busy".
        /// </summary>
        private Coroutine _coolDownDashRoutine;
        private Coroutine _delayJumpCoroutine;
        private Coroutine _attackSimpleCoolDownCoroutine;
        private Coroutine _attackSpecialCoolDownCoroutine;

        public GenericStateMachine<ECharacterState> StateMachine = new GenericStateMachine<ECharacterState>();

        public Checkpoint CurrentCheckpoint => _currentCheckpoint;
        public bool DoubleJumpAvailable { get => _doubleJumpAvailable; set => _doubleJumpAvailable = value; }
        public bool DashAvailable { get => _dashAvailable; set => _dashAvailable = value; }
        public Collider2D Collider => _polygonCollider;
        public PlayerReferencesSettings PlayerReferencesSettings => referencesSettings;
        public PlayerAttackSettings PlayerAttackSettings => attackSettings;
        public PlayerFlagsSettings PlayerFlagsSettings => flagsSettings;
        public PlayerSFXSettings PlayerSFXSettings => sfxSettings;
        public AudioSource AudioSource => sfxSettings.AudioSource;

        public bool IsDying { get => _isDying; set => _isDying = value; }
        public Rigidbody2D Rigidbody => _rigidbody;
        public Vector2 Velocity => _rigidbody.linearVelocity;
        public Vector2 Direction => _direction;
        public bool IsGrounded => _isGrounded;
        public EDirection FacingDirection { get => _facingDirection; set => _facingDirection = value; }
        public Vector2 KnockbackDirection => _knockbackDirection;
        /// <summary>
        /// Among the states registered in Awake, only Idle, Walking, DoubleJump, Landing,
        /// BubbleAttack and BubbleSpecial count as not busy.
        /// </summary>
        public bool IsBusy => StateMachine.CurrentStateType == ECharacterState.Dashing ||
                              StateMachine.CurrentStateType == ECharacterState.Interacting ||
                              StateMachine.CurrentStateType == ECharacterState.Dying ||
                              StateMachine.CurrentStateType == ECharacterState.LoadDash ||
                              StateMachine.CurrentStateType == ECharacterState.LoadJump ||
                              StateMachine.CurrentStateType == ECharacterState.DragAndDrop ||
                              StateMachine.CurrentStateType == ECharacterState.Falling ||
                              StateMachine.CurrentStateType == ECharacterState.Jumping ||
                              StateMachine.CurrentStateType == ECharacterState.Knockback ||
                              StateMachine.CurrentStateType == ECharacterState.LongDash;

        /// <summary>
        /// Runs before Start, so the state objects exist before anything can call SetState through
        /// the public methods.
        /// </summary>
        private void Awake()
        {
            _rigidbody = GetComponent<Rigidbody2D>();
            _firstPosition = transform.position;
            _animator = GetComponentInChildren<Animator>();
            _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            // Only a PolygonCollider2D counts; Kill and ResetPlayerPosition toggle this collider
            // to take the player out of and back into collisions.
            _polygonCollider = GetComponentInChildren<PolygonCollider2D>();
            _prepearedJump = false;

            StateMachine.RegisterState(ECharacterState.Idle, new IdleCharacterState(this));
            StateMachine.RegisterState(ECharacterState.Walking, new WalkingCharacterState(this));
            StateMachine.RegisterState(ECharacterState.LoadJump, new LoadJumpCharacterState(this));
            StateMachine.RegisterState(ECharacterState.Jumping, new JumpingCharacterState(this));
            // DoubleJump gets its own JumpingCharacterState instance, so it behaves like Jumping
            // but is a distinct state type for checks such as IsBusy.
            StateMachine.RegisterState(ECharacterState.DoubleJump, new JumpingCharacterState(this));
            // The float settings here and in the next few calls are passed by value when Awake
            // runs.
            StateMachine.RegisterState(ECharacterState.Falling, new FallingCharacterState(this, jumpingSettings.CoyoteTimeFalling, jumpingSettings.CoyoteTimeDoubleJump));
            StateMachine.RegisterState(ECharacterState.Landing, new LandedCharacterState(this));
            StateMachine.RegisterState(ECharacterState.Dying, new DyingPlayerState(this));
            StateMachine.RegisterState(ECharacterState.Dashing, new DashingCharacterState(this, dashingSettings.DashingTime));
            StateMachine.RegisterState(ECharacterState.LoadDash, new LoadDashCharacterState(this, dashingSettings.DashingDelay));
            StateMachine.RegisterState(ECharacterState.Knockback, new KnockbackPlayerState(this, knockbackOnDamageSettings.KnockbackDuration, knockbackOnDamageSettings.KnockbackPower));
            StateMachine.RegisterState(ECharacterState.BubbleAttack, new BubbleAttackSimpleCharacterState(this));
            StateMachine.RegisterState(ECharacterState.BubbleSpecial, new BubbleAttackSpecialCharacterState(this));
           

            // Must come after registration, since SetState looks up a registered state.
            StateMachine.SetState(ECharacterState.Idle);

            // Keeps the combo window at least as long as the simple-attack animation: with 0.2 and
            // 0.4 configured, the window becomes 0.4.
            if (PlayerAttackSettings.TimeForConcatenatedAttack < PlayerAttackSettings.TimeAnimationSimpleAttack)
            {
                Debug.LogWarning("ATTENTION: in attack settings, TimeForConcatenatedAttack setting is less than TimeAnimationSimpleAttack. This means that her is no secondary attack. Value is set back to TimeAnimationSimpleAttack");
                PlayerAttackSettings.TimeForConcatenatedAttack = PlayerAttackSettings.TimeAnimationSimpleAttack;
            }
        }

        private void Start()
        {
            // flagsSettings is a serialized object that outlives play sessions in the editor, so
            // Start resets the flags that movement relies on.
            flagsSettings.IsDoubleJumping = false;
            CurrentDashingSpeed = 0f;
            flagsSettings.CanDash = true;
            // GroundCheck also updates _isGrounded, so the first Update already knows whether the
            // player starts on the ground.
            flagsSettings.IsFalling = !GroundCheck();
            _camera = Camera.main;
            _facingDirection = EDirection.Right;
            bubblePower = GetComponent<BubblePower>();
            OnomatopeiaPower = GetComponent<OnomatopoeiaPower>();
        }

        private void Update()
        {
            // Jumps as soon as the buffered press meets ground, ahead of this frame's state
            // update.
            if (_prepearedJump && _isGrounded)
            {
                LoadedNextJump();
            }
            
            
            if (invincibilityTimeRemaining > 0f)
            {
                invincibilityTimeRemaining -= Time.deltaTime;
            }
            StateMachine.OnUpdate();


            // Facing follows horizontal input except while dashing, so a dash keeps the direction
            // DashHorizontalAcceleration pushes toward, and zero input keeps the last facing.
            // StartRotation is restarted every frame _direction.x is non-zero, and each restart
            // covers dt/0.2 of the remaining angle in its first step, so the turn eases in: at 60
            // fps a turn from 180 to 0 reaches about 165 after one frame, then about 151.
            if (!flagsSettings.IsDashing)
            {
                if (_direction.x > 0f)
                {
                    _facingDirection = EDirection.Right;
                    StartRotation(0f);
                }
                else if (_direction.x < 0f)
                {
                    _facingDirection = EDirection.Left;
                    StartRotation(180f);
                }
            }
        }

        Coroutine _rotationCoroutine;  // Coroutine per gestire la rotazione
        /// <summary>
        /// Only one turn may run at a time; stopping the old coroutine keeps two turns from writing
        /// the sprite rotation in the same frame.
        /// </summary>
        void StartRotation(float targetAngle)
        {
            if (_rotationCoroutine != null)
            {
                StopCoroutine(_rotationCoroutine);  // Fermiamo la rotazione precedente se necessaria
            }
            _rotationCoroutine = StartCoroutine(RotateSpriteOverTime(targetAngle));  // Avvia la rotazione
        }

        /// <summary>
        /// Rotates only the sprite renderer's transform around Y, so facing is visual and the
        /// Rigidbody2D is not rotated.
        /// </summary>
        IEnumerator RotateSpriteOverTime(float targetAngle)
        {
            float rotationDuration = 0.2f;  // Durata della rotazione
            float elapsedTime = 0f;         // Tempo trascorso

            float startAngle = _spriteRenderer.transform.localRotation.eulerAngles.y;  // Angolo di partenza

            // Rotazione progressiva nel tempo
            while (elapsedTime < rotationDuration)
            {
                elapsedTime += Time.deltaTime;  // Incremento nel tempo

                // Calcoliamo la nuova angolatura interpolando tra quella di partenza e quella di arrivo
                float t = (elapsedTime / rotationDuration);  // Fattore di progresso
                // On the last frame elapsedTime can pass rotationDuration, making t greater than
                // 1; Mathf.Lerp clamps t, and the snap after the loop fixes the exact end angle.
                float interpolatedAngle = Mathf.Lerp(startAngle, targetAngle, t);

                // Applichiamo la rotazione
                _spriteRenderer.transform.localRotation = Quaternion.Euler(0, interpolatedAngle, 0);

                // Aspettiamo il prossimo frame
                yield return null;
            }

            // Assicuriamoci che la rotazione finale venga applicata
            _spriteRenderer.transform.localRotation = Quaternion.Euler(0, targetAngle, 0);

            // Fine della coroutine, aggiorniamo lo stato
            _rotationCoroutine = null;
        }


        /// <summary>
        /// Forwards the physics tick so states can call the force helpers below, which scale by
        /// Time.fixedDeltaTime.
        /// </summary>
        private void FixedUpdate()
        {
            StateMachine.OnFixedUpdate();
        }

        public void SetTrigger(string trigger) => _animator.SetTrigger(trigger);

        public void SetBool(string id, bool value) => _animator.SetBool(id, value);

        public void UpdateMode(AnimatorUpdateMode updateMode) => _animator.updateMode = updateMode;

        /// <summary>
        /// Three cases: with no horizontal input it decelerates; above MaxSpeed plus
        /// OverMaxSpeedOffset it eases back to MaxSpeed without adding force; otherwise it adds
        /// clamped force and hard-clamps X to MaxSpeed. With MaxSpeed 5 and offset 1, an X of 7 is
        /// lerped toward 5, while 5.5 is cut to 5 at once.
        /// </summary>
        public void HorizontalAcceleration()
        {
            if (_direction.x == 0)
            {
                HorizontalDeceleration();
                return;
            }

            if (_rigidbody.linearVelocity.x > horizontalMovementSettings.MaxSpeed + horizontalMovementSettings.OverMaxSpeedOffset ||
                _rigidbody.linearVelocity.x < -horizontalMovementSettings.MaxSpeed - horizontalMovementSettings.OverMaxSpeedOffset)
            {
                // The target X keeps the sign of the current velocity; the lerp factor is clamped
                // to 1, so a large DecelerationOverMaxSpeed snaps straight to MaxSpeed.
                _rigidbody.linearVelocity = Vector2.Lerp(_rigidbody.linearVelocity, new Vector2(_rigidbody.linearVelocity.x > horizontalMovementSettings.MaxSpeed ? horizontalMovementSettings.MaxSpeed : -horizontalMovementSettings.MaxSpeed, _rigidbody.linearVelocity.y), horizontalMovementSettings.DecelerationOverMaxSpeed * Time.fixedDeltaTime);
                return;
            }
            _rigidbody.AddForce(new Vector2(Mathf.Clamp(horizontalMovementSettings.Acceleration * Time.fixedDeltaTime * _direction.x, -horizontalMovementSettings.MaxAcceleration, horizontalMovementSettings.MaxAcceleration), 0));
            _rigidbody.linearVelocity = new Vector2(Mathf.Clamp(_rigidbody.linearVelocity.x, -horizontalMovementSettings.MaxSpeed, horizontalMovementSettings.MaxSpeed), _rigidbody.linearVelocity.y);
        }

        /// <summary>
        /// X speeds at or above the threshold either way get the instant ReducerVelocity cut, then
        /// the lerp.
        /// </summary>
        public void HorizontalDeceleration()
        {
            // Leaves a body at rest alone, so Stop is not called again and _direction is kept.
            if (_rigidbody.linearVelocity.magnitude == 0)
                return;
            // The cut applies on every call while X stays at or above the threshold, not only on
            // the first.
            if (Math.Abs(_rigidbody.linearVelocity.x) >= horizontalMovementSettings.ReduceTooMuchVelocityDelta)
            {
                _rigidbody.linearVelocity = new Vector2(_rigidbody.linearVelocity.x * horizontalMovementSettings.ReducerVelocity, _rigidbody.linearVelocity.y);
            }
            // With X at -6, threshold 5 and ReducerVelocity 0.5, X drops to -3; then with
            // DecelerationGround 10 and a 0.02 fixed step the lerp factor is 0.2, giving -2.4.
            _rigidbody.linearVelocity = Vector2.Lerp(_rigidbody.linearVelocity, new Vector2(0, _rigidbody.linearVelocity.y), (flagsSettings.DecelerateAir ? horizontalMovementSettings.DecelerationAir : horizontalMovementSettings.DecelerationGround) * Time.fixedDeltaTime);
            // The stop threshold uses the full magnitude, Y included, so a falling player is not
            // stopped; when it does fire, Stop also zeroes Y velocity and _direction.
            if (_rigidbody.linearVelocity.magnitude <= horizontalMovementSettings.StopMovementAtMinimumMagnitude)
                Stop();
        }

        /// <summary>
        /// Each Move method overwrites only its own axis of _direction, so horizontal and vertical
        /// input can arrive from separate callers.
        /// </summary>
        public void MoveHorizontal(Vector2 newDirection)
        {
            _direction = new Vector2(newDirection.x, _direction.y);
        }
        public void MoveVertical(Vector2 newDirection)
        {
            _direction = new Vector2(_direction.x, newDirection.y);
        }
        /// <summary>
        /// Clears input as well as velocity, so HorizontalAcceleration will decelerate until new
        /// input arrives.
        /// </summary>
        public void Stop()
        {
            _rigidbody.linearVelocity = Vector2.zero;
            _direction = Vector2.zero;
        }
        /// <summary>
        /// Lift scales with _direction.y, so without vertical input no upward force is added, but
        /// the budget still drains.
        /// </summary>
        public void VerticalAcceleration()
        {
            _rigidbody.AddForce(new Vector2(_rigidbody.linearVelocity.x, _currentVerticalSpeed * Time.fixedDeltaTime * _direction.y));

            // The budget drops by VerticalSpeedDecelerator per call and stops at zero: 20 with a
            // decelerator of 2 is used up after 10 physics steps.
            _currentVerticalSpeed = Mathf.Clamp(_currentVerticalSpeed - jumpingSettings.VerticalSpeedDecelerator, 0f, _currentVerticalSpeed);
        }
        /// <summary>
        /// Casts a box 0.5 wide and GroundCheckDistance tall a further 0.1 down, and counts only
        /// hits below the pivot as ground.
        /// </summary>
        public bool GroundCheck()
        {
            // Without a pivot it returns false but leaves _isGrounded as it was.
            if (jumpingSettings.GroundCheckPivot == null)
            {
                Debug.LogError("Ground Check Pivot is not set!");
                return false;
            }

            Vector2 origin = jumpingSettings.GroundCheckPivot.position;

            Vector2 size = new Vector2(0.5f, jumpingSettings.GroundCheckDistance); // Altezza specificata manualmente

            // Lancia il BoxCast
            RaycastHit2D[] hits = Physics2D.BoxCastAll(origin, size, 0f, Vector2.down, 0.1f, jumpingSettings.GroundCheckLayerMask);

            // No hits at all clears the grounded flag.
            if (hits.Length == 0)
            {
                _isGrounded = false;
                return _isGrounded;
            }
            foreach (RaycastHit2D raycastHit2D in hits)
            {
                if (raycastHit2D.point.y < jumpingSettings.GroundCheckPivot.position.y)
                {
                    _isGrounded = true;
                    // Landing while flagged as falling zeroes Y velocity, so the body does not
                    // keep sinking or bounce on the frame it touches down.
                    if(flagsSettings.IsFalling)
                        _rigidbody.linearVelocity = new Vector2(_rigidbody.linearVelocity.x, 0);
                    return _isGrounded;
                }
            }

            // Hits that are all at or above the pivot leave _isGrounded unchanged from the
            // previous check.
            return _isGrounded;
        }

        /// <summary>
        /// The stored handle makes Jump ignore presses until the delay ends, and lets CancelJump
        /// and Kill stop it.
        /// </summary>
        public void JumpImpulseCoroutined()
        {
            _delayJumpCoroutine = StartCoroutine(JumpImpulseDelayed());
        }

        /// <summary>
        /// After DelayJumpTime seconds it enters Jumping; the handle is cleared last, so Jump stays
        /// blocked for the whole wait.
        /// </summary>
        IEnumerator JumpImpulseDelayed()
        {
            yield return new WaitForSeconds(jumpingSettings.DelayJumpTime);
            StateMachine.SetState(ECharacterState.Jumping);
            _delayJumpCoroutine = null;
        }
        /// <summary>
        /// Vertical impulse depends on horizontal speed: with VerticalImpulse 10, max 3 and
        /// multiplier 1.2, an X speed of 4 gives 10, and an X speed of 2 gives 12.
        /// </summary>
        public void JumpImpulse()
        {
            _rigidbody.AddForce(new Vector2(_rigidbody.linearVelocity.x, Math.Abs(_rigidbody.linearVelocity.x)> max? jumpingSettings.VerticalImpulse : jumpingSettings.VerticalImpulse* multiplier), ForceMode2D.Impulse);
        }

        /// <summary>
        /// Checks run in this order: an airborne press near the ground is buffered; a pending
        /// delay, an active double jump or JumpAvailable being false blocks the press; then it
        /// picks a double jump, a jump from a fall that did not start with a jump, ignoring the
        /// press, or a grounded LoadJump.
        /// </summary>
        public void Jump()
        {
            // Buffering comes before the double-jump check, so a press within
            // GroundCheckDistanceLoadJump of the ground waits for landing instead of spending the
            // double jump.
            if (!_isGrounded && TryPrepareJump())
            {
                return;
            }
            if (_delayJumpCoroutine != null || flagsSettings.IsDoubleJumping || !flagsSettings.JumpAvailable)
                return;
            if (DoubleJumpAvailable && !flagsSettings.IsDoubleJumping && flagsSettings.WasJumping && !_isGrounded)
            {
                
                flagsSettings.IsDoubleJumping = true;
                // Zeroing Y velocity first makes the double jump the same height whether the
                // player was rising or falling.
                _rigidbody.linearVelocity = new Vector2(_rigidbody.linearVelocity.x, 0);
                _currentVerticalSpeed = jumpingSettings.VerticalSpeed;
                StateMachine.SetState(ECharacterState.DoubleJump);
            }
            else if (flagsSettings.IsFalling && !flagsSettings.WasJumping)
            {
                _rigidbody.linearVelocity = new Vector2(_rigidbody.linearVelocity.x, 0);
                _currentVerticalSpeed = jumpingSettings.VerticalSpeed;
                StateMachine.SetState(ECharacterState.Jumping);
            }
            else if (flagsSettings.IsJumping || flagsSettings.IsFalling)
            {
                return;
            }
            else
            {
                _currentVerticalSpeed = jumpingSettings.VerticalSpeed;
                // Repeated presses while loading do not restart the LoadJump state.
                if (StateMachine.CurrentStateType != ECharacterState.LoadJump)
                    StateMachine.SetState(ECharacterState.LoadJump);
            }
        }
        /// <summary>
        /// Horizontal speed above which JumpImpulse uses the plain VerticalImpulse instead of the
        /// multiplied one.
        /// </summary>
        [SerializeField]
        private float max;
        [SerializeField]
        private float multiplier;
        /// <summary>
        /// Probes straight down from the pivot up to GroundCheckDistanceLoadJump; unused slots in
        /// the ten-slot buffer have a null collider, which the filter skips, and the first hit
        /// below the pivot buffers the jump.
        /// </summary>
        public bool TryPrepareJump()
        {
            RaycastHit2D[] results = new RaycastHit2D[10];
            if (Physics2D.RaycastNonAlloc(jumpingSettings.GroundCheckPivot.position, -transform.up, results, loadNextJumpSettings.GroundCheckDistanceLoadJump, jumpingSettings.GroundCheckLayerMask) > 0)
            {
                foreach (var result in results.Where(x => x.collider != null && x.point.y < jumpingSettings.GroundCheckPivot.position.y))
                {
                    _prepearedJump = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The flag is cleared first so the buffered jump fires exactly once, and Y velocity is
        /// zeroed so the landing speed does not reduce the jump.
        /// </summary>
        void LoadedNextJump()
        {
            _prepearedJump = false;
            _rigidbody.linearVelocity = new Vector2(_rigidbody.linearVelocity.x, 0);
            _currentVerticalSpeed = jumpingSettings.VerticalSpeed;
            StateMachine.SetState(ECharacterState.Jumping);
        }

        /// <summary>
        /// Only sets the flag; this class never clears Landed.
        /// </summary>
        public void LandingComplete()
        {
            flagsSettings.Landed = true;
        }

        /// <summary>
        /// Zeroing the vertical budget ends any further lift from VerticalAcceleration; if the
        /// player was still loading, it moves to Jumping with that zero budget.
        /// </summary>
        public void CancelJump()
        {
            if (_delayJumpCoroutine != null)
            {
                StopCoroutine(_delayJumpCoroutine);
                _delayJumpCoroutine = null;
            }
            _currentVerticalSpeed = 0f;
            if (StateMachine.CurrentStateType == ECharacterState.LoadJump)
                StateMachine.SetState(ECharacterState.Jumping);
        }

        /// <summary>
        /// DashAvailable and an active dash block first. CanDash false with no cooldown coroutine
        /// means no cooldown was started, so the dash is allowed; a running cooldown blocks.
        /// CanDash then stays false until the cooldown coroutine, Start or Kill sets it back.
        /// </summary>
        public void Dash()
        {
            if (!DashAvailable || flagsSettings.IsDashing)
            {
                return;
            }
            if (!flagsSettings.CanDash)
            {
                if (_coolDownDashRoutine == null) {
                    flagsSettings.CanDash = true; 
                } else {
                    return;
                }
            }
            flagsSettings.CanDash = false;
            CurrentDashingSpeed = dashingSettings.DashingSpeed;
            StateMachine.SetState(ECharacterState.LoadDash);
        }

        /// <summary>
        /// Impulse toward the facing side, scaled per physics step: DashingSpeed 500 with a 0.02
        /// step pushes 10 units left when facing Left. It uses DashingSpeed, not
        /// CurrentDashingSpeed.
        /// </summary>
        internal void DashHorizontalAcceleration()
        {
            _rigidbody.AddForce(new Vector2(dashingSettings.DashingSpeed * Time.fixedDeltaTime * (_facingDirection == EDirection.Right ? 1 : -1), 0), ForceMode2D.Impulse);
        }

        public void CoolDownDash()
        {
            _coolDownDashRoutine = StartCoroutine(CoolDownDashCoroutine());
        }

        /// <summary>
        /// Restores CanDash after CoolDownDashTime seconds and clears the handle that Dash checks.
        /// </summary>
        IEnumerator CoolDownDashCoroutine()
        {
            yield return new WaitForSeconds(dashingSettings.CoolDownDashTime);
            flagsSettings.CanDash = true;
            _coolDownDashRoutine = null;
        }

        public void TryGoDown()
        {
            if (!_isGrounded) return;
            RaycastHit2D[] hitResults = Physics2D.BoxCastAll(jumpingSettings.GroundCheckPivot.position, Vector2.one, 0f, Vector2.down, jumpingSettings.GroundCheckDistance, jumpingSettings.GroundCheckLayerMask);
            if (hitResults.Length == 0)
                return;
            foreach (var result in hitResults.Where(x => x.collider != null))
            {

            }
        }
        
        /// <summary>
        /// Clears the flag that makes TryInteract return early.
        /// </summary>
        public void InteractComplete()
        {
            flagsSettings.Interacting = false;
        }
        public void TryInteract()
        {
            if (flagsSettings.Interacting) return;
            RaycastHit2D[] hitResults = Physics2D.CircleCastAll(transform.position - Vector3.up * 0.1f, interactionSettings.Radius, Vector2.up, interactionSettings.InteractionDistance, interactionSettings.InteractionLayerMask);
            if (hitResults.Length == 0)
                return;
            foreach (var result in hitResults.Where(x => x.collider != null))
            {
                Debug.Log("Could tyr Interact");
            }
        }

        public void EndLevelInteract()
        {
        }

        /// <summary>
        /// Rejects hits while dead, while immune, or with zero or negative damage. An accepted hit
        /// starts the immunity window even when it is fatal. A fatal hit marks the player dead and
        /// asks PlayerSpawner to respawn without knockback; any other accepted hit knocks back. It
        /// returns true for every accepted hit.
        /// </summary>
        public bool TryTakeDamage(int damage, Vector2 knockBack)
        {
            if (!this.IsAlive || invincibilityTimeRemaining > 0f || damage <= 0)
            {
                return false;
            }

            bubblePower.ModifyHealth(-damage);
            invincibilityTimeRemaining = this.invincibilityTime;
            
            // The fatal test is health at -1 or lower after ModifyHealth, read from bubblePower.
            if (bubblePower.CurrentHealth <= -1)
            {
                this.IsAlive = false;
                PlayerSpawner.Instance.RespawnPlayer();
            }
            else
            {
                KnockBack(knockBack.x, knockBack.y);
            }
            return true;
        }
        
        private Vector2 _knockbackDirection;
        /// <summary>
        /// The offset is added to every knockback: a hit of (3, 0) with an offset of (0, 2) gives
        /// (3, 2), which the state reads through KnockbackDirection.
        /// </summary>
        public void KnockBack(float xKnockback, float yKnockback)
        {
            _knockbackDirection = new Vector2(xKnockback, yKnockback) + knockbackOnDamageSettings.KnockbackModifierOffset;
            StateMachine.SetState(ECharacterState.Knockback);
        }

        /// <summary>
        /// Undoes Kill's Kinematic body and Dying state, but not its disabled collider, which
        /// ResetPlayerPosition turns back on, so reviving needs both calls.
        /// </summary>
        public void EnablePlayer()
        {
            IsDying = false;
            _rigidbody.bodyType = RigidbodyType2D.Dynamic;
            StateMachine.SetState(ECharacterState.Idle);
        }

        /// <summary>
        /// A checkpoint that is null or destroyed counts as none through Unity's object bool check,
        /// so the player returns to the Awake position.
        /// </summary>
        public void ResetPlayerPosition()
        {
            transform.position = _currentCheckpoint? _currentCheckpoint.transform.position : _firstPosition;
            _polygonCollider.enabled = true;
        }

        public void SetCheckpoint(Checkpoint checkpoint)
        {
            _currentCheckpoint = checkpoint;
            
        }

        /// <summary>
        /// Detaching from any parent keeps the body from moving with it while dead; making it
        /// Kinematic stops physics moving it during the Dying state.
        /// </summary>
        public void Kill()
        {
            transform.SetParent(null);

            _rigidbody.bodyType = RigidbodyType2D.Kinematic;
            StateMachine.SetState(ECharacterState.Dying);
            // Clears the dash and jump flags and any pending delayed jump, so no dash or jump
            // carries over after respawn; IsAlive is left unchanged.
            flagsSettings.CanDash = true;
            _spriteRenderer.flipX = false;
            _facingDirection = EDirection.Right;
            if (_delayJumpCoroutine != null)
            {
                StopCoroutine(_delayJumpCoroutine);
                _delayJumpCoroutine = null;
            }
            flagsSettings.IsDashing = false;
            flagsSettings.IsDoubleJumping = false;
            flagsSettings.IsJumping = false;
            _prepearedJump = false;
            _polygonCollider.enabled = false;
            // Requires at least one PlayerDeath clip, or the random index throws.
            PlaySoundEffect(GetRandomAudioClip(sfxSettings.PlayerDeath));
        }
        
        /// <summary>
        /// Hold asks for the special attack, and a tap asks for the simple one. Each request clears
        /// the other, but only when its own cooldown is idle; otherwise nothing changes.
        /// </summary>
        public void AttackRequest(bool hold)
        {
            if (hold && _attackSpecialCoolDownCoroutine == null)
            {
                flagsSettings.AttackSpecialRequest = true;
                flagsSettings.AttackSimpleRequest = false;
            }
            else if (!hold && _attackSimpleCoolDownCoroutine == null)
            {
                flagsSettings.AttackSimpleRequest = true;
                flagsSettings.AttackSpecialRequest = false;
            }
        }

        /// <summary>
        /// Does nothing while a cooldown runs, so repeated calls cannot push the cooldown back.
        /// </summary>
        public void AttackSimpleCoolDown()
        {
            if (_attackSimpleCoolDownCoroutine != null) {
                return;
            }
            _attackSimpleCoolDownCoroutine = StartCoroutine(AttackSimpleCoolDownCoroutine());
        }
        
        /// <summary>
        /// OnomatopeiaPower comes from GetComponent in Start, so this must not run before Start.
        /// </summary>
        public void AttackSimple()
        {
            OnomatopeiaPower.ShootOnomatopeia();
        }

        IEnumerator AttackSimpleCoolDownCoroutine()
        {
            yield return new WaitForSeconds(attackSettings.CoolDownSimpleAttack);
            _attackSimpleCoolDownCoroutine = null;
        }

        /// <summary>
        /// Mirrors AttackSimpleCoolDown, using CoolDownSpecialAttack for the wait.
        /// </summary>
        public void AttackSpecialCoolDown()
        {
            if (_attackSpecialCoolDownCoroutine != null) {
                return;
            }
            _attackSpecialCoolDownCoroutine = StartCoroutine(AttackSpecialCoolDownCoroutine());
        }

        /// <summary>
        /// bubblePower is fetched in Start, so this must not run before Start.
        /// </summary>
        public void AttackSpecial()
        {
            bubblePower.ShootBubble();
        }

        IEnumerator AttackSpecialCoolDownCoroutine()
        {
            yield return new WaitForSeconds(attackSettings.CoolDownSpecialAttack);
            _attackSpecialCoolDownCoroutine = null;
        }

        /// <summary>
        /// Camera-shake overloads on the Cinemachine impulse source: default velocity, default
        /// velocity scaled by force, or an explicit velocity.
        /// </summary>
        public void GenerateImpulse()
        {
            referencesSettings.ImpulseSource.GenerateImpulse();
        }
        public void GenerateImpulse(float force)
        {
            referencesSettings.ImpulseSource.GenerateImpulse(force);
        }
        public void GenerateImpulse(Vector3 velocity)
        {
            referencesSettings.ImpulseSource.GenerateImpulse(velocity);
        }
        public void WindEffect()
        {
            Debug.LogError("Could add vfx her");
        }
        public void SpawnJumpEffect()
        {
            Debug.Log("Could spawn land effect");
        }
        public void SpawnLandEffect()
        {
            Debug.Log("Could spawn land effect");
        }





        public void ActiveLight(bool active)
        {
            referencesSettings.LightObject.SetActive(active);
        }

        public void ActiveMask(bool active)
        {
            referencesSettings.MaskSpriteRenderer.gameObject.SetActive(active);
        }

        /// <summary>
        /// MainModule is a struct that writes through to the particle system, so setting loop on
        /// this local copy still changes the effect.
        /// </summary>
        public void SetWindEffectParticleLoop(bool looped)
        {
            ParticleSystem.MainModule main = referencesSettings.WindEffectParticle.main;
            main.loop = looped;
        }
        
        /// <summary>
        /// Integer Random.Range excludes its upper bound, so any index from 0 to Count - 1 can come
        /// back; an empty list throws.
        /// </summary>
        public AudioClip GetRandomAudioClip(List<AudioClip> audioClips)
        {
            return audioClips[Random.Range(0, audioClips.Count)];
        }

        /// <summary>
        /// Plays through the AudioManager singleton rather than the AudioSource exposed above.
        /// </summary>
        public void PlaySoundEffect(AudioClip clip)
        {
            AudioManager.instance.PlayAudioClip(clip);
        }
        
        public void PlayRandomSuonoPassi()
        {
            AudioManager.instance.PlayAudioClip(audioPassi[Random.Range(0, audioPassi.Count)]);
        }
    }
}
