// Stand-in for Unity Standard Assets' CrossPlatformInput: virtual axes that the on-screen stick
// (the host, with SetAxis) sets and GetAxis reads, 0 when unset, cleared on Host.WorldReset; and
// the mobile control rig, whose EnableControlRig shows or hides its child controls.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        static CrossPlatformInputManager()
        {
            Host.WorldReset += axes.Clear;
        }

        public static void SetAxis(string name, float value) => axes[name] = value;

        public static float GetAxis(string name)
        {
            float value;
            return axes.TryGetValue(name, out value) ? value : 0f;
        }
    }

    public class MobileControlRig : MonoBehaviour
    {
        public void EnableControlRig(bool enabled)
        {
            for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActive(enabled);
        }
    }
}
