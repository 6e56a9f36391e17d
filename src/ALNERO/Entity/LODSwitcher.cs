using UnityEngine;

namespace ALNERO.Entity
{
    /// <summary>
    /// Shows one detail level of a model. Levels are ordered best first, each with the fraction of
    /// the screen height from which it is used.
    /// </summary>
    public class LODSwitcher : MonoBehaviour
    {
        [SerializeField] private GameObject[] _levels;
        [SerializeField] private float[] _minScreenRelativeHeights;

        /// <summary>
        /// Shows the best level that the given fraction allows and hides the others; below every
        /// level all are hidden.
        /// </summary>
        public void SetBestLodFor(float screenRelativeHeight)
        {
            int best = -1;
            for (int i = 0; i < _levels.Length; i++)
            {
                if (best < 0 && screenRelativeHeight >= _minScreenRelativeHeights[i])
                {
                    best = i;
                }

                _levels[i].SetActive(i == best);
            }
        }
    }
}
