// Part of the stand-in for Unity 4's UnityEngine: Object (null semantics, Destroy, Instantiate, finding objects).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string objName = "";
        [NonSerialized] internal bool destroyed;
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        public string name
        {
            get => this is Component c ? c.go?.objName : objName;
            set { if (this is Component c) c.go.objName = value; else objName = value; }
        }

        static bool Alive(Object o) => (object)o != null && !o.destroyed;

        // Using a destroyed object throws, as in Unity.
        internal void Used()
        {
            // Unity raises MissingReferenceException with this message, while this stub raises
            // NullReferenceException, so a catch written for Unity's type does not match here.
            if (destroyed) throw new NullReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
        }

        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null) return !Alive(y);
            if ((object)y == null) return !Alive(x);
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => Alive(exists);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Destruction happens at the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            if (Alive(obj) && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        internal static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!Alive(o)) return;
            if (o is GameObject g) g.DestroyTree();
            else if (o is Transform t) Debug.LogError("Destroying the transform component is not allowed; destroy the game object instead: " + t.name);
            else if (o is Component c)
            {
                // Only OnDestroy is sent here, unlike Unity, which first sends OnDisable to a
                // behaviour that was enabled.
                if (c is MonoBehaviour b && b.awoken) Messages.Call(b, "OnDestroy");
                c.MarkDestroyed();
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) => Cloning.Instantiate(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloning.Instantiate(original, position, rotation);

        internal Object ShallowClone() => (Object)MemberwiseClone();

        // Every live component of type T on an object active in the hierarchy, in creation order.
        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (GameObject g in GameObject.scene.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        if (c is T t && !c.destroyed) yield return t;
        }

        static List<Object> FindAll(Type type)
        {
            if (type == typeof(GameObject)) return GameObject.scene.Where(g => !g.destroyed && g.activeInHierarchy).Cast<Object>().ToList();
            return Live<Component>().Where(type.IsInstanceOfType).Cast<Object>().ToList();
        }

        public static Object FindObjectOfType(Type type) => FindAll(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = FindAll(type);
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result[i] = found[i];
            return result;
        }
    }
}
