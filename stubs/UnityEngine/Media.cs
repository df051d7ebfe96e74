// Stand-in for UnityEngine: Camera, audio, Animator and sprites (state only; nothing is drawn or heard).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Orthographic mapping between screen pixels and world units around the camera's world
    /// position (its rotation is ignored; it looks along +z).
    /// </summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Scene.objects)
                {
                    if (go.destroyed || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 cam = transform.position;
            return new Vector3(
                cam.x + (screen.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                cam.y + (screen.y / Screen.height - 0.5f) * 2f * orthographicSize,
                cam.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 cam = transform.position;
            return new Vector3(
                ((world.x - cam.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((world.y - cam.y) / (2f * orthographicSize) + 0.5f) * Screen.height,
                world.z - cam.z);
        }

        /// <summary>From the screen point at the camera's depth, straight ahead (+z).</summary>
        public Ray ScreenPointToRay(Vector3 screen)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
            return new Ray(origin, Vector3.forward);
        }
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>Keeps the play state; Play sets isPlaying, Stop and Pause clear it.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool mute;
        bool playing;

        public bool isPlaying => playing;

        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
    }

    /// <summary>
    /// Triggers only, no state machine: a trigger stays set until ResetTrigger.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }
}
