/*
 * Collectible that hides itself and plays its sound and effect when a player's capsule collider
 * enters its trigger, and announces this through PickedUp. It raises Disabled whenever it has no
 * Target or lies farther than DisposeDistance from it. Init must run before any pickup, because it
 * fetches the renderer and collider that the trigger handler switches off. Init is also what shows
 * the object again and restarts its aura.
 */
using UnityEngine;

namespace ALNERO.Entity
{
    public class Pickable : MonoBehaviour, ISpawnable
    {
        public int Value;
        public float DisposeDistance;
        [Range(0, 1)]public float RandomSpawnPosChance;
        public Player Target;
        public bool SoundOn;
        public PickableType Type;
        public bool DespawnAfterPickedUp;

        private AudioSource _audioSource;
        private Renderer _renderer;
        private Collider _collider;

        [SerializeField] protected ParticleSystem _pickedUpEffect;
        [SerializeField] protected ParticleSystem _aura;
        [SerializeField] protected AudioClip _pickedUpSound;

        public event OnPickableEvent PickedUp;
        public event OnPickableEvent Disabled;

        public delegate void OnPickableEvent(Pickable sender);

        protected void Start()
        {
            _audioSource = GetComponent<AudioSource>();
        }

        protected void OnTriggerEnter(Collider other)
        {
            // A pickup counts only for a CapsuleCollider that carries Player, and only while
            // something listens to PickedUp. With no subscriber the object stays visible and
            // active.
            if (other.GetComponent<Player>() != null && other is CapsuleCollider && PickedUp != null)
            {
                if (_aura != null)
                {
                    _aura.Stop();
                }

                // Listeners hear of the pickup before the object is hidden and its collider
                // disabled.
                TriggerPickedUp();
                _renderer.enabled = false;
                _collider.enabled = false;

                if (SoundOn && (_pickedUpSound != null))
                {
                    _audioSource.PlayOneShot(_pickedUpSound);
                }

                if (_pickedUpEffect != null)
                {
                    _pickedUpEffect.Play();
                }
            }
        }

        protected void TriggerPickedUp()
        {
            if (PickedUp != null)
            {
                PickedUp.Invoke(this);
            }
        }

        private void Disable()
        {
            if (Disabled != null) Disabled.Invoke(this);
        }

        public virtual void Init()
        {
            if (_renderer == null) _renderer = GetComponent<Renderer>();
            _renderer.enabled = true;
            if (_collider == null) _collider = GetComponent<Collider>();
            _collider.enabled = true;
            if (_aura != null) _aura.Play();
            
        }

        protected void Update()
        {
            // Checked every frame, so Disabled is raised again on each frame the condition holds,
            // until a listener deals with the object.
            if (Target != null)
            {
                if (Vector3.Distance(Target.transform.position, transform.position) > DisposeDistance)
                {
                    Disable();
                }
            }
            else
            {
                Disable();
            }
        }

        /// <summary>
        /// Returns the inspector value, kept in the 0 to 1 range by the Range attribute.
        /// </summary>
        public float GetRandomSpawnChance()
        {
            return RandomSpawnPosChance;
        }

        public enum PickableType
        {
            Bonus,
            Boots,
            Invulnerability,
            Card,
            PenaltyLine
        }
    }
}
