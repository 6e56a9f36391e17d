/*
 * Spins this object around its local back axis at RotationSpeed per second, but only while its
 * parent is active in the hierarchy.
 */
using UnityEngine;

namespace Sniper.Menu.CustomUI
{
    public class TransformRotater : MonoBehaviour
    {
        public float RotationSpeed;
        void Update()
        {
            // Requires a parent; the check reads the parent's GameObject directly.
            if (transform.parent.gameObject.activeInHierarchy)
            {
                transform.Rotate(Vector3.back * RotationSpeed * Time.deltaTime);
            }
        }
    }
}
