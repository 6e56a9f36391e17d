// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.SocialPlatforms): UI components keep their state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        // The first enabled EventSystem on an active scene object.
        public static EventSystem current
        {
            get
            {
                foreach (var go in World.objects)
                {
                    if (go.destroyed || !go.activeInHierarchy) continue;
                    foreach (var c in go.components)
                        if (c is EventSystem es && es.enabled && !es.destroyed) return es;
                }
                return null;
            }
        }

        /// <summary>
        /// pointerId is ignored and the answer is the host's single flag, whereas Unity checks the
        /// pointer with that id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return Host.PointerOverUI; }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color _color = Color.white;
        public virtual Color color { get { return _color; } set { _color = value; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    public class Mask : UIBehaviour { }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}
