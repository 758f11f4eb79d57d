// Stand-in for the Unity engine's plain modules (not Unity's code): camera, screen, cursor, animator,
// renderers, textures, materials and the navigation agent, holding what the game gives them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first active, enabled camera.</summary>
        public static Camera main
        {
            get
            {
                // Takes the first enabled camera on an active object in component order, with no
                // tag check, where Unity's Camera.main looks for a camera tagged MainCamera.
                foreach (Component c in Engine._components)
                {
                    if (c is Camera cam && !cam._destroyed && cam.enabled && cam.gameObject.activeInHierarchy) return cam;
                }
                return null;
            }
        }

        /// <summary>Orthographic: the screen centre is the camera's position, the screen height 2 × size.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * unitsPerPixel, p.y + (position.y - Screen.height / 2f) * unitsPerPixel, p.z + position.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080 here, where Unity reports the current window or
        /// display size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public float speed = 1f;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public void SetTrigger(string name) => _parameters[name] = true;
        public void ResetTrigger(string name) => _parameters[name] = false;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out object v) && v is bool b && b;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored here: the sprite keeps only the texture and its name.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture?.name };
    }

    /// <summary>Pixels kept in memory.</summary>
    public class Texture2D : Object
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != _pixels.Length) throw new ArgumentException("Array size must match the texture size");
            _pixels = (Color[])colors.Clone();
        }

        public void Apply() { }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var pair in source._ints) _ints[pair.Key] = pair.Value;
        }

        public void SetInt(string name, int value) => _ints[name] = value;
        public int GetInt(string name) => _ints.TryGetValue(name, out int v) ? v : 0;
    }

    public class TrailRenderer : Behaviour
    {
        public void Clear() { }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Moves straight toward its destination at its speed each frame; no mesh, no avoidance.</summary>
    public class NavMeshAgent : Behaviour
    {
        private Vector3 _destination;
        private bool _hasDestination;

        public float speed = 3.5f;
        public Vector3 velocity { get; private set; }

        public Vector3 destination
        {
            get => _hasDestination ? _destination : transform.position;
            set { _destination = value; _hasDestination = true; }
        }

        private void Update()
        {
            velocity = Vector3.zero;
            if (!_hasDestination) return;
            Vector3 pos = transform.position;
            Vector2 to = (Vector2)(_destination - pos);
            float step = speed * Time.deltaTime, dist = to.magnitude;
            Vector2 move = dist <= step ? to : to / dist * step;
            transform.position = pos + (Vector3)move;
            velocity = (Vector3)move / Time.deltaTime;
        }

        private void OnDisable()
        {
            velocity = Vector3.zero;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float pointLightOuterAngle;
        public float pointLightInnerAngle;
        public float pointLightOuterRadius;
    }

    public class ShadowCaster2D : Behaviour { }
}
