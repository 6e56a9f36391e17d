/*
 * Shows a score change as text that rises into place and fades out, then raises AnimationCompleted
 * with itself as sender.
 */
using ALNERO.UI.Animated;
using UnityEngine;


namespace ALNERO.UI.Animated
{
    public class FloatingText : MonoBehaviour
    {
        public delegate void OnAnimationCompleted(FloatingText sender);
        [SerializeField]
        private UnityEngine.UI.Text _text = null;

        public void Show(int value,float delay=0f)
        {
            // Positive values get a leading "+", for example 5 shows "+5". Zero and negatives use
            // plain ToString, so they show "0" or "-3".
            if(value > 0)
            {
                _text.text = "+" + value;
            }
            else
            {
                _text.text = value.ToString();
            }


            RectTransform rectTr = GetComponent<RectTransform>();
            rectTr.offsetMin = rectTr.offsetMax = Vector2.zero;
            // Stretches the rect to its parent, then starts it one rect-height below, so the move
            // to zero rises by exactly its own height.
            rectTr.localPosition = new Vector3(rectTr.localPosition.x, -rectTr.rect.height, rectTr.localPosition.z);

            LeanTween.moveLocal(gameObject, Vector3.zero, 1.5f).setEaseInOutCubic().setDelay(delay);

            _text.color = Color.white;
            // Fades to transparent white over the same 1.5 s and delay as the move.
            // AnimationCompleted fires when the fade ends.
            LeanTween.value(gameObject, (Color color) => { _text.color = color; }, Color.white, Color.white-Color.black, 1.5f).setEaseOutCubic().setOnComplete(()=> { if(AnimationCompleted!=null) { AnimationCompleted(this); } }).setDelay(delay);
        }
        

        public event OnAnimationCompleted AnimationCompleted;
    }
}
