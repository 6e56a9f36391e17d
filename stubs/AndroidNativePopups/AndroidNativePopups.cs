// Stand-in for the Android Native Popups plug-in: OpenToast prints the toast the phone would show
// and keeps its text in HostToasts (cleared on Host.WorldReset).
using System.Collections.Generic;
using UnityEngine;

namespace TheNextFlow.UnityPlugins
{
    public static class AndroidNativePopups
    {
        public enum ToastDuration { Short }

        static readonly List<string> toasts = new List<string>();

        static AndroidNativePopups()
        {
            Host.WorldReset += toasts.Clear;
        }

        public static IReadOnlyList<string> HostToasts => toasts;

        public static void OpenToast(string message, ToastDuration duration)
        {
            toasts.Add(message);
            Debug.Log("[Toast " + duration + "] " + message);
        }
    }
}
