/*
 * Player-controlled unit that adds a ball, a combo meter, timed speed boosts and timed
 * invulnerability to the Unit base. Trigger contacts with living enemies set a flag that
 * LateUpdate consumes each frame to fill or drain the combo timer, which drives ComboStateChanged
 * and the meter's fill and fade. SpeedUp and MakeInvulnerable each count their outstanding
 * CommonUtils.InvokeInTime timers, so overlapping calls end together at the last one.
 * FadeMaterials blinks the model through transparent materials during invulnerability. Death turns
 * the ball into a free physics body, and OnSpawned puts it back under its Animator.
 */
using System.Collections;
using ALNERO.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace ALNERO.Entity
{
    public class Player : Unit
    {
        public float ComboTime;
        public GameObject Ball;
        public Transform PlayerFollowObject;

        [SerializeField] private Material[] _playerMaterials;
        [SerializeField] private Material[] _transparentMaterials;
        [SerializeField] private Renderer _playerRenderer;
        [SerializeField] private Renderer _playerHeadRenderer;
        [SerializeField] private Material[] _headMaterials;
        [SerializeField] private Material[] _transparentHeadMaterials;
        [SerializeField] private AudioClip _afterDeathSound;
        
        private bool _atLeastOneEnemyInRadius;
        private float _comboTimer;
        [SerializeField] private CanvasGroup _comboCanvas;
        [SerializeField] private Image _comboDisplayer;
        private Vector3 _initBallLocalPos;
        private ParticleSystem _smokeEffect;
        private ParticleSystem _blueAura;
        private int _invulnTimers;
        private int _speedUpTimers;
        private float _speedBeforeBoost;
        private bool _freezeCombo;

        public event CommonDelegates.BoolArgEventHandler ComboStateChanged;

        public override void Initiate()
        {
            // The base Awake and OnSpawned both reach this override, so later calls return at once
            // instead of loading the effect prefabs a second time.
            if (_inited)
            {
                return;
            }
            
            base.Initiate();

            _initBallLocalPos = Ball.transform.localPosition;
            // Both effects are instantiated under the animated model's container, so they follow
            // it and are hidden with it when the ragdoll takes over.
            _smokeEffect = (Instantiate(Resources.Load("Prefabs/Effects/smoke"), _nonRagdollContainer.transform) as GameObject).GetComponent<ParticleSystem>();
            _blueAura = (Instantiate(Resources.Load("Prefabs/Effects/aura"), _nonRagdollContainer.transform) as GameObject).GetComponent<ParticleSystem>();
        }

        public override void OnSpawned()
        {
            base.OnSpawned();

            // After base.OnSpawned has restored the ragdoll's rest pose, the ragdoll is matched to
            // the animated model's current world pose.
            SyncRagdoll();
            Ball.transform.localPosition = _initBallLocalPos;
            Ball.GetComponent<Animator>().enabled = true;
            Ball.GetComponent<SphereCollider>().enabled = false;
            Rigidbody ballRB = Ball.GetComponent<Rigidbody>();
            // Removes the Rigidbody that Die adds to the ball, so the ball again follows its
            // Animator instead of physics.
            if(ballRB) Destroy(ballRB);
        }

        
        protected override void Die(Vector3 collisionPos)
        {
            base.Die(collisionPos);
            Ball.GetComponent<Animator>().enabled = false;
            Ball.GetComponent<SphereCollider>().enabled = true;
            // If AddComponent yields null, the Rigidbody already on the ball is used, and it still
            // gets an impulse of 10 along the player's facing.
            Rigidbody ballRB = Ball.AddComponent<Rigidbody>(); 
            if (ballRB == null)
                ballRB = Ball.GetComponent<Rigidbody>();
            
            ballRB.AddForce(transform.forward * 10f, ForceMode.Impulse);
            
            if(SoundOn) 
                _audioSource.PlayOneShot(_afterDeathSound);
        }

        public override void HandleImpact(Unit other, Collision collision)
        {
            if (Vulnerable)
            {
                // Unlike the base version, a surviving hit goes through MakeInvulnerable, so the
                // model also blinks and the hit is counted with any other invulnerability timers.
                HP--;

                if (HP > 0)
                {
                    MakeInvulnerable(InvulnerabilityTime);
                }
                else if (_hp <= 0)
                {
                    _unitCollider.isTrigger = true;
                    Vector3 colPoint = transform.position;
                    // Without a collision, the ragdoll's explosion force is centred on the
                    // player's own position.
                    if (collision != null)
                    {
                        colPoint = collision.contacts[0].point;
                    }
                    Die(colPoint);
                }
            }
        }
        
        /// <summary>
        /// Overlapping calls are not stacked. The speed from before the first boost comes back when
        /// the last outstanding timer ends, like MakeInvulnerable's.
        /// </summary>
        public void SpeedUp(float speed, float time)
        {
            _smokeEffect.Play();
            if (_speedUpTimers == 0)
                _speedBeforeBoost = MoveSpeed;
            _speedUpTimers++;
            MoveSpeed = speed;
            _unitAnimator.speed = 2;
            // The combo meter holds its value for the whole boost, because LateUpdate skips the
            // timer update while this is set.
            _freezeCombo = true;
            
            CommonUtils.InvokeInTime(() =>
            {
                _speedUpTimers--;
                if (_speedUpTimers > 0)
                    return;

                _freezeCombo = false;
                MoveSpeed = _speedBeforeBoost;
                _unitAnimator.speed = 1;
                _smokeEffect.Stop();
            }, this, time);
        }

        public void MakeInvulnerable(float time, bool effect = false)
        {
            if (effect)
            {
                // A longer particle lifetime thickens the aura; it drops back to 0.32 at time
                // minus 1.75 seconds, for example 3.25 s into a 5 s call.
                _blueAura.startLifetime = 0.75f;
                _blueAura.Play();
                
                CommonUtils.InvokeInTime(() =>
                {
                    _blueAura.startLifetime = 0.32f;
                }, this, time - 1.75f);
            }
            
            Vulnerable = false;
            // As a trigger the collider produces no collisions, so OnCollisionStay delivers no
            // impacts for the duration.
            _unitCollider.isTrigger = true;
            
            _invulnTimers++;
            CommonUtils.InvokeInTime(() =>
            {
                // The count drops after death too, so a revived player's own timer ends his
                // invulnerability; a dead player is left as he is.
                _invulnTimers--;

                if (State != UnitState.Dead)
                {
                    if (effect)
                    {
                        _blueAura.Stop();
                    }
                    
                    // Only the last outstanding timer restores vulnerability, so a short call
                    // cannot end a longer one that started earlier.
                    if (_invulnTimers == 0)
                    {
                        Vulnerable = true;
                        _unitCollider.isTrigger = false;
                    }
                }
            }, this, time);
            
            FadeMaterials(time);
        }

        private void FadeMaterials(float time)
        {
            // Running tweens on this object are cancelled so that a new blink starts from full
            // opacity; the tweens created below are the ones that put the normal materials back.
            if (LeanTween.isTweening(gameObject))
            {
                LeanTween.cancel(gameObject);
            }
 
            _playerRenderer.materials = _transparentMaterials;
            
            if (_playerHeadRenderer != null)
            {
                _playerHeadRenderer.materials = _transparentHeadMaterials;

                var completedHeads = 0;
                for (var c = 0; c < _transparentHeadMaterials.Length; c++)
                {
                    var processedMaterial = _transparentHeadMaterials[c];
                    // Each leg of the ping-pong takes time / 6 seconds, for example 0.5 s for time
                    // 3. The head's opaque materials return only after all of its tweens have
                    // completed.
                    LeanTween.value(gameObject, (value) => { processedMaterial.color = new Color(1, 1, 1, value); },
                        1f, 0f, time / 6f).setLoopPingPong(3).setOnComplete(() =>
                    {
                        completedHeads++;
                        if (completedHeads == _transparentHeadMaterials.Length)
                        {
                            _playerHeadRenderer.materials = _headMaterials;
                        }
                    });
                }
            }
            
            // Same blink for the body; completed counts finished tweens, so the opaque set is
            // restored once, after the last one.
            var completed = 0;
            for (var c = 0; c < _transparentMaterials.Length; c++)
            {
                var processedMaterial = _transparentMaterials[c];
                LeanTween.value(gameObject, (value) => { processedMaterial.color = new Color(1, 1, 1, value); },
                    1f, 0f, time / 6f).setLoopPingPong(3).setOnComplete(() =>
                {
                    completed++;
                    if (completed == _transparentMaterials.Length)
                    {
                        _playerRenderer.materials = _playerMaterials;
                    }
                });
            }
        }

        /// <summary>
        /// Called for each physics step that a collider stays in the trigger. Only a living Enemy
        /// sets the flag, and LateUpdate clears it after every use.
        /// </summary>
        private IEnumerator OnTriggerStay(Collider other)
        {
            Enemy enemyNear = other.GetComponent<Enemy>();
            if (enemyNear != null)
            {
                if (enemyNear.State != UnitState.Dead)
                {
                    _atLeastOneEnemyInRadius = true;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        private void LateUpdate()
        {
            if (!_freezeCombo)
            {
                if (_atLeastOneEnemyInRadius)
                {
                    // With ComboTime 4, an enemy kept in range fills the timer in 4 s; out of
                    // range it drains at half speed, so emptying it from full takes 8 s.
                    _comboTimer += Time.deltaTime;
                }
                else
                {
                    _comboTimer -= Time.deltaTime * 0.5f;
                }

                // At either end the timer is clamped and the matching ComboStateChanged value is
                // raised. While an enemy stays in range, true is raised again every frame, because
                // the timer keeps crossing ComboTime.
                if (_comboTimer >= ComboTime)
                {
                    if (ComboStateChanged != null)
                    {
                        ComboStateChanged.Invoke(true);
                    }

                    _comboTimer = ComboTime;
                }
                else if (_comboTimer <= 0)
                {
                    if (ComboStateChanged != null)
                    {
                        ComboStateChanged.Invoke(false);
                    }

                    _comboTimer = 0;
                }
            }
            
            // Fill is the timer's share of ComboTime, for example 2 / 4 = 0.5. The rotation is
            // reset each frame so the displayer keeps the same world orientation however the
            // player turns.
            _comboDisplayer.fillAmount = 1f / ComboTime * _comboTimer;
            _comboDisplayer.transform.rotation = Quaternion.Euler(90, 0, 0);

            _atLeastOneEnemyInRadius = false;

            if (_comboDisplayer.fillAmount > 0)
            {
                // The canvas fades in or out over 0.5 s. A fade starts only while no tween runs on
                // the canvas, so calling this every frame does not restart it.
                if (_comboCanvas.alpha < 1 && !LeanTween.isTweening(_comboCanvas.gameObject))
                {
                    LeanTween.alphaCanvas(_comboCanvas, 1, 0.5f).setEaseInOutCubic();
                }
            }
            else
            {
                if (_comboCanvas.alpha > 0 && !LeanTween.isTweening(_comboCanvas.gameObject))
                {
                    LeanTween.alphaCanvas(_comboCanvas, 0, 0.5f).setEaseInOutCubic();
                }
            }
        }
    }
}
