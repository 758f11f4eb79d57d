// Stand-in for the Unity engine's scene manager, Resources and JsonUtility (not Unity's code). Scenes
// are built by builders that the start registers, since scene files are not written here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name;
        public bool loaded = true;
    }

    public struct Scene
    {
        internal SceneData _data;
        public bool isLoaded => _data != null && _data.loaded;
        /// <summary>
        /// A Scene with no data gives an empty array here. Unity throws an ArgumentException when
        /// asked for the roots of a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() => _data == null ? new GameObject[0] : Engine.Roots(_data).ToArray();
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> _loaded = new List<SceneData>();
        private static SceneData _active = new SceneData { name = "Untitled" };
        private static SceneData _building;

        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };

        /// <summary>The scene that new objects go to: the one being built, else the active one.</summary>
        internal static SceneData TargetScene => _building ?? _active;

        public static Scene GetSceneByName(string name) => new Scene { _data = _loaded.Find(s => s.name == name) };

        /// <summary>
        /// Destroys every object outside DontDestroyOnLoad (their OnDestroy runs), then builds the scene.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            // The old objects are destroyed and the new scene is built before this call returns.
            // Unity's LoadScene completes the switch only on the next frame.
            foreach (GameObject go in Engine._objects.ToArray())
            {
                if (!go._destroyed && go.transform._parent == null && go._scene != DontDestroyScene) Engine.DestroyNow(go);
            }
            foreach (SceneData s in _loaded) s.loaded = false;
            _loaded.Clear();
            _active = Build(sceneName);
        }

        /// <summary>Builds the scene beside the loaded ones on the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Engine.Schedule(() =>
            {
                if (mode == LoadSceneMode.Single) LoadScene(sceneName);
                else Build(sceneName);
            });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Engine.Schedule(() =>
            {
                SceneData scene = _loaded.Find(s => s.name == sceneName);
                if (scene == null) return;
                foreach (GameObject go in Engine.Roots(scene).ToArray()) Engine.DestroyNow(go);
                scene.loaded = false;
                _loaded.Remove(scene);
                if (_active == scene) _active = _loaded.Count > 0 ? _loaded[0] : new SceneData { name = "Untitled" };
            });
        }

        private static SceneData Build(string sceneName)
        {
            if (!_builders.TryGetValue(sceneName, out Action builder))
            {
                // An unregistered name throws here. Unity's LoadScene logs an error for a scene
                // missing from the build and loads nothing.
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been registered.");
            }
            var scene = new SceneData { name = sceneName };
            _loaded.Add(scene);
            SceneData previous = _building;
            _building = scene;
            try
            {
                builder();
            }
            finally
            {
                _building = previous;
            }
            return scene;
        }

        internal static void ResetScenes()
        {
            foreach (SceneData s in _loaded) s.loaded = false;
            _loaded.Clear();
            _active = new SceneData { name = "Untitled" };
            _building = null;
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// A registered asset, else Resources/&lt;path&gt;.json beside the program read into a new
        /// ScriptableObject; null when neither exists.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (_registered.TryGetValue(path, out Object asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!typeof(ScriptableObject).IsAssignableFrom(type) || !File.Exists(file)) return null;
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            so.name = Path.GetFileName(path);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
            return so;
        }
    }

    /// <summary>
    /// JSON of public and [SerializeField] fields, over System.Text.Json. An object reference is
    /// written as null and read from a resource path.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions _options = CreateOptions(false);
        private static readonly JsonSerializerOptions _pretty = CreateOptions(true);

        private static JsonSerializerOptions CreateOptions(bool indented)
        {
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                WriteIndented = indented,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
                TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
            };
            options.Converters.Add(new ResourceReferenceConverter());
            return options;
        }

        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                if (!(info.Properties[i].AttributeProvider is FieldInfo)) info.Properties.RemoveAt(i);
            }
        }

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            var json = new Dictionary<string, object>();
            foreach (FieldInfo f in Engine.SerializedFields(obj.GetType())) json[f.Name] = f.GetValue(obj);
            return obj is Object
                ? JsonSerializer.Serialize(json, prettyPrint ? _pretty : _options)
                : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? _pretty : _options);
        }

        public static T FromJson<T>(string json)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T))) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            if (string.IsNullOrWhiteSpace(json)) return default;
            return JsonSerializer.Deserialize<T>(json, _options);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            foreach (FieldInfo f in Engine.SerializedFields(objectToOverwrite.GetType()))
            {
                if (doc.RootElement.TryGetProperty(f.Name, out JsonElement value))
                {
                    f.SetValue(objectToOverwrite, value.Deserialize(f.FieldType, _options));
                }
            }
        }

        private sealed class ResourceReferenceConverter : JsonConverterFactory
        {
            public override bool CanConvert(Type type) => typeof(Object).IsAssignableFrom(type);

            public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options) =>
                (JsonConverter)Activator.CreateInstance(typeof(Reference<>).MakeGenericType(type));

            private sealed class Reference<T> : JsonConverter<T> where T : Object
            {
                public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) =>
                    reader.TokenType == JsonTokenType.String ? Resources.Load(reader.GetString(), type) as T : null;

                /// <summary>
                /// Unity's ToJson writes an object reference as an object holding its instance ID;
                /// this stub writes null instead.
                /// </summary>
                public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) => writer.WriteNullValue();
            }
        }
    }
}
