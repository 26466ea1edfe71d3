// Stands in for Unity, which can't run here: objects, their components and transforms, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // The copy is a root; fields that point inside the original point at the copy's parts.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = original.Copy(map);
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                foreach (var f in Engine.Fields(c.GetType()))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out object mine))
                        f.SetValue(c, mine);
                    else if (v is ICollection && !(v is Array))
                        f.SetValue(c, Activator.CreateInstance(v.GetType(), v));
                }
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            return copy;
        }

        public static void Destroy(GameObject obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));
        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() => Engine.Live<T>().ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool active => activeSelf;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => InChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => InChildren<T>().ToArray();

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(InChildren<T>());
        }

        /// <summary>
        /// Inactive objects are searched too, so this stub's GetComponentInChildren and
        /// GetComponentsInChildren also return components on inactive children, unlike Unity, which
        /// skips them by default.
        /// </summary>
        IEnumerable<T> InChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.InChildren<T>()));

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
                if (Engine.Runs(b))
                    Engine.Send(b, methodName, value == null ? new object[0] : new[] { value });
        }

        /// <summary>
        /// A name with slashes is compared here as one whole name, unlike Unity, which reads it as
        /// a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        /// <summary>
        /// A tag that is not defined just gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);

        internal GameObject Copy(Dictionary<object, object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                Component mine = c.Copy();
                mine.gameObject = copy;
                copy.components.Add(mine);
                map[c] = mine;
            }
            foreach (Transform child in transform.children)
                child.gameObject.Copy(map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal void Remove()
        {
            foreach (Transform t in GetComponentsInChildren<Transform>())
                Engine.objects.Remove(t.gameObject);
            transform.parent?.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;

        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal Component Copy()
        {
            var c = (Component)MemberwiseClone();
            c.started = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Engine.Resume((this, routine, 0));
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Engine.All).Invoke(this, null));
        /// <summary>
        /// Here any coroutine of that method stops, even one started from an IEnumerator, unlike
        /// Unity, which stops by name only coroutines started by name.
        /// </summary>
        public void StopCoroutine(string methodName) => Engine.routines.RemoveAll(r => r.owner == this && r.body.GetType().Name.StartsWith("<" + methodName + ">"));
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class SerializeField : Attribute { }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only direct children are matched, by whole name, unlike Unity, which also accepts a path
        /// such as a/b.
        /// </summary>
        public Transform Find(string n) => children.Find(t => t.gameObject.name == n);
        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }
    }
}
