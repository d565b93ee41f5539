// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready, and a show request reports ShowResult.Failed to its callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady() { return false; }

        public static bool IsReady(string placementId) { return false; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Advertisement: no ad to show for " + placementId);
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(ShowResult.Failed);
        }
    }
}
