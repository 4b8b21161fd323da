// Stand-in for the Unity engine (not Unity): the frame loop. Scripts get Start and Update, coroutines their steps and
// async methods their continuations, all on the thread that runs the frames. The player drives it: it registers how
// each scene is made, presses keys and runs frames.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double wakeAt;
        }

        private static readonly Dictionary<int, System.Action> scenes = new Dictionary<int, System.Action>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly FrameContext context = new FrameContext();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static KeyCode? nextKey, frameKey;

        public static void RegisterScene(int buildIndex, System.Action make)
        {
            scenes[buildIndex] = make;
        }

        // The key is down for the next frame.
        public static void Press(KeyCode key)
        {
            nextKey = key;
        }

        internal static bool Pressed(KeyCode key)
        {
            return frameKey == key;
        }

        internal static void LoadScene(int buildIndex)
        {
            if (!scenes.TryGetValue(buildIndex, out System.Action make))
            {
                System.Console.Error.WriteLine($"Scene {buildIndex} couldn't be loaded: it is not in the build.");
                return;
            }
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (GameObject root in GameObject.roots.ToArray())
            {
                Object.Destroy(root);
            }
            routines.Clear();
            started.Clear();
            RenderSettings.skybox = null;
            // The new scene is built at once, within this call; Unity finishes a LoadScene in the
            // next frame.
            make();
        }

        public static void RunFrame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            frameKey = nextKey;
            nextKey = null;
            MonoBehaviour[] scripts = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour script in scripts)
            {
                if (Alive(script) && started.Add(script))
                {
                    // Only Start and Update are sent here. Unity also sends messages such as
                    // Awake, OnEnable and LateUpdate, which no script gets in this stub.
                    Call(script, "Start");
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                if (Alive(script))
                {
                    Call(script, "Update");
                }
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (!routine.owner.gameObject.activeInHierarchy || (clock.Elapsed.TotalSeconds >= routine.wakeAt && !Step(routine)))
                {
                    routines.Remove(routine);
                }
            }
            context.Pump();
            frameKey = null;
        }

        // Runs frames until no coroutine runs and no async method of a script is pending; at least one.
        public static void RunUntilIdle()
        {
            RunFrame();
            while (routines.Count > 0 || !context.Idle)
            {
                context.Wait(2);
                RunFrame();
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { owner = owner, steps = steps };
            if (Step(routine))
            {
                routines.Add(routine);
            }
        }

        // Runs the coroutine up to its next yield; false when it has ended.
        private static bool Step(Routine routine)
        {
            try
            {
                if (!routine.steps.MoveNext())
                {
                    return false;
                }
            }
            catch (System.Exception e)
            {
                System.Console.Error.WriteLine(e);
                return false;
            }
            // WaitForSeconds is timed here by the real clock; Unity times it in scaled game time.
            routine.wakeAt = clock.Elapsed.TotalSeconds + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0);
            return true;
        }

        private static bool Alive(MonoBehaviour script)
        {
            return script.enabled && script.gameObject.activeInHierarchy;
        }

        private static void Call(MonoBehaviour script, string message)
        {
            try
            {
                script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes)?.Invoke(script, null);
            }
            catch (TargetInvocationException e)
            {
                System.Console.Error.WriteLine(e.InnerException);
            }
        }

        // Runs what async methods post between frames, and counts the async void methods still pending.
        private class FrameContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback callback, object state)> posted = new Queue<(SendOrPostCallback, object)>();
            private int pending;

            public bool Idle
            {
                get
                {
                    lock (posted)
                    {
                        return pending == 0 && posted.Count == 0;
                    }
                }
            }

            public override void Post(SendOrPostCallback callback, object state)
            {
                lock (posted)
                {
                    posted.Enqueue((callback, state));
                    Monitor.Pulse(posted);
                }
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref pending);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref pending);
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            public void Wait(int milliseconds)
            {
                lock (posted)
                {
                    if (posted.Count == 0)
                    {
                        Monitor.Wait(posted, milliseconds);
                    }
                }
            }

            public void Pump()
            {
                while (true)
                {
                    (SendOrPostCallback callback, object state) next;
                    lock (posted)
                    {
                        if (posted.Count == 0)
                        {
                            return;
                        }
                        next = posted.Dequeue();
                    }
                    try
                    {
                        next.callback(next.state);
                    }
                    catch (System.Exception e)
                    {
                        System.Console.Error.WriteLine(e);
                    }
                }
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Every object of the loaded scene goes; the scene of that number is made, and starts on the next frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.LoadScene(sceneBuildIndex);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; } = "";
    }

    public class InputField : Component
    {
        /// <summary>
        /// Setting text raises no event here; Unity's InputField raises onValueChanged.
        /// </summary>
        public string text { get; set; } = "";
    }

    public class Slider : Component
    {
        /// <summary>
        /// Any value is kept as set and no event is raised; Unity's Slider clamps to its minValue
        /// to maxValue range and raises onValueChanged.
        /// </summary>
        public float value { get; set; }
    }

    public class Dropdown : Component
    {
        /// <summary>
        /// Kept as set with no event; Unity's Dropdown keeps the value within its options and
        /// raises onValueChanged.
        /// </summary>
        public int value { get; set; }
    }
}
