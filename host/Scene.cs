/*
 * Builds the game's objects and components in code, fills the managers' fields with clips,
 * colours, panels and buttons, then plays the game one typed command at a time and prints what it
 * shows. Build must run first, since it alone sets Game, Level and Sound, which Screen reads. Run
 * turns a command into a gesture, a key press, a button click, a pause and resume of the engine,
 * or a wait. It then steps the engine that many frames (one, unless waiting) and returns Screen.
 * Screen reads what the scripts left on UI objects, audio sources and the log, and adds the
 * round's details only while the in-game panel is active.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as a Unity scene file would hold it, and the part of Unity's
/// player that runs it: frames, the typed commands and the printed screen.
/// </summary>
public class Scene
{
    /// <summary>
    /// Set only by Build; a Scene made any other way has these null, and Screen would fail on them.
    /// </summary>
    public GameManager Game;
    public LevelManager Level;
    public SoundManager Sound;

    /// <summary>
    /// Used both ways: Build takes colours from it by name, and Name turns a colour back into its
    /// name for the screen, so a colour not listed here prints as ?.
    /// </summary>
    static readonly Dictionary<string, Color> Colours = new Dictionary<string, Color>
    {
        ["green"] = new Color(0, 1, 0), ["yellow"] = new Color(1, 1, 0), ["red"] = new Color(1, 0, 0),
        ["grey"] = new Color(0.5f, 0.5f, 0.5f), ["white"] = new Color(1, 1, 1), ["orange"] = new Color(1, 0.5f, 0),
    };

    public static Scene Build()
    {
        Engine.Reset();
        var scene = new Scene();
        var manager = new GameObject("GameManager");
        var game = scene.Game = manager.AddComponent<GameManager>();
        var level = scene.Level = manager.AddComponent<LevelManager>();
        Make<Pooler>("Pooler");
        Make<AdsManager>("AdsManager");
        // Kept for its Leaderboard method, which the menu's Leaderboard button calls.
        var play = Make<GooglePlayGameManager>("GooglePlayGameManager");
        Make<SimpleCameraShake>("Camera").transform.position = new Vector3(0, 5, -20);

        var sound = scene.Sound = Make<SoundManager>("SoundManager");
        // Six effect sources on the sound object; Screen lists the clip of each one playing, while
        // the music source is apart and printed as music with its time.
        sound.AudioSources = Enumerable.Range(0, 6).Select(i => sound.gameObject.AddComponent<AudioSource>()).ToArray();
        sound.BackgroundAudioSound = sound.gameObject.AddComponent<AudioSource>();
        sound.AudioMixer = new AudioMixer();
        sound.ClickSound = Clip("click", 0.2f);
        game.BackgroundSound = Clip("music", 81);
        game.NewHighscoreSound = Clip("highscore", 2);
        level.ChopSound = Clip("chop", 0.5f);
        level.HitSound = Clip("hit", 0.5f);
        level.WrongHitSound = Clip("wrong hit", 0.5f);
        level.TurnSound = Clip("turn", 0.3f);
        level.RushModeActivateSound = Clip("rush", 1.5f);

        // The log lies along x, its local up turned to -x; its scale's y is half its length.
        var track = new GameObject("Track");
        var cutter = Make<Cutter>("Cutter");
        cutter.Track = track;
        cutter.Offset = 1;
        // Only the bounds size, 1 by 2 by 1, is given; the mesh holds no geometry.
        cutter.gameObject.AddComponent<MeshFilter>().mesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(1, 2, 1)) };
        level.cutPoint = new GameObject("CutPoint");
        level.log = new GameObject("Log");
        // With the log's centre at x 10 and its scale's y at 10, its far end lies at x 20; Screen
        // prints that end less the cutter's x.
        level.log.transform.position = new Vector3(10, 1, 0);
        level.log.transform.rotation = Quaternion.Euler(0, 0, 90);
        level.log.transform.localScale = new Vector3(1, 10, 1);
        level.VirtualCircleGenerationPoint = Make<VirtualCirclePoint>("VirtualCirclePoint");
        // The chopper's animator is the one entry in CharacterAnimation.
        level.CharacterAnimation = new[] { Make<Animator>("Chopper") };

        // Prefabs are assets, not scene objects: kept under an inactive object, they never run.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        // The LineRenderer comes first, through Make, so DrawCircle, added after it, finds it when
        // its Awake reads the LineRenderer.
        level.CirclePrefab = Make<LineRenderer>("Circle", prefabs.transform).gameObject;
        level.CirclePrefab.AddComponent<Circle>();
        level.CirclePrefab.AddComponent<DrawCircle>();
        level.logCutPartPrefab = Make<LogCutPart>("LogCutPart", prefabs.transform).gameObject;
        // Screen counts LogCutPart objects active in the hierarchy as falling pieces.
        level.logCutPartPrefab.AddComponent<Rigidbody>();
        level.ScoreGainPrefab = Make<ScoreGainedController>("ScoreGain", prefabs.transform).gameObject;
        // The Text sits beside the ScoreGainedController, which writes its score into it; Screen
        // prints that text with a + for each active copy.
        level.ScoreGainPrefab.AddComponent<Text>();

        // Normal and rush mode each get their own Marker gradient and a pair of colours: white
        // with green, and orange with yellow.
        level.DrawPercentage = Marker();
        level.BaseColor = Colours["white"];
        level.SecondaryHitColor = Colours["green"];
        level.RushDrawPercentage = Marker();
        level.RushBaseColor = Colours["orange"];
        level.RushSecondaryColor = Colours["yellow"];
        level.RushModeSpeed = 9;

        var menu = game.MainMenuUI = new GameObject("MainMenu");
        var inGame = game.InGameUI = new GameObject("InGame");
        var pause = game.PauseUI = new GameObject("Pause");
        var gameover = game.GameoverUI = new GameObject("Gameover");
        var settingsBox = game.SettingsBoxUI = new GameObject("SettingsBox");
        var tutorial = game.TutorialUI = new GameObject("Tutorial");
        // Settings and credits are both children of the settings box; Screen prints CREDITS while
        // CreditsContent is active and SETTINGS otherwise.
        game.SettingsContent = Child("SettingsContent", settingsBox);
        game.CreditsContent = Child("CreditsContent", settingsBox);

        game.StartMenuHighScoreText = Make<Text>("MenuHighscore", menu.transform);
        game.ScoreTextUI = Make<Text>("Score", inGame.transform);
        game.TimerWaitText = Make<Text>("TimerWait", inGame.transform);
        game.GameoverHighScoreText = Make<Text>("GameoverHighscore", gameover.transform);
        game.GameoverCurrentScoreText = Make<Text>("GameoverScore", gameover.transform);
        // One ActivityText, on an object that also holds a Text, is shared by GameManager and
        // LevelManager; Screen reads the Text beside it.
        game.ActivityText = level.ActivityText = Make<Text>("ActivityText").gameObject.AddComponent<ActivityText>();
        game.ConfettiParticleSystem = Make<ParticleSystem>("Confetti");
        game.VolumeImage = Make<Image>("Volume", game.SettingsContent.transform);
        game.VolumeImageOn = new Sprite { name = "on" };
        game.VolumeImageOFF = new Sprite { name = "off" };
        // Volume starts on; Screen prints the sprite's name, on or off.
        game.VolumeImage.sprite = game.VolumeImageOn;
        game.GameoverChoppioAnim = Make<Animator>("GameoverChoppie", gameover.transform);

        game.BackgroundSlider = Make<Slider>("Bar", inGame.transform);
        // The bar runs from 0 to 100; a value of 42.27 prints as bar 42.3/100, followed by the
        // fill and background colours by name.
        game.BackgroundSlider.maxValue = 100;
        game.BackgroundSliderFillImage = Make<Image>("BarFill", inGame.transform);
        game.BackgroundSliderBGImage = Make<Image>("BarBackground", inGame.transform);
        game.BackgroundSliderColors = new[] { Colours["green"], Colours["yellow"], Colours["red"] };
        game.LastColor = Colours["grey"];
        level.RushModeSlider = Make<Slider>("RushMeter", inGame.transform);
        // Three hearts, Heart1 to Heart3, at the root rather than under a panel; Screen counts a
        // heart only while its Image is enabled and its Rigidbody2D is kinematic.
        game.Hearts = Enumerable.Range(1, 3).Select(i => Make<Heart>("Heart" + i)).ToArray();
        foreach (var heart in game.Hearts)
        {
            heart.gameObject.AddComponent<Image>();
            heart.gameObject.AddComponent<Rigidbody2D>();
        }

        // Run's click command finds a button by this name among those active in the hierarchy, so
        // the word typed must match it exactly.
        Button("Play", menu, game.PressPlay);
        Button("Settings", menu, game.PressSettings);
        Button("Leaderboard", menu, play.Leaderboard);
        var choppie = Button("Choppie", menu, game.MenuChoppiePress);
        game.MenuChoppieAnim = choppie.gameObject.AddComponent<Animator>();
        game.PauseButton = Button("Pause", inGame, game.PressPause).gameObject;
        Button("Resume", pause, game.PressResume);
        // Pause and game over each get a Restart and a Menu button of the same names; click uses
        // whichever is active, and if both panels were, the first one found.
        foreach (var panel in new[] { pause, gameover })
        {
            Button("Restart", panel, game.PressRestart);
            Button("Menu", panel, game.PressBackToMenu);
        }
        Button("Credits", settingsBox, game.PressCredits);
        Button("CloseSettings", settingsBox, game.PressCloseSettings);
        // Both volume buttons call one handler, with true for on and false for off.
        Button("VolumeOn", game.SettingsContent, () => game.PressVolumeSwitch(true));
        Button("VolumeOff", game.SettingsContent, () => game.PressVolumeSwitch(false));
        Button("Link", game.CreditsContent, () => game.OpenUrl("https://example.com/credits"));
        Button("TutorialDone", tutorial, game.OnTutorialDone);

        // The first frame runs before Build returns, so the screen Program prints first already
        // follows it.
        Engine.Load();
        Engine.Frame();
        return scene;
    }

    /// <summary>
    /// Makes a new object named name under parent, or at the root when parent is null, and returns
    /// the component added to it.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Child(name, parent?.gameObject).AddComponent<T>();
    }

    /// <summary>
    /// A null parent is passed to SetParent as null, which leaves the object at the root.
    /// </summary>
    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent?.transform);
        return child;
    }

    /// <summary>
    /// The action goes on onClick, so both the click command and a direct Invoke run it.
    /// </summary>
    static Button Button(string name, GameObject panel, Action click)
    {
        var button = Make<Button>(name, panel.transform);
        button.onClick.AddListener(click);
        return button;
    }

    /// <summary>
    /// Mono clips at 44100 Hz; the sample count is truncated, so 0.2 seconds gives 8820 samples and
    /// a clip length of 0.2 s again.
    /// </summary>
    static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    /// <summary>Black keys take the base colour; the last tenth, the hit marker, the other one.</summary>
    static Gradient Marker()
    {
        return new Gradient { colorKeys = new[] { new GradientColorKey(Color.black, 0.9f), new GradientColorKey(Colours["white"], 1) } };
    }

    /// <summary>Carries out one typed command, then shows the screen.</summary>
    public string Run(string command)
    {
        // Empty entries are dropped, so runs of spaces count as one; verb and arg default to
        // empty, and words past the second are ignored by the verb commands.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "";
        string arg = words.Length > 1 ? words[1] : "";
        int frames = 1;
        // tap and background must be the whole trimmed command, so "tap now" is unknown, while
        // "swipe left now" is taken as a left swipe.
        if (command.Trim() == "tap")
            SimpleGesture.Tap();
        else if (verb == "swipe" && arg == "left")
            SimpleGesture.SwipeLeft();
        else if (verb == "swipe" && arg == "right")
            SimpleGesture.SwipeRight();
        else if (verb == "key" && Enum.TryParse(arg, out KeyCode key) && Enum.IsDefined(key))
            Input.Press(key);
        else if (verb == "click")
        {
            // Buttons under a hidden panel or under the inactive prefabs cannot be clicked; a miss
            // returns at once, without running a frame.
            var button = Resources.FindObjectsOfTypeAll<Button>().FirstOrDefault(b => b.gameObject.name == arg && b.gameObject.activeInHierarchy);
            if (button == null)
                return "no " + arg + " button on the screen";
            button.onClick.Invoke();
        }
        else if (command.Trim() == "background")
        {
            // Pauses and at once resumes, both before the frame that follows, to play the app
            // going to the background and coming back.
            Engine.Pause(true);
            Engine.Pause(false);
        }
        else if (verb == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0)
            frames = (int)Math.Round(seconds / Engine.FrameTime);
        else
            return "unknown command: " + command + " (tap, swipe left|right, key Space|LeftArrow|RightArrow, click NAME, background, wait SECONDS, quit)";
        // Every command but wait runs exactly one frame here.
        for (int i = 0; i < frames; i++)
            Engine.Frame();
        return Screen();
    }

    /// <summary>What the screen shows: panels and their texts, then the round.</summary>
    public string Screen()
    {
        var game = Game;
        var shown = new List<string>();
        // Parts go in a fixed order: ad, panels, round texts, activity, popups, confetti, sounds,
        // music. They are joined with " | ".
        if (Advertisement.isShowing)
            shown.Add("AD playing");
        if (game.MainMenuUI.activeSelf)
            shown.Add("MENU" + (game.StartMenuHighScoreText.enabled ? " highscore " + game.StartMenuHighScoreText.text : "")
                + (game.MenuChoppieAnim.state == "Idle" ? "" : " | choppie " + game.MenuChoppieAnim.state));
        if (game.TutorialUI.activeSelf)
            shown.Add("TUTORIAL");
        if (game.SettingsBoxUI.activeSelf)
            shown.Add(game.CreditsContent.activeSelf ? "CREDITS" : "SETTINGS volume " + game.VolumeImage.sprite?.name);
        if (game.PauseUI.activeSelf)
            shown.Add("PAUSED");
        if (game.GameoverUI.activeSelf)
            shown.Add("GAME OVER score " + game.GameoverCurrentScoreText.text + " highscore " + game.GameoverHighScoreText.text);
        if (game.InGameUI.activeSelf)
        {
            if (game.TimerWaitText.gameObject.activeSelf)
                shown.Add("countdown " + game.TimerWaitText.text);
            if (game.ScoreTextUI.gameObject.activeSelf)
                shown.Add(game.ScoreTextUI.text);
            shown.Add("hearts " + game.Hearts.Count(h => h.GetComponent<Image>().enabled && h.GetComponent<Rigidbody2D>().isKinematic));
            shown.Add($"bar {game.BackgroundSlider.value:0.0}/{game.BackgroundSlider.maxValue:0} {Name(game.BackgroundSliderFillImage.color)} on {Name(game.BackgroundSliderBGImage.color)}");
            shown.Add($"rush {Level.RushModeSlider.value:0.0}/{Level.RushModeSlider.maxValue:0}");
        }
        var activity = game.ActivityText.GetComponent<Text>();
        // The activity line shows only while its text is non-empty and not fully transparent.
        if (activity.color.a > 0 && activity.text != "")
            shown.Add("\"" + activity.text + "\"");
        // One +text entry for each score popup active in the hierarchy, so the inactive prefab and
        // disabled pooled copies are left out.
        shown.AddRange(Resources.FindObjectsOfTypeAll<ScoreGainedController>().Where(p => p.gameObject.activeInHierarchy).Select(p => "+" + p.GetComponent<Text>().text));
        if (game.ConfettiParticleSystem.isPlaying)
            shown.Add("confetti");
        // Only the six effect sources are listed, by clip name; music is reported apart with its
        // play time.
        var sounds = Sound.AudioSources.Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();
        if (sounds.Length > 0)
            shown.Add("sound " + string.Join(", ", sounds));
        if (Sound.BackgroundAudioSound.isPlaying)
            shown.Add($"music {Sound.BackgroundAudioSound.time:0.0}s");
        string screen = string.Join(" | ", shown);
        // Away from the game panel the screen is one line; in game a second line gives the round.
        if (!game.InGameUI.activeSelf)
            return screen;

        // The round: the log's far end and speed, falling pieces, circles ahead as distance@turn (! in rush colours).
        float cutterX = Cutter.instance.transform.position.x;
        var log = Level.log.transform;
        int falling = Resources.FindObjectsOfTypeAll<LogCutPart>().Count(p => p.gameObject.activeInHierarchy);
        // Circles up to one unit behind the cutter and any ahead, nearest first, at most six; a
        // circle at x 3.46 turned 90 about z, with the cutter at x 0, prints 3.5@90.
        var circles = Level.HitPointCirlesInGame.Where(c => c.transform.position.x >= cutterX - 1).OrderBy(c => c.transform.position.x).Take(6)
            .Select(c => $"{c.transform.position.x - cutterX:0.0}@{Mathf.RoundToInt(c.transform.eulerAngles.z)}{(c.isRush ? "!" : "")}");
        // The far end's distance past the cutter: centre x plus half the length, less cutter x, so
        // 10 + 10 − 0 gives 20.0 with the cutter at x 0.
        return screen + $"\n  log end {log.position.x + log.localScale.y - cutterX:0.0} speed {Level.CurrentSpeed:0.0} falling {falling} | circles {string.Join(" ", circles)}";
    }

    /// <summary>
    /// Colours must match exactly; when none does, FirstOrDefault gives a default pair whose null
    /// key becomes ?.
    /// </summary>
    static string Name(Color colour)
    {
        return Colours.FirstOrDefault(c => c.Value == colour).Key ?? "?";
    }
}
