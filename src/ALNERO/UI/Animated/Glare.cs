/*
 * Sweeps a glare object across a masked area once, whenever the object is enabled or Animate is
 * called. Any sweep in progress is cancelled, so the glare always restarts from FromLocal.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALNERO.UI.Animated
{
    public class Glare : MonoBehaviour
    {
        [SerializeField]
        private Mask _mask = null;

        [SerializeField]
        private GameObject _glare = null;

        public Vector3 FromLocal;
        public Vector3 ToLocal;

        void OnEnable()
        {
            Animate();
        }

        public void Animate()
        {
            if (LeanTween.isTweening(_glare))
            {
                LeanTween.cancel(_glare);
            }

            // The mask is on only during the sweep. After the 1 s move, both the mask and the
            // glare are turned off.
            _mask.enabled = true;
            _glare.SetActive(true);

            _glare.transform.localPosition = FromLocal;
            LeanTween.moveLocal(_glare, ToLocal, 1f).
                setOnComplete(() => {
                    _mask.enabled = false;
                    _glare.SetActive(false);
                });
        }

    }
}
