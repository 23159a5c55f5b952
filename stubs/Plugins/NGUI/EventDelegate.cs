// Stand-in for NGUI's EventDelegate: a call kept in a list (a button's onClick, a tween's
// onFinished), either a script and the name of its method taking no arguments (as views save
// it) or a callback given in code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    [NonSerialized] private Callback mCallback;

    private EventDelegate()
    {
    }

    internal EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    // Runs the call; a script that has been destroyed is not called.
    private void Execute()
    {
        if (mCallback == null && target != null && !string.IsNullOrEmpty(methodName))
        {
            MethodInfo m = null;
            for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m == null || m.ReturnType != typeof(void))
            {
                Debug.LogWarning("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
                return;
            }
            mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), target, m);
        }
        if (mCallback != null && (ReferenceEquals(target, null) || target != null))
            mCallback();
    }

    // Each call of the list in turn; calls may add to or remove from the list as it runs.
    internal static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        for (int i = 0; i < list.Count; i++)
            if (list[i] != null)
                list[i].Execute();
    }
}
