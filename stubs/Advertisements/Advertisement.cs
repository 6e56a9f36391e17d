// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements): the host says whether a video is
// ready (HostVideoReady, true unless set) and how the viewer ends it (HostResult, Finished unless
// set); Show prints the placement and calls back with that result, or Failed when none is ready.
// Host state resets on Host.WorldReset.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static readonly List<string> shown = new List<string>();

        static Advertisement()
        {
            Host.WorldReset += () => { HostVideoReady = true; HostResult = ShowResult.Finished; shown.Clear(); };
        }

        public static bool HostVideoReady { get; set; } = true;
        public static ShowResult HostResult { get; set; } = ShowResult.Finished;
        public static IReadOnlyList<string> HostShownPlacements => shown;

        public static bool IsReady() => HostVideoReady;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = HostVideoReady ? HostResult : ShowResult.Failed;
            if (HostVideoReady) shown.Add(placementId);
            Debug.Log("[UnityAds] video \"" + placementId + "\": " + result);
            if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
        }
    }
}
