// Stand-in for the Unity engine core (UnityEngine): objects, components, behaviours with their
// messages, coroutines and the player loop that the Player runs. A plain stand-in, not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's object model and player loop: Awake runs as each component is added,
    /// Start runs before its first Update, and after Update each frame come coroutines, then
    /// tweens, then scene operations.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// The name is stored on each object separately, so renaming a GameObject later does not
        /// rename its components as it does in Unity.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Unity accepts only root objects here, while this stub detaches a child from its parent
        /// and moves it.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            gameObject.transform.SetParent(null);
            gameObject.Scene = SceneManager.DontDestroyScene;
        }

        /// <summary>
        /// Copies the object with its components (fields copied shallowly) under the parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Unlike Unity, children are not cloned, fields are copied shallowly rather than
            // serialized, and Awake runs on each new component before its fields are copied
            // instead of after the whole clone is built.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var copy = new GameObject(source.name + "(Clone)");
            copy.transform.SetParent(parent);
            foreach (Component component in source.Components)
            {
                if (!(component is Transform))
                {
                    copy.AddComponent(component.GetType());
                }
            }
            for (int i = 1; i < source.Components.Count; i++)
            {
                for (Type t = source.Components[i].GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(source.Components[i]);
                        // A reference to a component of the original points at the copy's own.
                        if (value is Component referenced && referenced.gameObject == source)
                        {
                            value = copy.Components[source.Components.IndexOf(referenced)];
                        }
                        field.SetValue(copy.Components[i], value);
                    }
                }
            }
            return copy as T ?? copy.GetComponent(original.GetType()) as T;
        }

        /// <summary>
        /// Unity defers destruction to the end of the frame and, given a component, removes only
        /// that component; this stub destroys the whole GameObject at once, and a destroyed object
        /// does not compare equal to null as it does in Unity.
        /// </summary>
        public static void Destroy(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject == null || gameObject.Destroyed)
            {
                return;
            }
            foreach (Transform child in new List<Transform>(gameObject.transform.Children))
            {
                Destroy(child.gameObject);
            }
            gameObject.Destroyed = true;
            gameObject.transform.SetParent(null);
            foreach (Component component in gameObject.Components)
            {
                EngineLoop.SendMessage(component, "OnDestroy");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Started;

        /// <summary>
        /// Unity refuses to start a coroutine on an inactive object, but this stub starts it
        /// anyway.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount
        {
            get { return Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public void SetParent(Transform newParent)
        {
            parent?.Children.Remove(this);
            parent = newParent;
            newParent?.Children.Add(this);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal SceneData Scene;
        internal bool Destroyed;
        /// <summary>
        /// A prefab loaded from Resources: copied by Instantiate, never live itself.
        /// </summary>
        internal readonly bool Asset;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            Asset = asset;
            Scene = SceneManager.ActiveSceneData;
            transform = new Transform { gameObject = this, name = name };
            Components.Add(transform);
            EngineLoop.Add(transform);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public SceneManagement.Scene scene
        {
            get
            {
                Transform root = transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                return new SceneManagement.Scene(root.gameObject.Scene);
            }
        }

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, and running coroutines keep
        /// going, whereas Unity stops them.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return Components.Find(type.IsInstanceOfType);
        }

        /// <summary>
        /// Inactive children are included, whereas Unity's overload with no arguments skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            foreach (Component component in Components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            foreach (Transform child in transform.Children)
            {
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            component.name = name;
            Components.Add(component);
            // Awake is sent even when the object is inactive, which Unity would postpone until
            // activation.
            EngineLoop.Add(component);
            return component;
        }

        /// <summary>
        /// Returns any object not yet destroyed, active or not, whereas Unity finds only active
        /// ones.
        /// </summary>
        public static GameObject Find(string name)
        {
            return EngineLoop.FindObject(name);
        }

        /// <summary>
        /// Calls the named method on every component that has it, as native SDK callbacks do.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            // A method that no component has is silently skipped, where Unity logs an error by
            // default.
            foreach (Component component in Components.ToArray())
            {
                EngineLoop.SendMessage(component, methodName, value);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Routines = new Stack<IEnumerator>();
        internal object Waiting;
        internal float ResumeTime;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routines.Push(routine);
        }

        private bool Ready()
        {
            switch (Waiting)
            {
                case WaitForSeconds _:
                    return Time.time >= ResumeTime;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine coroutine:
                    return coroutine.Done;
                default:
                    return true;
            }
        }

        internal void Step()
        {
            if (Done || !Ready())
            {
                return;
            }
            Waiting = null;
            while (Routines.Count > 0)
            {
                IEnumerator top = Routines.Peek();
                if (!top.MoveNext())
                {
                    Routines.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested && !(top.Current is CustomYieldInstruction))
                {
                    Routines.Push(nested);
                    continue;
                }
                Waiting = top.Current;
                if (Waiting is WaitForSeconds wait)
                {
                    ResumeTime = Time.time + wait.Seconds;
                }
                return;
            }
            Done = true;
        }
    }

    /// <summary>
    /// The player loop: Awake when a component is added, Start before its first Update, then each
    /// frame Update, coroutines, tweens and scene operations, until Application.Quit().
    /// </summary>
    public static class EngineLoop
    {
        private static readonly List<Component> _components = new List<Component>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<AsyncOperation> _operations = new List<AsyncOperation>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        internal static void Add(Component component)
        {
            if (component.gameObject.Asset)
            {
                return;
            }
            _components.Add(component);
            SendMessage(component, "Awake");
        }

        internal static void Add(AsyncOperation operation)
        {
            _operations.Add(operation);
        }

        internal static GameObject FindObject(string name)
        {
            return FindObject(o => o.name == name);
        }

        internal static GameObject FindObject(Predicate<GameObject> match)
        {
            Component found = _components.Find(c => !c.gameObject.Destroyed && match(c.gameObject));
            return found?.gameObject;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            Guard(coroutine.Step);
            if (!coroutine.Done)
            {
                _coroutines.Add(coroutine);
            }
            return coroutine;
        }

        /// <summary>
        /// Calls a Unity message (a method of any visibility declared on the type or its bases).
        /// </summary>
        public static void SendMessage(object target, string methodName, params object[] arguments)
        {
            Type type = target.GetType();
            string key = type.FullName + "." + methodName + "/" + arguments.Length;
            if (!_methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == methodName && candidate.GetParameters().Length == arguments.Length)
                        {
                            method = candidate;
                            break;
                        }
                    }
                }
                _methods[key] = method;
            }
            if (method != null)
            {
                Guard(() => method.Invoke(target, arguments));
            }
        }

        /// <summary>
        /// Sends a message to every live behaviour, as the engine does with OnApplicationPause.
        /// </summary>
        public static void Broadcast(string methodName, params object[] arguments)
        {
            foreach (Component component in _components.ToArray())
            {
                if (!component.gameObject.Destroyed)
                {
                    SendMessage(component, methodName, arguments);
                }
            }
        }

        private static void Guard(System.Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        /// <summary>
        /// Runs one frame that lasted the given real time.
        /// </summary>
        public static void Frame(float unscaledDeltaTime)
        {
            Time.Advance(unscaledDeltaTime);
            _components.RemoveAll(c => c.gameObject.Destroyed);
            foreach (Component component in _components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.gameObject.activeInHierarchy && !behaviour.gameObject.Destroyed)
                {
                    if (!behaviour.Started)
                    {
                        behaviour.Started = true;
                        SendMessage(behaviour, "Start");
                    }
                    SendMessage(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine.Owner.gameObject.Destroyed)
                {
                    coroutine.Done = true;
                }
                Guard(coroutine.Step);
            }
            _coroutines.RemoveAll(c => c.Done);
            Guard(() => DG.Tweening.DOTween.Step(Time.deltaTime));
            foreach (AsyncOperation operation in _operations.ToArray())
            {
                Guard(operation.Step);
            }
            _operations.RemoveAll(o => o.isDone);
        }

        /// <summary>
        /// Runs frames at the target frame rate until Application.Quit() is called.
        /// </summary>
        public static void Run()
        {
            Stopwatch frameWatch = Stopwatch.StartNew();
            float deltaTime = 0f;
            while (!Application.IsQuitting)
            {
                Frame(deltaTime);
                int frameMilliseconds = 1000 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                int left = frameMilliseconds - (int)frameWatch.ElapsedMilliseconds;
                if (left > 0)
                {
                    Thread.Sleep(left);
                }
                deltaTime = (float)frameWatch.Elapsed.TotalSeconds;
                frameWatch.Restart();
            }
        }
    }
}

namespace TMPro
{
    /// <summary>
    /// Stand-in for TextMeshPro's UI text: keeps its text.
    /// </summary>
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; }
    }
}
