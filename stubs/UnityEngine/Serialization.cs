// Stand-in for Unity's serializer: which fields it keeps, the non-null defaults it gives them, and Instantiate's deep copy,
// which points references inside the copied tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized]; the
        /// stand-in's own engine types keep all their state.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                list.AddRange(t.GetFields(Fields).Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !IsDelegate(f.FieldType)
                    && (engineType || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType)))));
            }
            return _fields[type] = list.ToArray();
        }

        static bool IsDelegate(Type type) => typeof(Delegate).IsAssignableFrom(type);

        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            // Unity skips nested containers such as jagged arrays and lists of lists. Here a
            // one-dimensional array or a List<> counts whenever its element type does, so int[][]
            // and List<List<int>> are kept.
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            if (type.Assembly == typeof(Object).Assembly) return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsInterface
                && !(type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type));
        }

        /// <summary>Gives null strings, arrays, lists and [Serializable] classes an empty value, as Unity's serializer does.</summary>
        internal static void InitFields(object target, int depth = 0)
        {
            // Unity's serializer stops at a depth of ten. This stub stops filling nested classes
            // after depth 7, so levels below the eighth stay null.
            if (depth > 7) return;
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null || typeof(Object).IsAssignableFrom(field.FieldType)) continue;
                object value = NewEmpty(field.FieldType);
                if (value == null) continue;
                if (!field.FieldType.IsValueType && !(value is string) && !(value is IEnumerable)) InitFields(value, depth + 1);
                field.SetValue(target, value);
            }
        }

        static object NewEmpty(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsValueType || type.IsAbstract || type.IsInterface) return null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.Assembly == typeof(Object).Assembly || !type.IsDefined(typeof(SerializableAttribute), false)) return null;
            return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
        }

        /// <summary>Copies a serialized value: Unity objects are remapped (or kept), lists, arrays and classes copied deeply.</summary>
        internal static object Copy(object value, IDictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case string _:
                    return value;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Copy(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(Copy(item, map));
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            if (!IsSerializable(type)) return value;
            object copy = type.IsValueType ? value
                : type.GetConstructor(Fields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map);
            return copy;
        }

        internal static void CopyFields(object source, object target, IDictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
                field.SetValue(target, Copy(field.GetValue(source), map));
        }
    }

    /// <summary>Instantiate: clones a GameObject tree with its components, or a ScriptableObject.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            if (original is ScriptableObject asset)
            {
                var assetCopy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
                Serializer.CopyFields(asset, assetCopy, map);
                assetCopy.name = asset.name + "(Clone)";
                return assetCopy;
            }

            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform))
                    Serializer.CopyFields(pair.Key, pair.Value, map);

            root._scene = SceneManager.GetActiveScene();
            root._activeSelf = false;
            if (parent != null) root._transform.SetParent(parent, false);
            root._activeSelf = source._activeSelf;
            if (root.activeInHierarchy)
                foreach (GameObject go in Runtime.Subtree(root).Where(g => g.activeInHierarchy).ToList())
                    foreach (Component c in go.LiveComponents.ToList()) Runtime.Activate(c);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, new Scene(Scene.AssetHandle), source._transform is RectTransform);
            copy.tag = source.tag;
            copy._activeSelf = source._activeSelf;
            copy._transform.CopyLocal(source._transform);
            map[source] = copy;
            map[source._transform] = copy._transform;
            foreach (Component c in source.LiveComponents.Where(c => !(c is Transform)))
            {
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                component._gameObject = copy;
                copy._components.Add(component);
                map[c] = component;
            }
            foreach (Transform child in source._transform._children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy._transform._parent = copy._transform;
                copy._transform._children.Add(childCopy._transform);
            }
            return copy;
        }
    }
}
