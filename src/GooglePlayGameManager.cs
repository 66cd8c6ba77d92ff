/*
 * Connects to Google Play Games at Awake: it builds a default client configuration, activates the
 * platform as the backend of Unity's Social API and starts sign-in, storing the result in the
 * static LogedIN. The leaderboard methods check that flag and do nothing while signed out or
 * before the sign-in callback arrives.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayGameManager : MonoBehaviour
{
    public static GooglePlayGameManager Instance = null;

    public static bool LogedIN;

    static System.Action<bool> no,np;
    private void Awake()
    {
        Instance = this;

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.DebugLogEnabled = false;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) =>
        {
            LogedIN = success;
        });

    }

    public bool isLoggedIn()
    {
        return LogedIN;
    }

    public void Leaderboard()
    {
        if (LogedIN)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public void UpdateLeaderboardScore(int score)
    {
        if (LogedIN)
        {
            Social.ReportScore(score, "YOUR_LEADERBOARD_ID", (bool success) =>
                {
                });
        }
    }
}
