/*
 * Plays ambient stadium sounds: a crowd loop, random whistles and a notification. Each play method
 * does nothing while SoundOn is false. The crowd loop has its own source and a _playing guard.
 * Stop can cut it off at once or fade its volume out first, and either way the volume ends up
 * restored.
 */
using UnityEngine;

namespace ALNERO.Other
{
    public class SurroundingSoundsController : MonoBehaviour
    {
        private bool _soundOn = false;
        public bool SoundOn
        {
            get
            {
                return _soundOn;
            }
            set
            {
                _soundOn = value;
                // Turning sound off stops the crowd loop at once, with no fade.
                if (!_soundOn)
                {
                    Stop();
                }
            }
        }

        [SerializeField]
        private AudioClip _crowdEscalating = null;

        [SerializeField]
        private AudioClip[] _whistles = null;

        [SerializeField]
        private AudioClip _notification = null;

        [SerializeField]
        private AudioSource _source = null;

        [SerializeField]
        private AudioSource _oneShotSource = null;


        /// <summary>
        /// True from PlayCrowdLoop until the stop action runs. During a fade it stays true, so the
        /// loop cannot be restarted mid-fade.
        /// </summary>
        private bool _playing = false;
        /// <summary>
        /// Volume captured at Start, so the fade can be undone after each stop.
        /// </summary>
        private float _initSourceVolume;

        void Start()
        {
            _initSourceVolume = _source.volume;
        }

        public void PlayCrowdLoop()
        {
            if (!SoundOn)
            {
                return;
            }

            if (_playing)
            {
                return;
            }

            // Starts the source's own clip and layers the escalating crowd one-shot on the same
            // source.
            _source.Play();
            _source.PlayOneShot(_crowdEscalating);
            _playing = true;
        }

        public void PlayWhistle()
        {
            if (!SoundOn)
            {
                return;
            }

            // Picks a random whistle. Random.Range with int bounds excludes the upper bound, so
            // every index is valid and the array must be non-empty.
            _oneShotSource.PlayOneShot(_whistles[Random.Range(0, _whistles.Length)]);
        }

        public void PlayNotification()
        {
            if (!SoundOn)
            {
                return;
            }

            _oneShotSource.PlayOneShot(_notification);
        }

        public void Stop(bool fade = false)
        {
            if (_playing)
            {
                System.Action onStop = () =>
                {
                    _source.Stop();
                    _playing = false;
                    _source.volume = _initSourceVolume;
                };

                if (!fade)
                {
                    onStop();

                }
                else
                {
                    // Fades from the current volume to 0 over 2 seconds, then stops and restores
                    // the original volume.
                    LeanTween.value(gameObject, (value) => { _source.volume = value; }, _source.volume, 0f, 2f).setOnComplete(onStop);
                }
            }
        }
    }
}
