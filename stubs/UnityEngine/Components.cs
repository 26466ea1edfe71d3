// Stands in for Unity, which can't run here: animation, sound, light, UI, navigation and scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A state machine's data: transitions from a state (null: from any other) when `when` holds
    // ("Param=Value", a trigger's name, or null: at the end of the one-second clip).
    public class RuntimeAnimatorController
    {
        public string start;
        public (string from, string when, string to)[] transitions;
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        public string state;
        public float normalizedTime;
        /// <summary>
        /// Parameters need no declaring here: any name can be set and tested, where Unity warns
        /// that a parameter does not exist.
        /// </summary>
        public Dictionary<string, float> parameters = new Dictionary<string, float>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                state = value.start;
            }
        }

        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = 1;
        public bool GetBool(string name) => parameters.TryGetValue(name, out float value) && value != 0;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state, normalizedTime = normalizedTime };

        internal void Advance()
        {
            normalizedTime += Time.deltaTime;
            foreach (var t in controller.transitions)
                if ((t.from == null ? t.to != state : t.from == state) && Holds(t.when))
                {
                    state = t.to;
                    normalizedTime = 0;
                    return;
                }
        }

        bool Holds(string when)
        {
            if (when == null)
                return normalizedTime >= 1;
            string[] test = when.Split('=');
            if (test.Length == 2)
                return parameters.TryGetValue(test[0], out float value) && value == float.Parse(test[1]);
            return parameters.Remove(when);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime;
        public bool IsName(string name) => this.name == name;
    }

    public class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, maxDistance = 500, spatialBlend;

        // The sound device's stand-in: the clip's name is printed.
        public void Play() => Console.WriteLine("♪ " + clip.name);
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic { }

    public class Slider : Behaviour
    {
        /// <summary>
        /// Value is not clamped here; Unity's Slider keeps it between minValue and maxValue, 0 to 1
        /// by default.
        /// </summary>
        public float value;
    }

    public class Button : Behaviour
    {
        // A delegate is copied by value, so an instantiated button keeps listeners of its own.
        Action listeners;

        public ButtonClickedEvent onClick => new ButtonClickedEvent { button = this };

        public class ButtonClickedEvent
        {
            internal Button button;
            public void AddListener(Action call) => button.listeners += call;
            public void RemoveAllListeners() => button.listeners = null;
            public void Invoke() => button.listeners?.Invoke();
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3 target;
        public float speed = 3.5f, remainingDistance;
        /// <summary>
        /// autoBraking is never read: Walk keeps full speed up to the destination, where Unity
        /// slows the agent near it.
        /// </summary>
        public bool isStopped, autoBraking = true;

        public Vector3 destination
        {
            get => target;
            set
            {
                target = value;
                remainingDistance = (value - transform.position).magnitude;
            }
        }

        // Walks straight to the destination, turned to face its way.
        internal void Walk()
        {
            Vector3 way = target - transform.position;
            if (way.magnitude > 0)
            {
                transform.rotation = Quaternion.LookRotation(way);
                transform.position += way * (Math.Min(speed * Time.deltaTime, way.magnitude) / way.magnitude);
            }
            remainingDistance = (target - transform.position).magnitude;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single }

    // Loading a scene makes it active; the objects already there stay.
    public static class SceneManager
    {
        static Scene active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// The scene counts as loaded, and sceneLoaded fires, during this call; Unity completes
        /// LoadScene in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = default;
            sceneLoaded = null;
        }
    }
}
