// Part of the stand-in for Unity 4's UnityEngine: Object.Instantiate (copies of objects with their children and components).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloning
    {
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                Object copy = original.ShallowClone();
                copy.objName = original.objName + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(src, null, map);
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
            root.objName = src.objName + "(Clone)";
            root.transform.localPosition = position ?? src.transform.position;
            root.transform.localRotation = rotation ?? src.transform.rotation;
            foreach (GameObject g in root.Tree().ToArray())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        (c as MonoBehaviour)?.Wake();
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.objName) { tag = src.tag, layer = src.layer, selfActive = src.selfActive };
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (Component c in src.components)
                if (!(c is Transform))
                {
                    var k = (Component)Activator.CreateInstance(c.GetType(), true);
                    g.Attach(k);
                    map[c] = k;
                }
            if (parent != null)
            {
                g.transform.parentT = parent;
                parent.children.Add(g.transform);
            }
            foreach (Transform child in src.transform.children) CopyTree(child.go, g.transform, map);
            return g;
        }

        // Engine components copy their whole state; scripts copy what Unity serializes: public fields
        // (this code marks no private one [SerializeField]), never [NonSerialized] ones.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    if (!engine && !f.IsPublic) continue;
                    object v = f.GetValue(src);
                    if (engine) f.SetValue(dst, Remap(v, map));
                    else if (Copy(v, f.FieldType, map, depth, out object c)) f.SetValue(dst, c);
                }
        }

        // References into the copied hierarchy point at the copies.
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            if (v is Object[] a)
            {
                var r = (Object[])a.Clone();
                for (int i = 0; i < r.Length; i++) r[i] = (Object)Remap(r[i], map);
                return r;
            }
            return v;
        }

        // Unity's serialization of a script field: objects (remapped), plain values, arrays and lists of those,
        // and the game's [Serializable] classes (7 levels deep); anything else is not copied.
        static bool Copy(object v, Type t, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (typeof(Object).IsAssignableFrom(t)) { result = Remap(v, map); return true; }
            // Every value-type field is copied whole here, but Unity does not serialize a field
            // whose type is a game struct without [Serializable], so in a Unity clone such a field
            // keeps its default.
            if (t.IsValueType || t == typeof(string)) return true;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Type e = t.GetElementType();
                var a = (Array)v;
                Array r = Array.CreateInstance(e, a?.Length ?? 0);
                for (int i = 0; i < r.Length; i++)
                {
                    if (!Copy(a.GetValue(i), e, map, depth + 1, out object x)) return false;
                    r.SetValue(x, i);
                }
                result = r;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(t);
                if (v != null)
                    foreach (object x in (IList)v)
                    {
                        if (!Copy(x, e, map, depth + 1, out object y)) return false;
                        l.Add(y);
                    }
                result = l;
                return true;
            }
            if (t.IsClass && !t.IsAbstract && t.IsSerializable && t.Assembly != typeof(object).Assembly && depth < 7
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                result = Activator.CreateInstance(t, true);
                if (v != null) CopyFields(v, result, map, depth + 1);
                return true;
            }
            return false;
        }
    }
}
