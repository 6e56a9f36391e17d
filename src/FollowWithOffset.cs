/*
 * Keeps this object at the target's world position plus a fixed world-space offset, updated at the
 * physics rate; rotation is not copied.
 */
using UnityEngine;

public class FollowWithOffset : MonoBehaviour
{
    public Transform Target;
    public Vector3 Offset;

    void FixedUpdate()
    {
        // With no target assigned, the object stays where it is.
        if (Target != null)
        {
            transform.position = new Vector3(Target.position.x + Offset.x, Target.position.y + Offset.y, Target.position.z + Offset.z);
        }
    }
}
