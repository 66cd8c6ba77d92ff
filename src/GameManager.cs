/*
 * Runs the game's flow as a state machine. Buttons, the tutorial, the countdown and the life timer
 * set currentGameState, and Update does the matching one-time setup for each state, then usually
 * parks it in Wait so the setup does not repeat every frame. A round starts through PressPlay,
 * which may route through the tutorial or an ad, then ProcessPlay resets everything with Init and
 * enters the TimerToPlay countdown before Playing. While Playing, the background slider drains
 * each frame; when it empties a life is lost, and the third loss leads to Dead and the game over
 * screen. Score and Highscore are static, and the highscore and tutorial flag persist through
 * SaveDataManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static GameManager instance = null;

    /// <summary>
    /// Menu, Dead and Tutorial are one-shot setup states that switch to Wait; Pause, Reviving and
    /// Wait do nothing in Update; Reset replays PressPlay.
    /// </summary>
    public enum GameStates { Playing,TimerToPlay, Pause, Reset,Menu,Dead,Reviving,Tutorial,Wait};
    [HideInInspector]
    public GameStates currentGameState;

    public GameObject MainMenuUI;
    public GameObject InGameUI,PauseUI,GameoverUI,SettingsBoxUI,SettingsContent,CreditsContent,TutorialUI;

    public Image VolumeImage;
    public Sprite VolumeImageOn, VolumeImageOFF;

    public Text ScoreTextUI,TimerWaitText;
    public GameObject PauseButton;

    public Text GameoverHighScoreText, GameoverCurrentScoreText,StartMenuHighScoreText;
    public Animator MenuChoppieAnim,GameoverChoppioAnim;
    public ActivityText ActivityText;
    /// <summary>
    /// Static, so they outlive this instance; Highscore is loaded in Start and saved in
    /// SetGameoverMenu.
    /// </summary>
    public static int Score, Highscore;

    public ParticleSystem ConfettiParticleSystem;

    //--Background functions needed
    public Slider BackgroundSlider;
    public Image BackgroundSliderBGImage, BackgroundSliderFillImage;
    public Color LastColor;
    /// <summary>
    /// Indexed by lives lost in ReduceLive: entries 0 and 1 are used at round start, and after
    /// losing n lives the fill uses n and the background uses n+1.
    /// </summary>
    public Color[] BackgroundSliderColors;

    [HideInInspector]
    public LevelManager LevelManager;

    [Header("Audio")]
    public AudioClip BackgroundSound;
    public AudioClip NewHighscoreSound;

    public Heart[] Hearts;

    /// <summary>
    /// Limits the "New Highscore!" celebration to once per round; cleared in Init.
    /// </summary>
    private bool ShowNewHighscoreText;
    /// <summary>
    /// Holds the running GameOver coroutine so ReduceLive starts it only once; Init clears it for
    /// the next round.
    /// </summary>
    private Coroutine GameOverStore;
    public float StartingSliderReduceSpeed = 3.0f;
    /// <summary>
    /// Slider units drained per second while Playing; each round starts at
    /// StartingSliderReduceSpeed and it grows through UpdateSliderReduceSpeed. At 3 and 60 frames
    /// per second the bar loses 0.05 per frame.
    /// </summary>
    private float SliderReduceSpeed;

    /// <summary>
    /// Counts play requests toward the ad shown on every third one; see CheckAds.
    /// </summary>
    private int GamesPlayed;
    private int CurrentLives = 3;
    private bool ShowTutorial = true;
    

    private void Start()
    {
        instance = this;
        LevelManager = GetComponent<LevelManager>();
        // Hides every panel; the Menu state then makes the first Update show the main menu.
        SetStateOfAllUI(false);

        // Keys are checked first so a fresh install keeps the defaults: tutorial shown, highscore
        // 0.
        if (SaveDataManager.Contains("ShowTutorial"))
        {
            ShowTutorial = SaveDataManager.GetData<bool>("ShowTutorial");
        }

        if (SaveDataManager.Contains("Highscore"))
        {
            Highscore = SaveDataManager.GetData<int>("Highscore");
        }
        ActivityText.gameObject.SetActive(true);
        ConfettiParticleSystem.gameObject.SetActive(true);
        currentGameState = GameStates.Menu;
    }

    public void SetStateOfAllUI(bool state)
    {
        MainMenuUI.SetActive(state);
        InGameUI.SetActive(state);
        PauseUI.SetActive(state);
        SettingsBoxUI.SetActive(state);
        GameoverUI.SetActive(state);
        TutorialUI.SetActive(state);
    }

    /// <summary>
    /// Resets a round: unfreezes time, clears score, lives, hearts and the game over guard, hides
    /// all UI, refills the bar with the starting colors and speed, and resets the LevelManager.
    /// Callers turn their panels on after it, since it hides them all.
    /// </summary>
    void Init()
    {
        Time.timeScale = 1;
        GameOverStore = null;
        SetStateOfAllUI(false);
        Score = 0;
        CurrentLives = 3;
        ScoreTextUI.text = "Score: " + Score;
        for (int i = 0; i < Hearts.Length; i++)
        {
            Hearts[i].Reset();
        }

        ActivityText.Active(false);

        ShowNewHighscoreText = false;

        TimerWaitText.gameObject.SetActive(false);

        BackgroundSliderFillImage.color = BackgroundSliderColors[0];
        BackgroundSliderBGImage.color = BackgroundSliderColors[1];
        BackgroundSlider.value = BackgroundSlider.maxValue;

        SliderReduceSpeed = StartingSliderReduceSpeed;
        LevelManager.Init();
    }

    private void Update()
    {
        switch (currentGameState)
        {
            case (GameStates.Playing):
                InGameCheck();
                break;
            case (GameStates.TimerToPlay):
                // Starts the countdown once and parks in Wait; the coroutine itself moves to
                // Playing when done.
                StartCoroutine(TimerToPlay());
                currentGameState = GameStates.Wait;
                break;
            case (GameStates.Pause):
  
                break;
            case (GameStates.Reset):
                // Every branch of PressPlay changes the state, so this runs once per restart.
                PressPlay();
                break;
            case (GameStates.Menu):
                SetMenu();
                break;
            case (GameStates.Dead):
                SetGameoverMenu();
                break;
            case (GameStates.Reviving):

                break;
            case (GameStates.Tutorial):
                SetTutorial();
                break;
            case (GameStates.Wait):

                break;
            default:
                break;
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is true when the app goes to the background; only a running round is paused,
        // so menus and countdowns are left as they are.
        if (currentGameState == GameStates.Playing && pauseStatus)
        {
            PressPause(); 
        }
    }

    private void SetTutorial()
    {
        SetStateOfAllUI(false);
        TutorialUI.SetActive(true);
        currentGameState = GameStates.Wait;
    }

    //called by button in tutorial menu
    public void OnTutorialDone()
    {
        Debug.Log("Done");
        TutorialUI.SetActive(false);
        // Saved so later launches skip the tutorial; the round then starts directly, without the
        // ad check.
        SaveDataManager.SaveData("ShowTutorial", false);
        ShowTutorial = false;
        ProcessPlay();
    }

    private void SetGameoverMenu()
    {
        SetStateOfAllUI(false);   
        GameoverUI.SetActive(true);
        // Rebind resets the animator before the trigger; the int overload of Random.Range excludes
        // its upper bound, giving "D1" or "D2".
        GameoverChoppioAnim.Rebind();
        GameoverChoppioAnim.SetTrigger("D" + Random.Range(1, 3));

        // A new best is saved locally and passed to the leaderboard, which sends it only when
        // signed in.
        if (Score > Highscore)
        {
            Highscore = Score;
            SaveDataManager.SaveData("Highscore",Highscore);
            GooglePlayGameManager.Instance.UpdateLeaderboardScore(Highscore);
        }

        GameoverHighScoreText.text = "" + Highscore;
        GameoverCurrentScoreText.text = "" + Score;
        currentGameState = GameStates.Wait;
    }
    
    /// <summary>
    /// Freezes game time and counts 3, 2, 1, one real second each, since WaitForSecondsRealtime
    /// ignores the zero timeScale; the score and pause button stay hidden meanwhile. After "1" and
    /// its wait, i reaches 0, the loop ends, time resumes and the state becomes Playing.
    /// </summary>
    IEnumerator TimerToPlay()
    {
        Time.timeScale = 0.0f;
        int i = 3;
        TimerWaitText.gameObject.SetActive(true);
        PauseButton.SetActive(false);
        ScoreTextUI.gameObject.SetActive(false);
        do
        {
            TimerWaitText.text = "" + i;
            yield return new WaitForSecondsRealtime(1);
            i--;
        } while (i > 0);
        TimerWaitText.gameObject.SetActive(false);
        PauseButton.SetActive(true);
        ScoreTextUI.gameObject.SetActive(true);

        Time.timeScale = 1;
        currentGameState = GameStates.Playing;
    }

    void InGameCheck()
    {
        BackgroundSlider.value -=Time.deltaTime*SliderReduceSpeed;

        // After the last life the bar is not refilled, so this keeps calling ReduceLive every
        // frame until GameOver switches the state; ReduceLive's clamp and coroutine guard absorb
        // those calls.
        if (BackgroundSlider.value <= 0)
        {
            ReduceLive();
        }
    }

    //---------BUTTON FUNCTIONS---------
    public void PressPlay()
    {
        // While the tutorial is unseen, play goes to the tutorial first, and OnTutorialDone starts
        // the round.
        if (ShowTutorial)
        {
            currentGameState = GameStates.Tutorial;
            return;
        }

        if (CheckAds())
        {
            // Wait stops the Reset state from calling PressPlay again every frame while the ad
            // runs. The ad callback starts the round, right away when no ad is ready.
            currentGameState = GameStates.Wait;
            AdsManager.Instance.ShowAd(delegate
            {
                ProcessPlay();
            });

        }
        else
        {
            ProcessPlay();
        }

   
    }

    /// <summary>
    /// Returns true on every third call: calls one and two return false, and call three resets the
    /// counter to 0 and returns true.
    /// </summary>
    bool CheckAds()
    {
        GamesPlayed += 1;
        if (GamesPlayed >= 3)
        {
            GamesPlayed = 0;
            return true;
        }

        return false;
    }

    private void ProcessPlay()
    {
        // Init runs first because it hides all UI; the in-game panel is shown after it.
        Init();
        InGameUI.SetActive(true);
        SoundManager.Instance.PlaybackgroundSound(BackgroundSound, 26.0f,80.016f);
        currentGameState = GameStates.TimerToPlay;
    }

    public void PressPause()
    {
        SetStateOfAllUI(false);
        PauseUI.SetActive(true);
        currentGameState = GameStates.Pause;
        // Zero timeScale stops physics and scaled-time waits, such as GameOver and the hearts'
        // hide timers, until play resumes.
        Time.timeScale = 0;
    }

    public void PressResume()
    {
        // TimerToPlay sets time back to 0 for the countdown before play continues.
        Time.timeScale = 1;
        SetStateOfAllUI(false);
        InGameUI.SetActive(true);
        currentGameState = GameStates.TimerToPlay;
    }

    public void PressRestart()
    {
        // Update sees Reset and calls PressPlay, so restarts follow the same tutorial and ad path
        // as the first play.
        currentGameState = GameStates.Reset;
    }

    public void PressBackToMenu()
    {
        currentGameState = GameStates.Menu;
    }

    public void PressSettings()
    {
        SettingsBoxUI.SetActive(true);
        CreditsContent.SetActive(false);
        SettingsContent.SetActive(true);
    }

    public void PressCredits()
    {
        CreditsContent.SetActive(true);
        SettingsContent.SetActive(false);
    }

    public void PressCloseSettings()
    {
        SettingsBoxUI.SetActive(false);
    }

    public void MenuChoppiePress()
    {
        // Reads the clip playing on animator layer 0; the dance is triggered only when neither the
        // dance nor the wave clip is playing, so taps during them do nothing.
        string ClipName = MenuChoppieAnim.GetCurrentAnimatorClipInfo(0)[0].clip.name;
        if (ClipName!="Samba Dancing"&&ClipName!="Waving")
        {
            MenuChoppieAnim.SetTrigger("Menu_Dance");
        }
    }

    public void PressVolumeSwitch(bool value)
    {
        if (value)
        {
            SoundManager.Instance.SetVolume(100);
            VolumeImage.sprite = VolumeImageOn;
        }
        else
        {
            SoundManager.Instance.SetVolume(0);
            VolumeImage.sprite = VolumeImageOFF;
        }
    }

    private void SetMenu()
    {
        SetStateOfAllUI(false);     
        MainMenuUI.SetActive(true);
        MenuChoppieAnim.Rebind();
        // The menu highscore label stays hidden until a score above 0 exists.
        if (Highscore > 0)
        {
            StartMenuHighScoreText.enabled = true;
            StartMenuHighScoreText.text ="" + Highscore ;
        }
        else
        {
            StartMenuHighScoreText.enabled = false;
        }
        SoundManager.Instance.PlaybackgroundSound(BackgroundSound,0.0f, 26.022f);

        // Wait keeps the menu from being rebuilt and its music restarted every frame.
        currentGameState = GameStates.Wait;
    }

    public void UpdateSliderReduceSpeed(float amount)
    {
        // Changes the drain rate for the rest of the round; negative amounts slow it, and Init
        // restores the start value.
        SliderReduceSpeed += amount;
        Debug.Log("Reduce Speed amount: " + SliderReduceSpeed);
    }
    public void FillBackgroundSlider(float amount)
    {
        float NewValue = BackgroundSlider.value + amount;
        // Caps the bar at its maximum: value 8, max 10 and amount 5 give 10.
        NewValue = NewValue > BackgroundSlider.maxValue ? BackgroundSlider.maxValue : NewValue;
        BackgroundSlider.value= NewValue;
    }

    public void UpdateScore(int amount)
    {
        Score += amount;
        ScoreTextUI.text = "Score: " + Score;

        // A Highscore of 0 means there is no earlier best, so the very first game does not
        // celebrate; the flag limits the celebration to one per round.
        if (Highscore!=0&&!ShowNewHighscoreText&&Score>Highscore)
        {
            ShowNewHighscoreText = true;
            ActivityText.Show("New Highscore!", true);
            // Calling Stop then Play restarts the burst even if confetti is still playing.
            ConfettiParticleSystem.Stop();
            ConfettiParticleSystem.Play();
            SoundManager.Instance.PlaySFX(NewHighscoreSound, 1.0f, 1.0f,false);
        }
    }

    /// <summary>
    /// Lives go from 3 to 0. Losing the first drops Hearts[2] and gives LivesLost 1. The fill gets
    /// color 1 and the background gets color 2, or LastColor if there is none. Needs three hearts
    /// and at least three colors.
    /// </summary>
    public void ReduceLive()
    {
        SimpleCameraShake.Instance.ShakeCamera(6, 1,true,5);
        CurrentLives--;
        if (CurrentLives>=0)
        {
            Hearts[CurrentLives].Fall();
            // At 3 lives lost the bar is not refilled.
            int LivesLost = 3 - CurrentLives;
            if (LivesLost<3)
            {
                BackgroundSlider.value = BackgroundSlider.maxValue;
                //change color if needed
                BackgroundSliderFillImage.color = BackgroundSliderColors[LivesLost];
                BackgroundSliderBGImage.color = LivesLost + 1 <= BackgroundSliderColors.Length - 1 ? BackgroundSliderColors[LivesLost+1] : LastColor; 
            }
        }

        // Reached on the third loss and on any later call; the >=0 check above keeps Hearts from
        // being indexed with -1, lives are clamped back to 0, and GameOverStore lets only the
        // first call start GameOver.
        if (CurrentLives<=0)
        {
            CurrentLives = 0;
            if (GameOverStore==null)
            {
                GameOverStore=StartCoroutine(GameOver());
            }
        }
    }

    private IEnumerator GameOver()
    {
        // This is a scaled wait, so a pause holds it; after half a second the Dead state shows the
        // game over screen.
        yield return new WaitForSeconds(0.5f);
        currentGameState = GameStates.Dead;
    }

    //opens webpage
    public void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }
}
