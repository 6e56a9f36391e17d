using UnityEngine;

namespace UnityStandardAssets.SceneUtils
{
    [RequireComponent(typeof(Camera))]
    public class PlaceTargetWithMouse : MonoBehaviour
    {

        public GameObject setTargetOn;
        public float surfaceOffset = 1.5f; // Give some offset from the surface, so the cross hairs are easier to see

        void Update()
        {
            RaycastHit hit;

            // Acts only on the frame the left mouse button goes down, not while it is held.
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }

            // Get the ray from the camera going into the world
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // If the ray hits a collider, position the target at the collision point
            if (Physics.Raycast(ray, out hit))
            {
                // Moves the target along the surface normal; with offset 1.5 it sits 1.5 units off
                // the hit surface.
                transform.position = hit.point + hit.normal * surfaceOffset;

                if (setTargetOn != null)
                {
                    // The receiving object needs a SetTarget method taking a Transform.
                    setTargetOn.SendMessage("SetTarget", transform);
                }

            }
        }
    }
}
