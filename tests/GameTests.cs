/*
 * Plays the game end to end through the host's scene. Commands typed into s.Run (clicks, waits,
 * taps, swipes, keys) drive each run, and the tests check the printed screen, the sounds playing
 * and object state. The constructor points saved data at a fresh temporary folder, seeds Random
 * with 7 and builds the scene, and Dispose removes the folder. GameManager.Score,
 * GameManager.Highscore and Cutter.instance are static and shared by all tests, so tests run one
 * at a time and NewRun zeroes Score and Highscore before each build. StartFirstRound and Chop put
 * a round into play and land cuts at chosen distances.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test is a new run of the program on the host's scene, with its saved data in a
/// temporary folder, driven by the host's typed commands.</summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// A new Guid per test means no test reads another's saved highscore; Dispose deletes the
    /// folder only if it exists.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    Scene s;

    public GameTests()
    {
        // Set before NewRun, since the start menu shows the saved highscore from here, as the 450
        // check below shows.
        Application.persistentDataPath = data;
        // A fixed seed gives every test the same circle turns and spacing.
        UnityEngine.Random.InitState(7);
        s = NewRun();
    }

    public void Dispose()
    {
        if (Directory.Exists(data))
            Directory.Delete(data, true);
    }

    /// <summary>
    /// The finally restores the previous console writer even if the action throws, so later output
    /// still reaches it.
    /// </summary>
    static string Printed(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    Scene NewRun()
    {
        // Without this, a score or highscore left over from an earlier test would carry into the
        // new run, whose highscore should come only from saved data.
        GameManager.Score = GameManager.Highscore = 0;
        // Assigning s also repoints Game and Level at the new scene.
        return s = Scene.Build();
    }

    GameManager Game => s.Game;
    LevelManager Level => s.Level;
    static float CutterX => Cutter.instance.transform.position.x;
    /// <summary>
    /// Rounded degrees mod 360, where 0 is upright; e.g. 359.6 rounds to 360 and gives 0.
    /// </summary>
    static int Turn(Circle c) => Mathf.RoundToInt(c.transform.eulerAngles.z) % 360;
    bool Playing => Game.currentGameState == GameManager.GameStates.Playing;
    /// <summary>
    /// Names of clips on sources playing right now, used to tell which effect an action triggered.
    /// </summary>
    string[] Sounds => s.Sound.AudioSources.Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();

    void StartFirstRound()
    {
        s.Run("click Play");
        s.Run("click TutorialDone");
        // 3.1 seconds covers the three-second countdown.
        s.Run("wait 3.1");
        Assert.True(Playing);
    }

    /// <summary>Turns the next circle upright or not, taps so that the cut lands when it is `miss`
    /// units short of the cutter, and plays on until the cut.</summary>
    Circle Chop(bool upright, float miss = 0)
    {
        // How far the log travels between a tap and the cut landing; e.g. speed 5 with a delay of
        // 0.2 would give 1 unit.
        float reach = Level.CurrentSpeed * Level.CutDelay;
        // The nearest circle more than half a unit beyond the tap point, leaving room to turn it
        // before the tap; First throws if none qualifies.
        var c = Level.HitPointCirlesInGame.Where(h => h.transform.position.x - CutterX > reach + miss + 0.5f).OrderBy(h => h.transform.position.x).First();
        // Each left swipe adds 90 degrees, so at most three swipes are needed.
        while ((Turn(c) == 0) != upright)
            s.Run("swipe left");
        // Single frames rather than waits, so the tap comes as soon as the distance drops to reach
        // plus miss; a negative miss lets the circle pass the cutter first.
        while (c.transform.position.x - CutterX > reach + miss)
            Engine.Frame();
        s.Run("tap");
        // Two seconds lets the cut land and its piece start falling before the caller checks.
        s.Run("wait 2");
        return c;
    }

    [Fact]
    public void StartShowsMenuWithSavedHighscoreAndLoopsMenuMusic()
    {
        Assert.StartsWith("MENU |", s.Screen());
        Assert.False(Game.StartMenuHighScoreText.enabled);
        SaveDataManager.SaveData("Highscore", 450);
        NewRun();
        Assert.StartsWith("MENU highscore 450", s.Screen());
        // A position near 4 seconds after 30 seconds of menu shows the music looped rather than
        // stopped.
        s.Run("wait 30");
        Assert.True(s.Sound.BackgroundAudioSound.isPlaying);
        Assert.InRange(s.Sound.BackgroundAudioSound.time, 3.9f, 4.1f);
    }

    [Fact]
    public void TutorialShowsOnFirstPlayOnly()
    {
        Assert.StartsWith("TUTORIAL", s.Run("click Play"));
        Assert.Contains("countdown 3", s.Run("click TutorialDone"));
        s.Run("wait 3");
        s.Run("click Pause");
        s.Run("click Restart");
        // Restart skips the tutorial and goes straight to the countdown.
        Assert.Contains("countdown 3", s.Run("wait 0.1"));
        NewRun();
        // The tutorial stays skipped on a new run over the same saved data.
        Assert.Contains("countdown 3", s.Run("click Play"));
    }

    [Fact]
    public void RoundStartsFrozenForCountdownThenPlaysGameMusic()
    {
        s.Run("click Play");
        s.Run("click TutorialDone");
        float logX = Level.log.transform.position.x;
        Assert.Contains("countdown 2", s.Run("wait 1.5"));
        // A time scale of 0 freezes the log during the countdown, so its x doesn't change.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(logX, Level.log.transform.position.x);
        Assert.Contains("Score: 0 | hearts 3 | bar 100.0/100 green on yellow | rush 0.0/200", s.Run("wait 1.5"));
        Assert.True(Playing);
        s.Run("wait 78");
        Assert.InRange(s.Sound.BackgroundAudioSound.time, 26, 28);
    }

    [Fact]
    public void EveryThirdStartShowsAnAdFirst()
    {
        StartFirstRound();
        // Counting the first round as start 1, restarts are starts 2 to 4, and only the last of
        // them shows an ad.
        for (int start = 1; start <= 3; start++)
        {
            s.Run("wait 3.1");
            s.Run("click Pause");
            Assert.Equal(start == 3, s.Run("click Restart").StartsWith("AD playing"));
        }
        Assert.False(Game.InGameUI.activeSelf);
        Assert.Contains("countdown 3", s.Run("wait 3.1"));
    }

    [Fact]
    public void LogRollsAndGrowsWithCirclesAheadAndCutterAboveTrack()
    {
        StartFirstRound();
        var log = Level.log.transform;
        var first = Level.HitPointCirlesInGame[0];
        float x = first.transform.position.x;
        s.Run("wait 1");
        // About 5 units a second at the starting speed of 5.
        Assert.InRange(first.transform.position.x, x - 5.05f, x - 4.95f);
        Assert.True(log.localScale.y > 10);
        Assert.True(Level.HitPointCirlesInGame.Select(Turn).Distinct().Count() > 1);
        Assert.All(Level.HitPointCirlesInGame, c => Assert.True(c.transform.position.x > CutterX));
        while (first.gameObject.activeSelf)
            s.Run("wait 0.1");
        // A circle is dropped once it is 10 to 10.6 units past the cutter.
        Assert.InRange(first.transform.position.x - CutterX, -10.6f, -10);
        Assert.DoesNotContain(first, Level.HitPointCirlesInGame);
        Assert.Equal(2, Cutter.instance.transform.position.y);
        Cutter.instance.Track.transform.position = new Vector3(0, 3, 0);
        s.Run("wait 0.1");
        // The cutter keeps 2 units above its track: track at 3 gives 5.
        Assert.Equal(5, Cutter.instance.transform.position.y);
    }

    [Fact]
    public void UprightChopScoresAndThePieceFallsWithItsCircles()
    {
        StartFirstRound();
        float start = Time.time, bar = Game.BackgroundSlider.value;
        var hit = Chop(true);
        Assert.Contains("Score: 100", s.Screen());
        Assert.Contains("+100", s.Screen());
        Assert.Contains("hit", Sounds);
        // The bar drains 3 a second since the round began, and the hit adds 5.
        Assert.InRange(Game.BackgroundSlider.value - (bar - 3 * (Time.time - start) + 5), -0.1f, 0.1f);
        // Each hit adds 10 to the rush meter.
        Assert.Equal(10, Level.RushModeSlider.value);
        Assert.False(hit.gameObject.activeSelf);
        var piece = Resources.FindObjectsOfTypeAll<LogCutPart>().Single(p => p.gameObject.activeInHierarchy);
        Assert.True(piece.transform.position.x < CutterX);
        Assert.True(Level.log.transform.position.x - Level.log.transform.localScale.y >= CutterX - 0.2f);
        Assert.Contains("falling 1", s.Run("wait 3"));
        Assert.Contains("falling 0", s.Run("wait 2.1"));
    }

    [Fact]
    public void TurnedChopCostsALifeAndAMissPlaysTheChopSound()
    {
        StartFirstRound();
        Chop(false);
        Assert.Contains("Score: 0 | hearts 2", s.Screen());
        Assert.Contains("wrong hit", Sounds);
        // A cut landing 0.4 short misses: no heart lost, the chop sound plays, and the circle
        // stays in play.
        var near = Chop(true, 0.4f);
        Assert.Contains("Score: 0 | hearts 2", s.Screen());
        Assert.Contains("chop", Sounds);
        Assert.Contains(near, Level.HitPointCirlesInGame);
        // A circle already 2 units past the cutter rides off on the cut piece and disappears with
        // it.
        var passed = Chop(true, -2);
        Assert.Contains("Score: 0 | hearts 2", s.Screen());
        Assert.NotNull(passed.GetComponentInParent<LogCutPart>());
        Assert.DoesNotContain(passed, Level.HitPointCirlesInGame);
        s.Run("wait 3");
        Assert.False(passed.gameObject.activeSelf);
    }

    [Fact]
    public void SwipesAndArrowKeysTurnLogAndCircles()
    {
        StartFirstRound();
        var turns = Level.HitPointCirlesInGame.Select(Turn).ToArray();
        var log = Level.log.transform.rotation;
        s.Run("swipe left");
        Assert.Equal(turns.Select(t => (t + 90) % 360), Level.HitPointCirlesInGame.Select(Turn));
        Assert.Equal(90, Quaternion.Angle(log, Level.log.transform.rotation), 1);
        s.Run("key RightArrow");
        s.Run("swipe right");
        // Left turns add 90 and right turns subtract 90: one left and two rights net 270.
        Assert.Equal(turns.Select(t => (t + 270) % 360), Level.HitPointCirlesInGame.Select(Turn));
        s.Run("key LeftArrow");
        Assert.True(Quaternion.Angle(log, Level.log.transform.rotation) < 0.5f);
    }

    [Fact]
    public void RushScoresTripleForAnyTurnThenEndsAndTheMeterGrows()
    {
        StartFirstRound();
        // 190 plus the hit's 10 reaches the 200 maximum and starts rush.
        Level.RushModeSlider.value = 190;
        Chop(true);
        float rushStart = Time.time;
        Assert.Contains("\"Rush Mode!\"", s.Screen());
        Assert.Equal(9, Level.CurrentSpeed);
        Assert.All(Level.HitPointCirlesInGame, c => Assert.Same(Level.RushColoredGradient, c.GetComponent<LineRenderer>().colorGradient));
        Chop(false);
        // 100 from the first chop plus triple, 300, for a turned circle in rush.
        Assert.Equal(400, GameManager.Score);
        while (Level.isRush)
            Engine.Frame();
        Assert.Equal(15, Time.time - rushStart, 1);
        Assert.Equal(5, Level.CurrentSpeed);
        Assert.All(Level.HitPointCirlesInGame, c => Assert.Same(Level.ColoredGradient, c.GetComponent<LineRenderer>().colorGradient));
        // Each rush raises the meter's maximum from 200 to 300.
        Assert.Equal(300, Level.RushModeSlider.maxValue);
        Chop(false);
        // After rush a turned cut scores nothing again.
        Assert.Equal(400, GameManager.Score);
    }

    [Fact]
    public void DifficultyRisesAfterThirtySeconds()
    {
        StartFirstRound();
        s.Run("wait 29.9");
        Assert.Equal(5, Level.CurrentSpeed);
        float bar = Game.BackgroundSlider.value;
        s.Run("wait 1");
        Assert.Equal(5.5f, Level.CurrentSpeed);
        // 0.1 seconds at the old drain of 3 and 0.9 at the new drain of 4.
        Assert.InRange(Game.BackgroundSlider.value - (bar - 0.1f * 3 - 0.9f * 4), -0.1f, 0.1f);
        Assert.Equal(9, Level.MinMaxRangeBetweenEachHitPoint.y);
    }

    [Fact]
    public void EmptyBarCostsLivesInTheNextColoursUntilGameOver()
    {
        // At 50 a second a full bar of 100 empties in 2 seconds.
        Game.StartingSliderReduceSpeed = 50;
        StartFirstRound();
        var camera = SimpleCameraShake.Instance.transform;
        var rest = camera.position;
        // Each lost heart refills the bar and shifts the colours one step: green on yellow, then
        // yellow on red, then red on grey.
        Assert.Matches(@"hearts 2 \| bar 9\d\.\d/100 yellow on red", s.Run("wait 2.05"));
        Assert.NotEqual(rest, camera.position);
        s.Run("wait 1.5");
        // The camera shake is over within 1.5 seconds.
        Assert.Equal(rest, camera.position);
        Assert.Matches(@"hearts 1 \| bar 9\d\.\d/100 red on grey", s.Run("wait 0.5"));
        Assert.Contains("hearts 0", s.Run("wait 2"));
        Assert.StartsWith("GAME OVER score 0 highscore 0", s.Run("wait 0.5"));
    }

    [Fact]
    public void GameOverSavesAndReportsANewHighscore()
    {
        // A slow drain of 12 a second leaves time for one chop before the hearts run out within 30
        // seconds.
        Game.StartingSliderReduceSpeed = 12;
        StartFirstRound();
        Chop(true);
        Assert.StartsWith("GAME OVER score 100 highscore 100", s.Run("wait 30"));
        // The final score also goes to the leaderboard.
        Assert.Equal(100, PlayGamesPlatform.Instance.Scores["YOUR_LEADERBOARD_ID"]);
        NewRun();
        Assert.StartsWith("MENU highscore 100", s.Screen());
    }

    [Fact]
    public void BeatingTheHighscoreIsCelebratedOnceARoundAndNotFromZero()
    {
        StartFirstRound();
        Chop(true);
        // Beating a highscore of 0 isn't celebrated.
        Assert.False(Game.ConfettiParticleSystem.isPlaying);
        GameManager.Highscore = 100;
        Chop(true);
        Assert.Contains("\"New Highscore!\"", s.Screen());
        Assert.Contains("confetti", s.Screen());
        Assert.Contains("highscore", Sounds);
        s.Run("wait 5");
        Chop(true);
        Assert.Equal(300, GameManager.Score);
        // A second beat in the same round brings no banner or confetti.
        Assert.DoesNotContain("New Highscore!", s.Screen());
        Assert.False(Game.ConfettiParticleSystem.isPlaying);
    }

    [Fact]
    public void PauseResumeAndBackgroundPauseARound()
    {
        s.Run("click Play");
        s.Run("click TutorialDone");
        // Going to the background during the countdown doesn't pause; during play it does.
        Assert.DoesNotContain("PAUSED", s.Run("background"));
        s.Run("wait 3");
        Assert.StartsWith("PAUSED", s.Run("click Pause"));
        float logX = Level.log.transform.position.x;
        s.Run("wait 5");
        Assert.Equal(logX, Level.log.transform.position.x);
        // Resuming runs the countdown again.
        Assert.Contains("countdown 3", s.Run("click Resume"));
        s.Run("wait 3");
        Assert.True(Playing);
        Assert.StartsWith("PAUSED", s.Run("background"));
    }

    [Fact]
    public void RestartResetsTheRoundAndMenuGoesBack()
    {
        StartFirstRound();
        Chop(false);
        // The third heart is the one lost by the turned chop.
        var fallen = Game.Hearts[2].GetComponent<Rigidbody2D>();
        fallen.velocity = new Vector2(0, -4); // what gravity gives the falling heart; the stand-in has no physics
        var riding = Chop(true, -2);
        s.Run("tap");
        s.Run("click Pause");
        s.Run("click Restart");
        // Restart resets hearts, bar and rush meter before the countdown.
        Assert.Contains("countdown 3 | hearts 3 | bar 100.0/100 green on yellow | rush 0.0/200", s.Run("wait 0.1"));
        // No circle is active during the countdown.
        Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<Circle>(), c => c.gameObject.activeInHierarchy);
        Assert.Equal(Vector2.zero, fallen.velocity);
        Assert.Contains("Score: 0 | hearts 3", s.Run("wait 6"));
        // The circle that rode off earlier is back in play after the restart.
        Assert.Contains(riding, Level.HitPointCirlesInGame);
        Assert.All(Level.HitPointCirlesInGame, c => Assert.True(c.gameObject.activeSelf));
        s.Run("click Pause");
        Assert.StartsWith("MENU", s.Run("click Menu"));
    }

    [Fact]
    public void SettingsCreditsVolumeLinkAndDance()
    {
        Assert.Contains("SETTINGS volume", s.Run("click Settings"));
        Assert.Contains("SETTINGS volume off", s.Run("click VolumeOff"));
        // Volume off sets the mixer's SoundVolume to -80 and on sets it to 0.
        Assert.True(s.Sound.AudioMixer.GetFloat("SoundVolume", out float volume) && volume == -80);
        Assert.Contains("SETTINGS volume on", s.Run("click VolumeOn"));
        Assert.True(s.Sound.AudioMixer.GetFloat("SoundVolume", out volume) && volume == 0);
        Assert.Contains("CREDITS", s.Run("click Credits"));
        Assert.Contains("(opens https://example.com/credits)", Printed(() => s.Run("click Link")));
        Assert.DoesNotContain("CREDITS", s.Run("click CloseSettings"));
        Assert.Contains("choppie Menu_Dance", s.Run("click Choppie"));
    }

    [Fact]
    public void LeaderboardShowsOnceSignedIn()
    {
        Assert.Contains("(leaderboard)", Printed(() => s.Run("click Leaderboard")));
        // Opening the leaderboard signs in.
        Assert.True(GooglePlayGameManager.Instance.isLoggedIn());
    }

    [Fact]
    public void EveryButtonClickPlaysTheClickSound()
    {
        foreach (var click in new[] { "click Settings", "click CloseSettings", "click Play" })
        {
            // The wait comes before each click so that only the new click's sound is playing.
            s.Run("wait 1");
            s.Run(click);
            Assert.Equal(new[] { "click" }, Sounds);
        }
    }

    [Fact]
    public void PoolAsExampleUsesIt()
    {
        var prefab = new GameObject("Item");
        prefab.SetActive(false);
        new GameObject("Example").AddComponent<Example>().Prefab = prefab;
        s.Run("wait 4.9");
        var items = Resources.FindObjectsOfTypeAll<PoolItem>().Single(p => p.PoolName == "Item").PoolObjects;
        // A pool of 100 items named after the prefab, of which Example has taken one within 4.9
        // seconds.
        Assert.Equal(100, items.Length);
        var taken = Assert.Single(items, i => i.activeSelf);
        Assert.Same(prefab.name, taken.name);

        var item = Pooler.instance.GetPoolItem("Item", Vector3.zero, Quaternion.identity, false);
        var other = Pooler.instance.GetPoolItem("Item", Vector3.zero, Quaternion.identity, false);
        Pooler.instance.DisablePoolItem(item, 1);
        Pooler.instance.DisablePoolItem(other, 1);
        // Cancelling keeps item active past its one-second disable, while other is still disabled
        // on time.
        Pooler.instance.CancelItemDisable(item);
        s.Run("wait 1.5");
        Assert.True(item.activeSelf);
        Assert.False(other.activeSelf);
        Pooler.instance.DisableAllOfType("Item");
        Assert.All(items, i => Assert.False(i.activeSelf));
    }
}
