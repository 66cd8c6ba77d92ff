/*
 * Plays a Unity Ads "video" placement and freezes game time while it runs. When the ad ends,
 * HandleShowResult logs the outcome, sets the time scale back to 1 and calls the callback stored
 * by ShowAd.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour {

    public static AdsManager Instance;

    /// <summary>
    /// Holds the callback from the latest ShowAd that found an ad ready; it is not cleared after it
    /// runs.
    /// </summary>
    System.Action CallbackOnAdsComplete;

    void Awake()
    {
        Instance = this;
    }

    public void ShowAd(System.Action callbackOnAdsComplete = null)
    {
        // When no ad is ready, the callback is called right away.
        if (Advertisement.IsReady("video"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("video", options);
            // Setting timeScale to 0 pauses time-scaled gameplay until HandleShowResult sets it
            // back to 1.
            Time.timeScale = 0;
            CallbackOnAdsComplete = callbackOnAdsComplete;
        }
        else if (callbackOnAdsComplete != null)
        {
            callbackOnAdsComplete();
        }
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
        // Time resumes for every result, including Skipped and Failed, so the game cannot stay
        // paused.
        Time.timeScale = 1;
        
        if(CallbackOnAdsComplete != null)
        {
            Debug.Log("CallbackProcessPlay");
            CallbackOnAdsComplete();
        }

    }
}
