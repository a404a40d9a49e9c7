// Part of the stand-in for Unity 4's UnityEngine: GameObject (components, activity, finding, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // The scene's objects in creation order; registered prefabs (assets) are not in it.
        internal static readonly List<GameObject> scene = new List<GameObject>();
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool selfActive = true, keepOnLoad, asset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            objName = name;
            Attach(new Transform());
            scene.Add(this);
        }

        /// <summary>
        /// Any string can be set here, whereas Unity throws when the tag is not defined in its tag
        /// list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => (Transform)components[0];
        public Renderer renderer => GetComponent<Renderer>();
        public GUITexture guiTexture => GetComponent<GUITexture>();

        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (transform.parentT == null || transform.parentT.go.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (was != activeInHierarchy) ActiveChanged();
        }

        // After activeInHierarchy flipped: wake the behaviours down the tree, or stop their coroutines.
        internal void ActiveChanged()
        {
            bool now = activeInHierarchy;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b) { if (now) b.Wake(); else Coroutines.StopAll(b); }
            foreach (Transform child in transform.children.ToArray())
                if (child.go.selfActive) child.go.ActiveChanged();
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b && !asset) MonoBehaviour.all.Add(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            // An object holds one renderer, as in Unity.
            if (typeof(Renderer).IsAssignableFrom(componentType) && GetComponent(typeof(Renderer)) != null)
            {
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because it conflicts with the existing Renderer derived component!");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour b && activeInHierarchy) b.Wake();
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        // Components of the type on this object and its descendants, active objects only (as Unity's default).
        internal void InChildren(Type type, List<Component> found)
        {
            if (!activeInHierarchy) return;
            found.AddRange(components.Where(type.IsInstanceOfType));
            foreach (Transform child in transform.children.ToArray()) child.go.InChildren(type, found);
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject g in child.go.Tree()) yield return g;
        }

        /// <summary>
        /// This matches the whole name only, whereas Unity's Find also accepts a path with '/' and
        /// walks the hierarchy along it.
        /// </summary>
        public static GameObject Find(string name) => scene.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.objName == name);
        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws for it.
        /// </summary>
        public static GameObject FindWithTag(string tag) => scene.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.tag == tag);

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        // Calls every method of that name on this object's behaviours (inactive objects get no messages).
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in components.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed && Messages.Find(b.GetType(), methodName, -1) is var m && m != null)
                    {
                        received = true;
                        Messages.Invoke(b, m, value);
                    }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // OnDestroy on the whole tree, then everything is destroyed and unlinked.
        internal void DestroyTree()
        {
            GameObject[] tree = Tree().ToArray();
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour b && b.awoken && !b.destroyed) Messages.Call(b, "OnDestroy");
            transform.parentT?.children.Remove(transform);
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.MarkDestroyed();
                scene.Remove(g);
            }
        }

        // A registered prefab leaves the scene: no frames, not found, kept over level loads; clones are scene objects.
        internal void MakeAsset()
        {
            foreach (GameObject g in Tree().ToArray())
            {
                g.asset = true;
                scene.Remove(g);
                foreach (Component c in g.components)
                    if (c is MonoBehaviour b) { MonoBehaviour.all.Remove(b); Coroutines.StopAll(b); }
            }
            selfActive = true;
        }
    }
}
