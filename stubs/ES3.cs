// Replacement for the Easy Save 3 plug-in (class ES3): JSON files via Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// One JSON object per file under Application.persistentDataPath, key to value. Public fields are
/// saved; a UnityEngine.Object anywhere in a value is saved as its name and loaded as the live object
/// of the declared type with that name.
/// </summary>
public static class ES3
{
    static readonly JsonSerializer serializer = JsonSerializer.Create(Serialization.Settings(true));

    static string PathOf(string file) => Path.Combine(Application.persistentDataPath, file);

    static JObject Read(string path)
    {
        using (var reader = new JsonTextReader(new StringReader(System.IO.File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
        {
            return JObject.Load(reader);
        }
    }

    public static void Save<T>(string key, T value, string file)
    {
        string path = PathOf(file);
        JObject doc = System.IO.File.Exists(path) ? Read(path) : new JObject();
        doc[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        System.IO.File.WriteAllText(path, doc.ToString(Formatting.Indented));
    }

    /// <summary>Throws FileNotFoundException without the file and KeyNotFoundException without the key.</summary>
    public static T Load<T>(string key, string file)
    {
        string path = PathOf(file);
        if (!System.IO.File.Exists(path)) { throw new FileNotFoundException("File \"" + path + "\" could not be found.", path); }
        if (!Read(path).TryGetValue(key, out JToken token)) { throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + file + "\"."); }
        return token.ToObject<T>(serializer);
    }

    public static void DeleteFile(string file)
    {
        string path = PathOf(file);
        if (System.IO.File.Exists(path)) { System.IO.File.Delete(path); }
    }
}
