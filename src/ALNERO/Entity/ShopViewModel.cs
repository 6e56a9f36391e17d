/*
 * Each frame while the object is active, feeds the attached Animator a fresh random integer
 * parameter.
 */
using UnityEngine;

namespace ALNERO.Entity
{
    public class ShopViewModel : MonoBehaviour
    {
        private Animator _animator;

        private void Start()
        {
            _animator = GetComponent<Animator>();
        }

        private void Update()
        {
            if (gameObject.activeInHierarchy)
            {
                // The integer overload of Range excludes its upper bound, so the value is 1 to 4.
                _animator.SetInteger("randomSeed", UnityEngine.Random.Range(1, 5));
            }
        }
    }
}
