// Stands in for Unity, which can't run here: the frame loop, the clock, input, dice and console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Not Unity's: what the host calls to run the world.
    public static class Engine
    {
        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(MonoBehaviour owner, IEnumerator body, float due)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        internal static List<(GameObject obj, float due)> destroys = new List<(GameObject, float)>();

        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            destroys.Clear();
            Time.time = 0;
            Input.SetFrame(new KeyCode[0], 0, 0);
            Input.EndFrame();
            SceneManager.Reset();
            NetworkServer.Reset();
            Physics.contacts.Clear();
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> live = Live<MonoBehaviour>();
            foreach (MonoBehaviour b in live)
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (MonoBehaviour b in live)
                if (Runs(b))
                    Send(b, "Update");
            foreach (NavMeshAgent a in Live<NavMeshAgent>())
                if (a.enabled && !a.isStopped)
                    a.Walk();
            foreach (Animator a in Live<Animator>())
                if (a.enabled)
                    a.Advance();
            foreach (NetworkBehaviour b in Live<NetworkBehaviour>())
                b.CheckHooks();
            // Trigger contacts are handled after Update, animation and hooks; Unity runs its
            // physics step and trigger messages before Update.
            Physics.Contacts();
            foreach (var r in routines.ToArray())
                if (!objects.Contains(r.owner.gameObject))
                    routines.Remove(r);
                else if (r.due <= Time.time + 0.001f)
                    Resume(r);
            foreach (var d in destroys.ToArray())
                if (d.due <= Time.time + 0.001f)
                {
                    destroys.Remove(d);
                    d.obj.Remove();
                }
            Input.EndFrame();
        }

        internal static List<T> Live<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        internal static bool Runs(Behaviour b) => b.enabled && b.gameObject.activeInHierarchy;

        internal static IEnumerable<FieldInfo> Fields(Type t) => t == null ? [] : t.GetFields(All | BindingFlags.DeclaredOnly).Concat(Fields(t.BaseType));

        internal static void Send(Component c, string method, params object[] args)
        {
            MethodInfo m = c.GetType().GetMethod(method, All);
            if (m == null || m.GetParameters().Length != args.Length)
                return;
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Print(e.InnerException, c.GetType().Name + "." + method);
            }
        }

        internal static void Resume((MonoBehaviour owner, IEnumerator body, float due) r)
        {
            routines.Remove(r);
            try
            {
                if (r.body.MoveNext())
                    routines.Add((r.owner, r.body, Time.time + ((r.body.Current as WaitForSeconds)?.seconds ?? 0)));
            }
            catch (Exception e)
            {
                Print(e, r.owner.GetType().Name);
            }
        }

        static void Print(Exception e, string where) => Console.WriteLine($"{e.GetType().Name}: {e.Message} ({where})");
    }

    public static class Time
    {
        public static float deltaTime, time;
    }

    public enum KeyCode { A, D, F, J, O, P, S, W, F1, LeftShift, Mouse0, Mouse1 }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = held;
        static float mouseX, mouseY;

        // Not Unity's: the host sets the keys held in this frame and the mouse's movement.
        public static void SetFrame(IEnumerable<KeyCode> keys, float x, float y)
        {
            held = new HashSet<KeyCode>(keys);
            mouseX = x;
            mouseY = y;
        }

        internal static void EndFrame()
        {
            last = held;
            mouseX = mouseY = 0;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
        public static bool GetKeyUp(KeyCode key) => last.Contains(key) && !held.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        /// <summary>
        /// Horizontal and Vertical jump straight to −1, 0 or 1 with no smoothing, and an unknown
        /// axis name reads the mouse's Y, where Unity throws.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => Axis(KeyCode.D, KeyCode.A),
            "Vertical" => Axis(KeyCode.W, KeyCode.S),
            "Mouse X" => mouseX,
            _ => mouseY
        };

        static float Axis(KeyCode plus, KeyCode minus) => (GetKey(plus) ? 1 : 0) - (GetKey(minus) ? 1 : 0);
    }

    public static class Random
    {
        static System.Random dice = new System.Random();
        /// <summary>
        /// Unless min equals max, the result never reaches max, while Unity's float Range includes
        /// it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)dice.NextDouble() * (max - min);
        public static int Range(int min, int max) => dice.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Draws nothing; Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
