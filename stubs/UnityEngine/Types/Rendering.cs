// Stand-in for UnityEngine (Unity engine API), written for this port: Camera, renderers, ParticleSystem,
// Animator, audio components. They hold their values and draw/play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // the game's scenes are laid out for an orthographic size of 9.6 (100 px a unit on 1080x1920, see ResizeCamera)
        public float orthographicSize = 9.6f;
        public bool orthographic = true;
        public float fieldOfView = 60f;
        public Rect pixelRect = new Rect(0, 0, Screen.width, Screen.height);

        // the first enabled camera tagged MainCamera, else the first enabled camera
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled)
                        continue;
                    if (c.CompareTag("MainCamera"))
                        return c;
                    if (first == null)
                        first = c;
                }
                return first;
            }
        }

        // plain orthographic maths around the camera's position (its rotation is ignored)
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float half = Screen.height / 2f;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / half * orthographicSize,
                               c.y + (p.y - half) / half * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float half = Screen.height / 2f;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / orthographicSize * half + Screen.width / 2f,
                               (p.y - c.y) / orthographicSize * half + half, p.z - c.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteDrawMode drawMode;
        public Vector2 size = Vector2.one;
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true, loop;
        public int numCornerVertices, numCapVertices;

        public int positionCount
        {
            get => positions.Length;
            set { var p = new Vector3[System.Math.Max(0, value)]; System.Array.Copy(positions, p, System.Math.Min(p.Length, positions.Length)); positions = p; }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public void SetPositions(Vector3[] ps)
        {
            for (int i = 0; i < ps.Length && i < positions.Length; i++)
                positions[i] = ps[i];
        }

        public int GetPositions(Vector3[] ps)
        {
            int n = System.Math.Min(ps.Length, positions.Length);
            System.Array.Copy(positions, ps, n);
            return n;
        }

        // the old API forms, still called by the game
        public void SetVertexCount(int count) => positionCount = count;
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class ParticleSystem : Component
    {
        bool playing;
        Color startColor = Color.white;

        // the old API form of main.startLifetime
        public float startLifetime = 5f;

        public bool isPlaying => playing;
        public bool isStopped => !playing;

        public MainModule main => new MainModule(this);

        // Play and Stop act on the child systems too, as Unity's withChildren default
        public void Play() { foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.playing = true; }
        public void Stop() { foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.playing = false; }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor
            {
                get => new MinMaxGradient(system.startColor);
                set => system.startColor = value.color;
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) { this.color = color; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public float speed = 1f;

        public void SetBool(string name, bool value) => bools[name] = value;
    }

    // the legacy animation component: it has no clips here, so there is nothing to play
    public class Animation : Behaviour
    {
        public bool Play() => false;
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;

        public AudioClip clip;
        public float volume = 1f;

        // no audio here: a source plays until stopped
        public bool isPlaying => playing && !paused;

        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }
        // a one-shot sound does not change isPlaying
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }
}
