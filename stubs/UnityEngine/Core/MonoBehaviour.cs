// Part of the stand-in for Unity 4's UnityEngine: MonoBehaviour, message methods, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Behaviours of scene objects in creation order; the frame loop walks this list.
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { Used(); return Coroutines.Start(this, routine); }

        // Unity stops only coroutines started by name; this code starts none by name, so nothing matches.
        public void StopCoroutine(string methodName) { }

        public void Invoke(string methodName, float time) =>
            Coroutines.invokes.Add(new Coroutines.Invocation { owner = this, method = methodName, due = Time.now + time });

        public static void print(object message) => Debug.Log(message);

        internal void Wake()
        {
            if (awoken || destroyed || go.asset) return;
            awoken = true;
            Messages.Call(this, "Awake");
        }

        internal override void MarkDestroyed()
        {
            base.MarkDestroyed();
            all.Remove(this);
            Coroutines.StopAll(this);
        }
    }

    // Message methods are found as Unity does: by name, any access, declared anywhere in the script's class chain.
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // argc -1 accepts a method with 0 or 1 parameter (SendMessage).
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            if (cache.TryGetValue((type, name, argc), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition &&
                        (argc < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == argc));
            return cache[(type, name, argc)] = m;
        }

        internal static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = Find(b.GetType(), name, 0);
            if (m != null) Invoke(b, m, null);
        }

        internal static void Call(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = Find(b.GetType(), name, 1);
            if (m != null) Invoke(b, m, arg);
        }

        // An IEnumerator result runs as a coroutine; an exception is logged and the frame goes on.
        internal static void Invoke(MonoBehaviour b, MethodInfo m, object arg)
        {
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal int frame;
        internal double until;
        internal Coroutine waiter;
        internal Coroutine() { }
    }

    static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();

        internal class Invocation { internal MonoBehaviour owner; internal string method; internal double due; }

        // Runs to the first yield at once, as Unity does.
        internal static Coroutine Start(MonoBehaviour b, IEnumerator routine)
        {
            if (!b.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = b, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.done) return; // stopped while it ran
            if (!more)
            {
                c.done = true;
                running.Remove(c);
                if (c.waiter != null && !c.waiter.done) Step(c.waiter); // the parent goes on at once
                return;
            }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.now + w.seconds;
            else if (c.wait is Coroutine child) { if (child.done) c.wait = null; else child.waiter = c; }
        }

        static bool Ready(Coroutine c)
        {
            if (c.wait is Coroutine) return false; // resumed when the nested coroutine ends
            if (Time.frameCount <= c.frame) return false;
            if (c.wait is WaitForSeconds) return Time.now + 1e-6 >= c.until;
            if (c.wait is WWW www) return www.isDone;
            if (c.wait is AsyncOperation op) return op.isDone;
            return true;
        }

        internal static void Resume()
        {
            foreach (Coroutine c in running.ToArray())
                if (!c.done && Ready(c)) Step(c);
        }

        internal static void StopAll(MonoBehaviour b)
        {
            foreach (Coroutine c in running.Where(c => c.owner == (object)b).ToArray())
            {
                c.done = true;
                running.Remove(c);
            }
        }

        internal static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (Time.now + 1e-6 < i.due) continue;
                invokes.Remove(i);
                MethodInfo m = Messages.Find(i.owner.GetType(), i.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Messages.Invoke(i.owner, m, null);
            }
        }
    }
}
