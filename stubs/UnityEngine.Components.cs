// Stand-in for the rest of the Unity engine that the scripts call (UnityEngine and
// UnityEngine.SocialPlatforms): audio, animation, particles, physics bodies with no motion, meshes,
// line renderers, sprites, input, the log, the application and the Social API. Nothing is drawn
// or heard: the host prints what these hold.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        /// <summary>Settable here so that tests keep their saved data apart.</summary>
        public static string persistentDataPath { get; set; } =
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "log-chopper");

        public static void OpenURL(string url) { Console.WriteLine("(opens " + url + ")"); }
    }

    public enum KeyCode { Space, LeftArrow, RightArrow }

    public static class Input
    {
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        /// <summary>The host presses a key for the next frame.</summary>
        public static void Press(KeyCode key) { pressed.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays in real time: isPlaying holds until the clip's length has played, unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1, volume = 1;
        bool playing;
        double startedAt;

        public void Play() { playing = true; startedAt = Time.real; }
        public void Stop() { playing = false; }
        public bool isPlaying => playing && clip != null && (loop || time < clip.length);

        public float time
        {
            get { return playing ? (float)(Time.real - startedAt) : 0; }
            set { startedAt = Time.real - value; }
        }
    }

    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>No state machine: the state a trigger enters is named after the trigger.</summary>
    public class Animator : Behaviour
    {
        public string state { get; private set; } = "Idle";

        public void SetTrigger(string name) { state = name; }
        public void Rebind() { state = "Idle"; }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = state } } };
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 5;
        double startedAt = double.NaN;

        public void Play() { startedAt = Time.scaled; }
        public void Stop() { startedAt = double.NaN; }
        /// <summary>
        /// Playing ends once duration seconds of scaled time have passed, with no looping, unlike a
        /// Unity system set to loop.
        /// </summary>
        public bool isPlaying => Time.scaled - startedAt < duration;
    }

    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>
        /// The impulse is added to velocity as is, as if the mass were 1; Unity divides an impulse
        /// by the body's mass.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { velocity += force; }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public Vector2 velocity;
    }

    public struct Bounds
    {
        public Vector3 size { get; }

        /// <summary>
        /// The centre is dropped and only size is kept, where Unity's Bounds keeps both.
        /// </summary>
        public Bounds(Vector3 center, Vector3 size) { this.size = size; }
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public bool useWorldSpace = true;
        public Gradient colorGradient;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class Sprite : Object { }

    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}
