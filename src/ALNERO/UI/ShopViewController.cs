/*
 * Lays the shop models out in a row along x, spaced _offset apart, with the selected model at x=0.
 * Stepping left or right slides every model by one _offset over 0.5 s. A new step is refused while
 * that slide is still running, and also at either end of the row.
 */
using UnityEngine;

namespace ALNERO.UI {
    public class ShopViewController : MonoBehaviour {

        public int SelectedIndex { get; private set; }

        public GameObject[] Models;
        [SerializeField]
        private float _offset = 2;

        public void Init(int currentSelectedIndex) {
            SelectedIndex = currentSelectedIndex;
            for (int i = 0; i < Models.Length; i++) {
                // Model i is placed at x = _offset * (selected - i). With _offset 2 and index 1
                // selected, models 0, 1 and 2 sit at 2, 0 and -2.
                Models[i].transform.localPosition = new Vector3(_offset * currentSelectedIndex - _offset * i, 0, 0);
            }
        }

        public bool MoveLeftIfPossible() {
            // Models[0] stands in for the whole row, since every model is tweened together.
            // Returns false, with no move, at index 0 or mid-slide.
            if (SelectedIndex > 0 && !LeanTween.isTweening(Models[0])) {
                for (int i = 0; i < Models.Length; i++) {
                    // Shifting every model by -_offset puts model SelectedIndex-1 at x=0, which
                    // matches the decrement below.
                    LeanTween.moveLocal(Models[i], Models[i].transform.localPosition - new Vector3(_offset, 0, 0), 0.5f);
                }
                SelectedIndex--;
                return true;
            }
            return false;
        }

        public bool MoveRightIfPossible() {
            // The same guard as MoveLeftIfPossible, bounded by the last index, so with three
            // models it stops at index 2.
            if (SelectedIndex < Models.Length - 1 && !LeanTween.isTweening(Models[0])) {
                for (int i = 0; i < Models.Length; i++) {
                    LeanTween.moveLocal(Models[i], Models[i].transform.localPosition + new Vector3(_offset, 0, 0), 0.5f);
                }
                SelectedIndex++;
                return true;
            }
            return false;
        }
    }
}
