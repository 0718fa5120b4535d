// Stand-in for the Unity engine (see the README): the world and its frame step, which the start and the tests
// drive; the engine's own player loop is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour, IEnumerator)> routines = new List<(MonoBehaviour, IEnumerator)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Destroys every object and sets the clock back, for a new scene.
        public static void Reset()
        {
            objects.ToList().ForEach(Kill);
            destroyQueue.Clear();
            routines.Clear();
            Time.time = 0;
        }

        // One frame: physics, Start for new scripts, Update, the agents, coroutines, then the destroyed objects go.
        public static void Step()
        {
            Time.time += Time.deltaTime;
            Physics.Step();
            List<MonoBehaviour> scripts = Live<MonoBehaviour>();
            foreach (MonoBehaviour script in scripts.Where(s => !s.started && Runs(s)))
            {
                script.started = true;
                Send(script, "Start");
            }
            foreach (MonoBehaviour script in scripts.Where(Runs))
            {
                Send(script, "Update");
            }
            Live<NavMeshAgent>().ForEach(agent => agent.Move());
            foreach ((MonoBehaviour owner, IEnumerator routine) in routines.ToList())
            {
                if (owner.destroyed || !owner.gameObject.activeInHierarchy || !routine.MoveNext())
                {
                    routines.Remove((owner, routine));
                }
            }
            Array.Clear(Input.down);
            Array.Clear(Input.up);
            destroyQueue.ToList().ForEach(Kill);
            destroyQueue.Clear();
        }

        internal static List<T> Live<T>() where T : Component
        {
            return objects.SelectMany(g => g.components.OfType<T>()).Where(Runs).ToList();
        }

        static bool Runs(Component c)
        {
            return !c.destroyed && c.gameObject.activeInHierarchy && (c is not Behaviour b || b.enabled);
        }

        // Calls the script's message method of that name, private or public, where it has one.
        internal static void Send(Component c, string message, params object[] args)
        {
            if (!messages.TryGetValue((c.GetType(), message), out MethodInfo method))
            {
                method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(c.GetType(), message)] = method;
            }
            method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static void Kill(Object o)
        {
            o.destroyed = true;
            if (o is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            if (o is GameObject g)
            {
                objects.Remove(g);
                g.transform.destroyed = true;
                g.components.ForEach(k => k.destroyed = true);
                g.transform.children.ToList().ForEach(t => Kill(t.gameObject));
                g.transform.SetParent(null);
            }
        }
    }
}
