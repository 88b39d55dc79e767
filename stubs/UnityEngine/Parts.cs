// Stand-in for Unity's sound, camera, renderer, particle and immediate-mode GUI parts: they keep or print what they are asked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; Print(clip); }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { Print(clip); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Print(clip); }

        static void Print(AudioClip clip) { if (clip != null) Console.WriteLine("[Audio] play " + clip.name); }
    }

    public class Camera : Behaviour
    {
        // Seen from above: a world point's x and z offsets from the camera, in units, become pixels from the screen centre.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(Screen.width / 2f + d.x, Screen.height / 2f + d.z, -d.y);
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        Material own;
        public Material material { get { return own ?? (own = new Material()); } set { own = value; } }
        public string sortingLayerName = "Default";
    }

    public class MeshRenderer : Renderer { }

    // Alive for `duration` seconds after it is enabled or played.
    public class ParticleSystem : Component
    {
        public float duration = 1;
        float startTime;

        void OnEnable() { startTime = Time.time; }
        public void Play() { startTime = Time.time; }
        public bool IsAlive(bool withChildren)
        {
            return withChildren ? Array.Exists(GetComponentsInChildren<ParticleSystem>(), p => p.IsAlive(false)) : Time.time < startTime + duration;
        }
    }

    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public static class GUI
    {
        static string tap;
        static List<string> drawing = new List<string>();

        // What the last frame's OnGUI drew: labels, and buttons as "[label]" (for the player's show).
        public static List<string> Shown { get; private set; } = new List<string>();

        // The player taps a GUI button by its label: GUI.Button with that label returns true in the next frame's OnGUI.
        public static void Tap(string label) { tap = label; }

        public static bool Button(Rect position, string text) { drawing.Add("[" + text + "]"); return text == tap; }
        public static void Label(Rect position, string text) { drawing.Add(text); }

        internal static void EndFrame() { Shown = drawing; drawing = new List<string>(); tap = null; }
    }

    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
