// Engine stand-in: the frame loop that the engine runs. Step(deltaTime) runs one frame in the
// engine's order: actions posted from other threads, Start (once, before the first Update), Update,
// coroutines, the animators, LateUpdate, deferred Destroy (OnDisable, OnDestroy), coroutines
// waiting for the end of the frame, then PlayerPrefs written. It also keeps the scene's objects and
// carries out activation (Awake, OnEnable), deactivation (OnDisable) and destruction.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_DelayedDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        static double s_Time;
        static bool s_InEndOfFrame;

        /// <summary>Set by Application.Quit; Run stops when it is set.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions thrown by messages and coroutines (logged, as the engine does, and kept here for tests).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        #region Running frames

        /// <summary>Runs one frame of deltaTime seconds (scaled by Time.timeScale for Time.deltaTime).</summary>
        public static void Step(float deltaTime)
        {
            Time.unscaledDeltaTime = deltaTime;
            // The frame time is not clamped here, while Unity caps Time.deltaTime at
            // Time.maximumDeltaTime. So Step(5f) gives a 5-second frame here, where Unity would
            // give at most that cap.
            Time.deltaTime = deltaTime * Time.timeScale;
            s_Time += Time.deltaTime;
            Time.time = (float)s_Time;
            Time.unscaledTime += deltaTime;
            Time.frameCount++;

            int posted = s_Posted.Count;
            for (int i = 0; i < posted && s_Posted.TryDequeue(out Action action); i++) Guard(action);

            for (int i = s_DelayedDestroy.Count - 1; i >= 0; i--)
            {
                if (s_Time >= s_DelayedDestroy[i].Value)
                {
                    s_PendingDestroy.Add(s_DelayedDestroy[i].Key);
                    s_DelayedDestroy.RemoveAt(i);
                }
            }

            // No FixedUpdate, physics step or OnGUI pass runs in this frame, unlike Unity's player
            // loop.
            RunStarts();
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.m_OnEnableCalled && !mb.m_Destroyed) Messages.Send(mb, "Update");
            }
            RunCoroutines(false);
            Animator.UpdateAll(Time.deltaTime);
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.m_OnEnableCalled && !mb.m_Destroyed) Messages.Send(mb, "LateUpdate");
            }

            while (s_PendingDestroy.Count > 0)
            {
                Object[] pending = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in pending) DestroyNow(o);
            }

            s_InEndOfFrame = true;
            RunCoroutines(true);
            s_InEndOfFrame = false;

            // PlayerPrefs are written at the end of every frame here, while Unity writes them only
            // on PlayerPrefs.Save or when the application quits.
            PlayerPrefs.Flush();
        }

        /// <summary>Runs frames of deltaTime seconds until stop() answers true (checked before each frame) or Application.Quit is called.</summary>
        public static void Run(Func<bool> stop, float deltaTime)
        {
            while (!stop() && !QuitRequested) Step(deltaTime);
        }

        /// <summary>Queues an action to run on the loop at the start of the next frame; safe from any thread.</summary>
        public static void Post(Action action) => s_Posted.Enqueue(action);

        /// <summary>
        /// Forgets every object, coroutine and pending action and starts time and the scenes again;
        /// for tests. As when the game quits, the enabled behaviours get OnDisable first (so what
        /// they hooked onto static events lets go); no other message is sent.
        /// </summary>
        public static void Reset() => Reset("Main");

        /// <summary>As Reset(), naming the first scene (build index 0).</summary>
        public static void Reset(string firstScene)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed) DeactivateBehaviour(mb);
            }
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            Animator.Reset();
            s_DelayedDestroy.Clear();
            s_PendingDestroy.Clear();
            s_Posted = new ConcurrentQueue<Action>();
            s_Time = 0;
            Time.Reset();
            QuitRequested = false;
            Exceptions.Clear();
            SceneManager.Reset(firstScene);
            Resources.Reset();
            PlayerPrefs.Reload();
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_OnEnableCalled || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    any = true;
                    Messages.Send(mb, "Start");
                }
            }
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #endregion

        #region Objects

        internal static void Register(GameObject go)
        {
            go.m_Scene = SceneManager.ActiveHandle;
            s_Objects.Add(go);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb && !c.m_GameObject.m_IsAsset) s_Behaviours.Add(mb);
        }

        /// <summary>The live objects in the scenes, in the order they were made.</summary>
        internal static GameObject[] SceneObjects() => s_Objects.ToArray();

        internal static void SetScene(GameObject go, int scene)
        {
            go.m_Scene = scene;
            foreach (Transform child in go.m_Transform.m_Children) SetScene(child.m_GameObject, scene);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) SwapToRect(go);
                return go.m_Transform;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && Find(go, type) != null)
            {
                Debug.LogWarning("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added.");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && Find(go, t) == null) Placeholder.Required(go, AddComponent(go, t));
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            Register(c);
            if (go.m_Placeholder) Placeholder.Fill(c);
            if (c is MonoBehaviour mb && !go.m_IsAsset && go.activeInHierarchy && !c.m_Destroyed && !Placeholder.Defer(mb)) ActivateBehaviour(mb);
            return c;
        }

        static Component Find(GameObject go, Type type)
        {
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        /// <summary>Puts a RectTransform in place of the object's plain Transform, as adding a UI component does.</summary>
        internal static void SwapToRect(GameObject go)
        {
            Transform old = go.m_Transform;
            var rect = new RectTransform { m_GameObject = go };
            rect.CopyFrom(old);
            rect.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rect;
            rect.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rect.m_Children) child.m_Parent = rect;
            old.m_Children.Clear();
            go.m_Components[go.m_Components.IndexOf(old)] = rect;
            go.m_Transform = rect;
            old.m_Destroyed = true;
        }

        #endregion

        #region Activation

        /// <summary>The object has just become active in the hierarchy: Awake and OnEnable down the tree.</summary>
        internal static void Activate(GameObject go)
        {
            if (go.m_IsAsset || go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed) ActivateBehaviour(mb);
                if (!go.activeInHierarchy) return;
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) Activate(child.m_GameObject);
            }
        }

        internal static void ActivateBehaviour(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        /// <summary>The object has just become inactive in the hierarchy: OnDisable down the tree, coroutines stopped.</summary>
        internal static void Deactivate(GameObject go)
        {
            if (go.m_IsAsset) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) DeactivateBehaviour(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
            }
        }

        static void DeactivateBehaviour(MonoBehaviour mb)
        {
            StopCoroutines(mb, c => true);
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Messages.Send(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.m_GameObject == null || b.m_GameObject.m_IsAsset || !b.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled) ActivateBehaviour(mb);
            else if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay <= 0f)
            {
                if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
            }
            else
            {
                s_DelayedDestroy.Add(new KeyValuePair<Object, double>(obj, s_Time + delay));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (!go.m_IsAsset && go.activeInHierarchy) Deactivate(go);
                    DestroyTree(go);
                    if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb) DestroyBehaviour(mb);
                    c.m_GameObject.m_Components.Remove(c);
                    c.m_Destroyed = true;
                    break;
                default:
                    if (obj is ScriptableObject)
                    {
                        Messages.Send(obj, "OnDisable");
                        Messages.Send(obj, "OnDestroy");
                    }
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) DestroyBehaviour(mb);
                c.m_Destroyed = true;
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void DestroyBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_GameObject.m_IsAsset)
            {
                DeactivateBehaviour(mb);
                if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
            }
            mb.m_Destroyed = true;
            s_Behaviours.Remove(mb);
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner == owner && match(c)) Finish(c);
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        /// <summary>A coroutine that has run to its end lets those that yielded it go on at once.</summary>
        static void ResumeWaiters(Coroutine done)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Waiting == done && !c.m_Done && !Object.IsNull(c.m_Owner)) Advance(c);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (Object.IsNull(c.m_Owner))
                {
                    Finish(c);
                    continue;
                }
                if (Ready(c, endOfFrame)) Advance(c);
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Waiting;
            if (w is WaitForEndOfFrame) return endOfFrame && !(c.m_YieldFrame == Time.frameCount && c.m_YieldedAtEnd);
            if (endOfFrame || c.m_YieldFrame >= Time.frameCount) return false;
            switch (w)
            {
                case WaitForSeconds _:
                    return s_Time >= c.m_WaitUntil - 1E-06;
                case Coroutine other:
                    return other.m_Done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        /// <summary>Runs the coroutine on to its next yield and records what it waits for.</summary>
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_Owner);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        Finish(c);
                        ResumeWaiters(c);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Waiting = current;
                c.m_YieldFrame = Time.frameCount;
                c.m_YieldedAtEnd = s_InEndOfFrame;
                if (current is WaitForSeconds w) c.m_WaitUntil = s_Time + w.m_Seconds;
                return;
            }
        }

        #endregion
    }
}
