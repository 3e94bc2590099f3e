// Stand-in for Unity: the rendering, audio and physics components the game uses (Camera as an
// orthographic mapping over the 1280 x 720 screen, Renderer/SpriteRenderer, Material,
// TextMesh, colliders, AudioSource printing what it plays) and GUI.Label printing its text when it changes.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Depth = 3,
    }

    public sealed class Camera : Behaviour
    {
        private float m_OrthographicSize = 5f;

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        // World units to pixels: the camera's position is the screen's centre, orthographicSize half its height.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float halfH = orthographicSize;
            float halfW = halfH * aspect;
            return new Vector3(
                (position.x - c.x + halfW) / (2f * halfW) * Screen.width,
                (position.y - c.y + halfH) / (2f * halfH) * Screen.height,
                position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float halfH = orthographicSize;
            float halfW = halfH * aspect;
            return new Vector3(
                position.x / Screen.width * 2f * halfW - halfW + c.x,
                position.y / Screen.height * 2f * halfH - halfH + c.y,
                position.z + c.z);
        }
    }

    public class Material : Object
    {
        internal Material()
        {
        }

        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        private Material m_Material;

        // Each renderer has its own material.
        public Material material
        {
            get
            {
                if (m_Material == null)
                    m_Material = new Material();
                return m_Material;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }

    public sealed class BoxCollider : Component
    {
    }

    public sealed class CircleCollider2D : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        private bool m_Playing;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        // Nothing is heard here, so a clip plays until stopped.
        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public void Play()
        {
            m_Playing = true;
            Debug.Print("[audio] " + (clip != null ? clip.name : "(none)") + (loop ? " (loop)" : string.Empty));
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Debug.Print("[audio] " + (oneShot != null ? oneShot.name : "(none)"));
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }

    public static class GUI
    {
        // The last text shown at each rectangle.
        private static readonly Dictionary<Rect, string> s_Shown = new Dictionary<Rect, string>();

        public static void Label(Rect position, string text)
        {
            string last;
            if (s_Shown.TryGetValue(position, out last) && last == text)
                return;
            s_Shown[position] = text;
            Debug.Print("[gui] " + text);
        }
    }
}
