// Part of the stand-in for Unity 4's UnityEngine: Component and Behaviour, with the Unity 4 component shortcuts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public Renderer renderer => GetComponent<Renderer>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Collider collider => GetComponent<Collider>();
        public AudioSource audio => GetComponent<AudioSource>();
        public GUIText guiText => GetComponent<GUIText>();

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() where T : Component => go.GetComponent<T>();

        public Component[] GetComponentsInChildren(Type t)
        {
            var found = new List<Component>();
            go.InChildren(t, found);
            Component[] result = (Component[])Array.CreateInstance(t, found.Count);
            found.CopyTo(result);
            return result;
        }

        public T[] GetComponentsInChildren<T>() where T : Component => (T[])GetComponentsInChildren(typeof(T));

        internal virtual void MarkDestroyed() => destroyed = true;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain flag, so setting it sends no OnEnable or OnDisable, whereas Unity sends
        /// those when a behaviour's enabled state changes.
        /// </summary>
        public bool enabled { get; set; } = true;
    }
}
