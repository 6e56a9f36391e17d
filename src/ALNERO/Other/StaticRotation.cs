/*
 * Forces a fixed world rotation every frame, which cancels out any rotation inherited from
 * parents.
 */
using UnityEngine;

namespace ALNERO.Other
{
    public class StaticRotation : MonoBehaviour
    {
        public Vector3 StaticRotationEuler;

        void Update()
        {
            transform.rotation = Quaternion.Euler(StaticRotationEuler);
        }
    }
}
