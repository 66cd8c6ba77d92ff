// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no ad network is reached. An ad
// is always ready; Show plays one for a few seconds of real time and then reports it finished,
// never during Show itself.
using System;
using System.Collections;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public const float AdLength = 3;
        public static bool isShowing { get; internal set; }

        public static bool IsReady(string placementId) { return !isShowing; }

        public static void Show(string placementId, ShowOptions options)
        {
            isShowing = true;
            Engine.Run(Play(options), null);
        }

        static IEnumerator Play(ShowOptions options)
        {
            yield return new WaitForSecondsRealtime(AdLength);
            isShowing = false;
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
