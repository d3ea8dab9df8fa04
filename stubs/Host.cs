// Stand-in for the Unity engine: the host's side, which the start and the tests call to play the
// player loop (register a scene builder, run a frame, press a key or mouse button, read the quit flag).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        // Set by Application.Quit.
        public static bool quit;
        // The name of the scene last loaded.
        public static string scene;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static string pending;
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static MainThread mainThread = new MainThread();
        static double time;

        public static void AddScene(string name, Action build) => builders[name] = build;

        // Pressed for the next frame only.
        public static void Press(KeyCode key) => pressed.Add(key);

        // Drops every object, coroutine and pending call, as a new run of the program would.
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            touching.Clear();
            mainThread = new MainThread();
            pending = null;
            quit = false;
        }

        public static void Frame(float deltaTime)
        {
            var outer = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(mainThread);
            Time.deltaTime = deltaTime;
            time += deltaTime;
            mainThread.Run();

            // Objects made during a Start are started in the same frame.
            for (List<MonoBehaviour> fresh; (fresh = Behaviours().Where(b => !b.started).ToList()).Count > 0;)
                foreach (var b in fresh)
                {
                    b.started = true;
                    b.Send("Start");
                }
            Physics(deltaTime);
            foreach (var b in Behaviours().Where(b => b.started)) b.Send("Update");
            foreach (var r in routines.ToArray())
            {
                if (r.owner.gameObject.dead) routines.Remove(r);
                else if (r.wake <= time)
                {
                    routines.Remove(r);
                    Step(r);
                }
            }

            if (pending != null)
            {
                doomed.AddRange(objects.Where(o => !o.kept));
                scene = pending;
                pending = null;
                Console.WriteLine("scene: " + scene);
                builders[scene]();
            }
            foreach (var o in doomed)
            {
                o.dead = true;
                objects.Remove(o);
            }
            doomed.Clear();
            pressed.Clear();
            SynchronizationContext.SetSynchronizationContext(outer);
        }

        static List<MonoBehaviour> Behaviours() =>
            Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        // Bodies fall by their gravityScale; boxes that start to overlap get the enter messages.
        static void Physics(float deltaTime)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.fall -= 9.81f * body.gravityScale * deltaTime;
                body.transform.position.y += body.fall * deltaTime;
            }
            var colliders = Object.FindObjectsOfType<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject != b.gameObject && a.Distance(b.transform.position, b.size.x / 2, b.size.y / 2) == 0) now.Add((a, b));
                }
            foreach (var (a, b) in now.Except(touching).ToList())
            {
                if (a.isTrigger || b.isTrigger)
                {
                    a.gameObject.Send("OnTriggerEnter2D", b);
                    b.gameObject.Send("OnTriggerEnter2D", a);
                }
                else
                {
                    a.gameObject.Send("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                    b.gameObject.Send("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                }
            }
            touching = now;
        }

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double wake;
        }

        // Runs a coroutine to its next WaitForSeconds, which counts game time.
        internal static void Step(Routine r) => Guard(() =>
        {
            if (r.steps.MoveNext())
            {
                r.wake = time + ((WaitForSeconds)r.steps.Current).seconds;
                routines.Add(r);
            }
        });

        // As the engine does, a script's exception is logged and the frame goes on.
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Console.Error.WriteLine(e is TargetInvocationException ? e.InnerException : e); }
        }

        // An await in a script resumes on the main thread, in the next frame.
        class MainThread : SynchronizationContext
        {
            readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue(() => d(state));
            public void Run()
            {
                while (queue.TryDequeue(out var work)) Guard(work);
            }
        }
    }
}
