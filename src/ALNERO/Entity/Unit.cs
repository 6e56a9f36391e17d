/*
 * Base for moving characters with hit points, a state derived from them, and an animated model
 * that is swapped for a physics ragdoll on death. Initiate runs once to cache components and
 * record the ragdoll's rest pose, and InitStats resets health and physics. OnSpawned
 * re-initialises a reused instance by restarting the aura pulse, restoring the ragdoll pose and
 * setting footstep emission. While the unit is not Dead, FixedUpdate turns it toward the angle
 * given to SetDesiredEulerRotationAngleY and applies MoveSpeed to the animator. Collisions with
 * other units reach HandleImpact, which lowers HP and calls Die once no HP is left.
 */
using System.Collections;
using ALNERO.Utilities;
using UnityEngine;

namespace ALNERO.Entity
{
    public class Unit : MonoBehaviour
    {
        [Tooltip("Animator play speed multiplier")]
        public float MoveSpeed;
        public float MaxTurnSpeed;
        public float InvulnerabilityTime;
        public bool Vulnerable;
        
        [SerializeField]
        private int _maxHP;
        protected int _hp;

        [Header("Минимальное кол-во HP для каждого из состояний UnitState")]
        [SerializeField]
        protected int[] _stateHpValues;
        protected UnitState _state;
        protected Animator _unitAnimator;
        protected Collider _unitCollider;
        protected Rigidbody _unitRigidbody;

        private float _desiredAngle;

        [SerializeField] protected GameObject _nonRagdollContainer;
        protected Transform[] _nonRagdollTransforms;
        
        [SerializeField] protected GameObject _ragdollContainer;
        protected Transform[] _ragdollTransforms;
        protected Collider[] _ragdollColliders;

        protected Vector3[] _initRagdollPositionsLocal;
        protected Quaternion[] _initRagdollRotationsLocal;

        protected AudioSource _audioSource;
        [SerializeField] protected AudioClip _deathSound;

        protected bool _inited;
        
        public bool SoundOn = true;

        [SerializeField] protected ParticleSystem[] _footStepParticles;
        [SerializeField] protected ParticleSystem _auraFX;

        protected bool _canTurn = true;

        public enum UnitState { Dead, AlmostDead, Injured, Healthy }
        public delegate void OnStateChanged(Unit sender, UnitState newState);
        
        public int HP
        {
            get { return _hp; }
            protected set
            {
                // Every HP write recomputes State, and the State setter raises StateChanged even
                // when the state is unchanged.
                _hp = value;
                State = GetAccordingState(_hp);
            }
        }
        
        public UnitState State
        {
            get { return _state; }
            private set
            {
                _state = value;

                if (StateChanged != null)
                {
                    StateChanged(this, State);
                }
            }
        }

        public virtual event OnStateChanged StateChanged;

        protected virtual void Awake()
        {
            Initiate();
        }

        public virtual void Initiate()
        {
            // Awake and OnSpawned both call this, and the flag makes everything below run only
            // once per instance.
            if (_inited) return;

            InitStats();
            
            _nonRagdollTransforms = _nonRagdollContainer.GetComponentsInChildren<Transform>(true);
            // The two hierarchies, inactive children included, are paired by index in SyncRagdoll,
            // so they need the same structure and order.
            _ragdollTransforms = _ragdollContainer.GetComponentsInChildren<Transform>(true);
            _ragdollColliders = _ragdollContainer.GetComponentsInChildren<Collider>(true);
            _audioSource = GetComponent<AudioSource>();

            _inited = true;
            
            // The rest pose is recorded here so that ResetRagdoll can undo a previous death's
            // physics movement when the instance is spawned again.
            _initRagdollPositionsLocal = new Vector3[_ragdollTransforms.Length];
            _initRagdollRotationsLocal = new Quaternion[_ragdollTransforms.Length];

            for (int c = 0; c < _ragdollTransforms.Length; c++)
            {
                _initRagdollPositionsLocal[c] = _ragdollTransforms[c].localPosition;
                _initRagdollRotationsLocal[c] = _ragdollTransforms[c].localRotation;
            }
        }
        
        public virtual void OnSpawned()
        {
            Initiate();
            
            StartCoroutine(ControlLightPulse());
            ResetRagdoll();
            UpdateEffectsRate(true);
        }
        
        /// <summary>
        /// Does nothing for a unit that is already Dead. Otherwise health is zeroed and the unit
        /// dies where it stands, whatever Vulnerable says.
        /// </summary>
        public void Kill()
        {
            if (State != UnitState.Dead)
            {
                HP = 0;
                Vulnerable = false;
                Die(transform.position);
            }
        }

        private IEnumerator ControlLightPulse()
        {
            // Runs until the unit dies and re-reads State every frame. Healthy leaves the aura
            // color as it is, Injured sets its alpha to 0.25, and AlmostDead sets it to 0.1.
            while (State != UnitState.Dead)
            {
                var auraColor = _auraFX.startColor;
                switch (State)
                {
                    case UnitState.Healthy:
                        yield return new WaitForEndOfFrame();
                        continue;
                    case UnitState.Injured:
                        auraColor.a = 0.25f;
                        break;
                    case UnitState.AlmostDead:
                        auraColor.a = 0.1f;
                        break;
                }

                _auraFX.startColor = auraColor;
                yield return new WaitForEndOfFrame();
            }
        }

        private void FixedUpdate()
        {
            switch (State)
            {
                case UnitState.Dead:
                    break;
                // Every state except Dead both turns and moves, and turning happens only while
                // _canTurn is set.
                default:
                    if(_canTurn)  Turn();
                    Move();
                    break;
            }
        }

        protected virtual void Move()
        {
            _unitAnimator.speed = MoveSpeed;
        }

        private void UpdateEffectsRate(bool setDelay = false)
        {
            // Example: MoveSpeed 2 gives an interval of 0.18 s and an emission rate of 1 / 0.18 /
            // 2 ≈ 2.78 particles per second. When setDelay is true, only the first system gets
            // that interval as its start delay.
            var animInterval = 0.09f * MoveSpeed;
            
            for (int c = 0; c < _footStepParticles.Length; c++)
            {
                var emissionModule = _footStepParticles[c].emission;
                emissionModule.rate = new ParticleSystem.MinMaxCurve(1f / animInterval / 2f);
                if (setDelay && c == 0)
                {
                    _footStepParticles[c].startDelay = animInterval;
                }
            }
        }

        protected virtual void Turn()
        {
            var curRot = transform.rotation.eulerAngles.y;
            // Within half a degree of the target no turn is made. Otherwise the unit turns up to
            // MaxTurnSpeed * fixedDeltaTime degrees per step along the shorter way, for example
            // 7.2 degrees at 360 deg/s with a 0.02 s step.
            if (Mathf.Abs(curRot - _desiredAngle) > 0.5f)
            {   
                curRot = Mathf.MoveTowardsAngle(curRot, _desiredAngle, MaxTurnSpeed * Time.fixedDeltaTime);
                transform.rotation = Quaternion.Euler(new Vector3(0, curRot, 0));
            }
        }

        private UnitState GetAccordingState(int hp)
        {
            // Scans thresholds from the highest index down and returns the first state whose
            // minimum the hp reaches. With {0, 1, 2, 3}, hp 2 fails 3 and matches 2, giving
            // Injured. Hp below every threshold gives Dead.
            for (int c = _stateHpValues.Length - 1; c >= 0; c--)
            {
                if (hp >= _stateHpValues[c])
                {
                    return (UnitState) c;
                }
            }
            
            return UnitState.Dead;
        }

        public void SetDesiredEulerRotationAngleY(float angle)
        {
            _desiredAngle = angle;
        }

        public virtual void InitStats()
        {
            // Set through the property so that State and StateChanged follow the refill.
            HP = _maxHP;
            Vulnerable = true;
            _canTurn = true;

            if (_unitAnimator == null)
            {
                _unitAnimator = GetComponent<Animator>();
            }

            _unitAnimator.enabled = true;

            if (_unitCollider == null)
            {
                _unitCollider = GetComponent<Collider>();
            }

            _unitCollider.isTrigger = false;

            if (_unitRigidbody == null)
            {
                _unitRigidbody = GetComponent<Rigidbody>();
            }
            
            // Keeps the living unit upright and at its height: no tipping around X or Z, and no
            // vertical movement.
            _unitRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
            
            _nonRagdollContainer.SetActive(true);
            // The animated model is shown and the ragdoll hidden until Die swaps them.
            _ragdollContainer.SetActive(false);
        }

        public virtual void HandleImpact(Unit other, Collision collision)
        {
            if (Vulnerable)
            {   
                HP--;
                // A survivor becomes vulnerable again after InvulnerabilityTime. A killing hit
                // needs a collision with at least one contact, whose point becomes the death
                // position.
                Vulnerable = false;

                if (HP > 0)
                {
                    CommonUtils.InvokeInTime(() =>
                    {
                        Vulnerable = true;
                    }, this, InvulnerabilityTime);
                }
                else if (_hp <= 0)
                {
                    Die(collision.contacts[0].point);
                }
            }
        }

        protected virtual void Die(Vector3 collisionPos)
        {
            if (SoundOn)
                _audioSource.PlayOneShot(_deathSound);
            
            _unitAnimator.enabled = false;
            // Position is frozen on all axes as well, so the root body stays in place while the
            // ragdoll's own bodies take the force.
            _unitRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePosition;
            ActivateRagdoll(collisionPos);
            DeactivateFootsteps();
        }

        protected void ResetRagdoll()
        {
            for (int c = 0; c < _ragdollTransforms.Length; c++)
            {
                _ragdollTransforms[c].localPosition = _initRagdollPositionsLocal[c];
                _ragdollTransforms[c].localRotation = _initRagdollRotationsLocal[c];
            }
        }
        
        protected void ActivateRagdoll(Vector3 collisionPos)
        {
            _unitCollider.isTrigger = true;
            _nonRagdollContainer.SetActive(false);
            // The container is activated before its Rigidbodies are collected, because
            // GetComponentsInChildren without includeInactive skips inactive objects.
            _ragdollContainer.SetActive(true);
            SyncRagdoll();
            
            Rigidbody[] ragdollControllers = _ragdollContainer.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rb in ragdollControllers)
            {
                // Each ragdoll body gets an impulse of strength 5 from the collision point within
                // radius 10, with no upward modifier.
                rb.AddExplosionForce(5f, collisionPos, 10f, 0f, ForceMode.Impulse);
            }
        }

        protected void SyncRagdoll()
        {
            // Copies the world pose from the animated model to the ragdoll, bone by bone, pairing
            // them by index.
            for (int c = 0; c < _ragdollTransforms.Length; c++)
            {
                _ragdollTransforms[c].position = _nonRagdollTransforms[c].position;
                _ragdollTransforms[c].rotation = _nonRagdollTransforms[c].rotation;
            }
        }

        protected virtual void DeactivateFootsteps()
        {
            for (int c = 0; c < _footStepParticles.Length; c++)
            {
                var emissionModule = _footStepParticles[c].emission;
                // Zero emission stops new footstep particles; UpdateEffectsRate sets a rate again
                // on the next spawn.
                emissionModule.rate = new ParticleSystem.MinMaxCurve(0);
            }
        }
        
        protected virtual void OnCollisionStay(Collision collision)
        {
            // Runs on every physics step of a contact, so a touching unit keeps calling
            // HandleImpact, which acts only while Vulnerable.
            Unit other = collision.collider.GetComponent<Unit>();
            if (other != null)
            {
                HandleImpact(other, collision);
            }
            else if (collision.collider.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                // Non-unit bodies on the Player layer are pushed away with 1.5 times the contact
                // impulse.
                Rigidbody pRB = collision.collider.GetComponent<Rigidbody>();
                if (pRB != null)
                {
                    pRB.AddForce(collision.impulse * 1.5f, ForceMode.Impulse);
                }
            }
        }
    }
}
