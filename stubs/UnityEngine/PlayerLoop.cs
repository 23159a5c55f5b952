// The engine's player loop, as the engine orders it: Awake and OnEnable when an object first
// becomes active, Start before the first update, FixedUpdate and the physics step, Update,
// coroutines, the engine's animations and particles, LateUpdate, OnGUI (which draws nothing),
// then destruction and level loads at the end of the frame. The start runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        private static readonly HashSet<MonoBehaviour> s_EnabledState = new HashSet<MonoBehaviour>();
        private static List<MonoBehaviour> s_Deferred;

        // Destroys the whole scene and clears the clock, for a new run.
        internal static void Reset()
        {
            foreach (GameObject go in SceneObjects())
                if (go.transform.m_Parent == null)
                    DestroyNow(go);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_EnabledState.Clear();
            s_Deferred = null;
            Time.Reset();
            Application.Reset();
            Input.Reset();
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static List<GameObject> SceneObjects()
        {
            return s_Objects.FindAll(go => !go.m_Destroyed);
        }

        // Builds objects with their Awake held back until the whole set exists, as a scene load or
        // an instantiation does.
        internal static void Build(Action build)
        {
            List<MonoBehaviour> outer = s_Deferred;
            List<MonoBehaviour> deferred = s_Deferred = new List<MonoBehaviour>();
            try
            {
                build();
            }
            finally
            {
                s_Deferred = outer;
            }
            foreach (MonoBehaviour mb in deferred)
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                    Activate(mb);
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || !c.m_GameObject.activeInHierarchy)
                return;
            if (s_Deferred != null)
                s_Deferred.Add(mb);
            else
                Activate(mb);
        }

        private static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy && s_EnabledState.Add(mb))
                Call(mb, "OnEnable");
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            if (s_EnabledState.Remove(mb))
                Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsAsset)
                return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                    continue;
                if (nowActive)
                {
                    if (!go.activeInHierarchy)
                        return;
                    if (s_Deferred != null && !mb.m_Awoken)
                        s_Deferred.Add(mb);
                    else
                        Activate(mb);
                }
                else
                {
                    Deactivate(mb);
                    StopCoroutines(mb, co => true);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf)
                    ActiveChanged(child.m_GameObject, nowActive);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.m_Awoken || mb.m_GameObject.m_IsAsset || !mb.m_GameObject.activeInHierarchy)
                return;
            if (mb.m_Enabled)
                Activate(mb);
            else
                Deactivate(mb);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                    ActiveChanged(go, false);
                List<GameObject> all = go.Subtree();
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components)
                        if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken && !c.m_Destroyed)
                            Call((MonoBehaviour)c, "OnDestroy");
                foreach (GameObject g in all)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components)
                        Forget(c);
                }
                if (go.transform.m_Parent != null)
                    go.transform.m_Parent.m_Children.Remove(go.transform);
                s_Objects.RemoveAll(g => g.m_Destroyed);
                return;
            }
            Component comp = (Component)obj;
            if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            MonoBehaviour behaviour = comp as MonoBehaviour;
            if (behaviour != null)
            {
                Deactivate(behaviour);
                if (behaviour.m_Awoken)
                    Call(behaviour, "OnDestroy");
            }
            Forget(comp);
            comp.m_GameObject.m_Components.Remove(comp);
        }

        private static void Forget(Component c)
        {
            c.m_Destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
                return;
            s_EnabledState.Remove(mb);
            StopCoroutines(mb, co => true);
        }

        // One frame of dt seconds of unscaled time.
        internal static void RunFrame(float dt)
        {
            Time.BeginFrame(dt);
            while (Time.m_FixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.m_FixedTime += Time.fixedDeltaTime;
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Each("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                ResumeCoroutines(typeof(WaitForFixedUpdate));
                Time.deltaTime = frameDelta;
            }
            RunStarts();
            Each("Update");
            ResumeCoroutines(null);
            AdvanceAnimation(Time.deltaTime);
            Each("LateUpdate");
            // OnGUI runs once per frame here, while Unity calls it once for each GUI event, at
            // least a layout pass and a repaint pass each frame.
            Each("OnGUI");
            ResumeCoroutines(typeof(WaitForEndOfFrame));
            // Level loads first, so that what a new scene's Awake destroys goes before its Start.
            Application.EndFrame();
            for (int i = 0; i < s_Destroys.Count; i++)
            {
                if (s_Destroys[i].Value > Time.time)
                    continue;
                Object obj = s_Destroys[i].Key;
                s_Destroys.RemoveAt(i--);
                DestroyNow(obj);
            }
            Input.EndFrame();
        }

        // The enabled animations and the particle systems of active objects run on by dt.
        private static void AdvanceAnimation(float dt)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed)
                        continue;
                    Animation animation = c as Animation;
                    if (animation != null && animation.m_Enabled)
                        animation.Advance(dt);
                    ParticleSystem particles = c as ParticleSystem;
                    if (particles != null)
                        particles.Advance(dt);
                }
            }
        }

        private static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> running = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components)
                        if (c is MonoBehaviour && ((MonoBehaviour)c).m_Enabled && !c.m_Destroyed)
                            running.Add((MonoBehaviour)c);
            return running;
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.m_Started || !mb.m_Awoken)
                    continue;
                mb.m_Started = true;
                Call(mb, "Start");
            }
        }

        private static void Each(string method)
        {
            foreach (MonoBehaviour mb in Running())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled)
                    Call(mb, method);
        }

        internal static MethodInfo FindMessage(Type type, string name, bool withArgument)
        {
            string key = type.FullName + ":" + name + ":" + withArgument;
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && (count == 0 || (count == 1 && withArgument)))
                    {
                        if (found == null || count == 1)
                            found = m;
                    }
                }
            }
            s_Methods[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMessage(mb.GetType(), method, false);
            if (m != null)
                Call(mb, m, null);
        }

        // Runs a script's method as the engine does: an IEnumerator result runs as a coroutine and
        // an exception is logged without stopping the frame.
        internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator && mb.m_GameObject.activeInHierarchy)
                    StartCoroutine(mb, (IEnumerator)result, m.Name);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.
        private static void Step(Coroutine c)
        {
            c.m_Waiting = null;
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0)
                {
                    c.m_Done = true;
                    break;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    break;
                }
                if (c.m_Done)
                    break;
                if (!more)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    c.m_Stack.Push((IEnumerator)yielded);
                    continue;
                }
                c.m_Waiting = yielded;
                c.m_WaitFrame = Time.frameCount;
                // The first check starts a timed instruction's clock.
                if (yielded is YieldInstruction && ((YieldInstruction)yielded).KeepWaiting)
                    c.m_WaitFrame = Time.frameCount;
                return;
            }
            s_Coroutines.Remove(c);
        }

        // Resumes the coroutines waiting on the given kind of instruction, or, for null, those
        // waiting a frame or on an instruction that is now over.
        private static void ResumeCoroutines(Type kind)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done)
                    continue;
                Type waiting = c.m_Waiting == null ? null : c.m_Waiting.GetType();
                if (kind != null)
                {
                    if (waiting == kind)
                        Step(c);
                    continue;
                }
                if (waiting == typeof(WaitForFixedUpdate) || waiting == typeof(WaitForEndOfFrame) || c.m_WaitFrame >= Time.frameCount)
                    continue;
                YieldInstruction instruction = c.m_Waiting as YieldInstruction;
                if (instruction == null || !instruction.KeepWaiting)
                    Step(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner == owner && which(c))
                {
                    c.m_Done = true;
                    s_Coroutines.Remove(c);
                }
            }
        }
    }
}
