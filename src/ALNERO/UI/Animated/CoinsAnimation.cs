/*
 * Flies a group of coin images from one point to another while fading them out, then hides them
 * and calls back. Init collects the coin images under the container and records where each one
 * rests inside it. Init runs on Start and again from Animate, and its flag makes it run only once.
 * Each Animate call resets the coins to those rest positions, moves the container to the start
 * point and tweens each coin with a random delay.
 */
using UnityEngine;
using ALNERO.Utilities;
using UnityEngine.UI;


namespace ALNERO.UI.Animated
{
    public class CoinsAnimation : MonoBehaviour
    {
        [SerializeField]
        private Transform _container = null;

        private Image[] _coins;
        private Vector3[] _initLocalPositions;

        private bool _inited = false;

        void Start()
        {
            Init();
        }

        private void Init()
        {
            if (_inited)
            {
                return;
            }

            // Also collects images on inactive children, since the container is hidden right after
            // this.
            _coins = _container.GetComponentsInChildren<Image>(true);
            _initLocalPositions = new Vector3[_coins.Length];
            for (int i = 0; i < _coins.Length; i++)
            {
                _initLocalPositions[i] = _coins[i].transform.localPosition;
            }

            _container.gameObject.SetActive(false);
            _inited = true;
        }
        public void Animate(Vector3 from, Vector3 to, System.Action onComplete)
        {
            Init();

            float animTime = 1.5f;

            _container.gameObject.SetActive(true);
            _container.position = from;

            for(int i=0;i<_coins.Length;i++)
            {
                Image processedCoin = _coins[i];
                // Puts the coin back at its recorded offset so repeated animations start from the
                // same layout.
                processedCoin.transform.localPosition = _initLocalPositions[i];
                LeanTween.move(processedCoin.gameObject, to, animTime).
                    setEaseInBack().
                    setEaseOutCubic().
                    setDelay(Random.Range(0f, 0.5f));

                processedCoin.color = Color.white;
                // Color.white - Color.black is white with zero alpha, so the coin fades to
                // transparent over animTime.
                LeanTween.value(processedCoin.gameObject, (Color newCol) => { processedCoin.color = newCol; }, Color.white, Color.white - Color.black, animTime);
            }

            // Hides the container and calls onComplete animTime seconds after Animate was called,
            // not after the last coin arrives.
            CommonUtils.InvokeInTime(() => {

                _container.gameObject.SetActive(false);

                if (onComplete != null)
                {
                    onComplete();
                }
            }, this, animTime);            
        }
    }
}
