// Stand-in for the Unity engine (UnityEngine Resources, ScriptableObject, TextAsset, Sprite, Mesh, serialization attributes): not the real engine; only what the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; } = "";
    }

    /// <summary>Only the name is known (the file name without extension); the image is not decoded.</summary>
    public class Sprite : Object { }

    public class Mesh : Object { }

    /// <summary>
    /// Assets are files under root: the path with any extension. The same asset object comes back
    /// for the same path and type.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static string root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ClearCache() => cache.Clear();

        public static T Load<T>(string path) where T : Object
        {
            if (cache.TryGetValue((path, typeof(T)), out Object hit) && hit != null) { return (T)hit; }
            string file = Find(path);
            if (file == null) { return null; }
            Object asset;
            if (typeof(T) == typeof(TextAsset)) { asset = new TextAsset { text = System.IO.File.ReadAllText(file) }; }
            else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
            {
                asset = (Object)JsonConvert.DeserializeObject(System.IO.File.ReadAllText(file), typeof(T), Serialization.Settings(false));
            }
            else { asset = (Object)Activator.CreateInstance(typeof(T), true); }
            if (asset == null) { return null; }
            asset.name = Path.GetFileNameWithoutExtension(file);
            cache[(path, typeof(T))] = asset;
            return (T)asset;
        }

        /// <summary>Folder and file names are matched ignoring case (an exact match wins), the extension is free.</summary>
        static string Find(string path)
        {
            string[] parts = path.Split('/', '\\');
            string dir = root;
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
            {
                dir = Directory.Exists(dir) ? Pick(Directory.GetDirectories(dir), Path.GetFileName, parts[i]) : null;
            }
            return dir != null && Directory.Exists(dir) ? Pick(Directory.GetFiles(dir), Path.GetFileNameWithoutExtension, parts[parts.Length - 1]) : null;
        }

        static string Pick(string[] entries, Func<string, string> key, string wanted)
        {
            return entries.Where(e => string.Equals(key(e), wanted, StringComparison.OrdinalIgnoreCase))
                .OrderBy(e => key(e) == wanted ? 0 : 1).ThenBy(e => e, StringComparer.Ordinal).FirstOrDefault();
        }
    }

    /// <summary>
    /// JSON as Unity serializes: public fields and [SerializeField] non-public ones (no properties),
    /// with ISerializationCallbackReceiver called around it. Shared by Resources and ES3.
    /// </summary>
    internal static class Serialization
    {
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType) { chain.Insert(0, t); }
                return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    .Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }
        }

        /// <summary>Saved and loaded as the name of a live object of the declared type.</summary>
        sealed class ReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Object o = (Object)value;
                if (o == null) { writer.WriteNull(); } else { writer.WriteValue(o.name); }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return reader.TokenType == JsonToken.String ? Object.FindLive(objectType, (string)reader.Value) : null;
            }
        }

        static readonly FieldResolver resolver = new FieldResolver();

        /// <param name="references">Write UnityEngine.Object values as references to live objects (ES3).</param>
        internal static JsonSerializerSettings Settings(bool references)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = resolver,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                DateParseHandling = DateParseHandling.None,
            };
            if (references) { settings.Converters.Add(new ReferenceConverter()); }
            return settings;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Nothing here is called; the game's scripts only name the namespace.</summary>
    internal static class SceneManagementNamespace { }
}
