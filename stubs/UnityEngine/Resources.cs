// Stand-in for UnityEngine.Resources: an asset is loaded by name from a JSON file in the Resources folder beside the
// program, in place of Unity's serialized asset. The file names the asset's type and sets its serialized fields:
//   { "$type": "Namespace.Class", "_field": 1, "_list": [ ... ], "_child": { "$type": "...", ... }, "_other": { "$ref": "Name" } }
// Nested objects without "$type" take the field's type; "$ref" loads another asset of the folder; enums are given by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        /// <summary>The folder the assets are read from.</summary>
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The asset at that path of the Resources folder, or null when there is none.</summary>
        public static Object Load(string path)
        {
            if (_loaded.TryGetValue(path, out Object asset) && asset != null) return asset;
            string file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file)) return null;
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
            {
                asset = (Object)Read(document.RootElement, typeof(Object));
            }
            asset.name = Path.GetFileName(path);
            return _loaded[path] = asset;
        }

        static object Read(JsonElement json, Type type)
        {
            switch (json.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.String when type.IsEnum:
                    return Enum.Parse(type, json.GetString());
                case JsonValueKind.String:
                    return json.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return json.GetBoolean();
                case JsonValueKind.Number:
                    return type.IsEnum ? Enum.ToObject(type, json.GetInt64()) : Convert.ChangeType(json.GetDouble(), type);
                case JsonValueKind.Array:
                    Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    object[] items = json.EnumerateArray().Select(item => Read(item, element)).ToArray();
                    if (type.IsArray)
                    {
                        Array array = Array.CreateInstance(element, items.Length);
                        items.CopyTo(array, 0);
                        return array;
                    }
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items) list.Add(item);
                    return list;
            }

            if (json.TryGetProperty("$ref", out JsonElement reference)) return Load(reference.GetString());
            if (json.TryGetProperty("$type", out JsonElement typeName)) type = FindType(typeName.GetString());
            object target = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : Activator.CreateInstance(type, true);
            foreach (JsonProperty property in json.EnumerateObject())
            {
                if (property.Name.StartsWith("$")) continue;
                FieldInfo field = Serializer.SerializedFields(type).FirstOrDefault(f => f.Name == property.Name)
                    ?? throw new MissingFieldException(type.Name, property.Name);
                field.SetValue(target, Read(property.Value, field.FieldType));
            }
            if (target is Object named && json.TryGetProperty("$name", out JsonElement name)) named.name = name.GetString();
            return target;
        }

        static Type FindType(string fullName) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
            ?? throw new TypeLoadException(fullName);
    }
}
