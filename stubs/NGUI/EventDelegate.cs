// Stand-in for NGUI's EventDelegate: a callback or a target method called by reflection with its parameters.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    /// <summary>One argument of the target method: a fixed value, an object, or a field/property of an object.</summary>
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;
        public Type expectedType = typeof(void);
        object mValue;

        public Parameter() { }
        public Parameter(object val) { mValue = val; }

        public object value
        {
            get
            {
                if (mValue != null) return mValue;
                if (obj != null && !string.IsNullOrEmpty(this.field))
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    PropertyInfo p = obj.GetType().GetProperty(this.field, flags);
                    if (p != null) return p.GetValue(obj, null);
                    FieldInfo f = obj.GetType().GetField(this.field, flags);
                    if (f != null) return f.GetValue(obj);
                }
                return obj != null ? obj : null;   // a destroyed object gives null
            }
            set { mValue = value; }
        }
    }

    public delegate void Callback();

    MonoBehaviour mTarget;
    string mMethodName;
    Parameter[] mParameters;
    Callback mCallback;
    MethodInfo mMethod;

    public EventDelegate() { }
    public EventDelegate(Callback call) { mCallback = call; }
    public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

    public MonoBehaviour target
    {
        get { return mTarget; }
        set { mTarget = value; mCallback = null; mMethod = null; mParameters = null; }
    }

    public string methodName
    {
        get { return mMethodName; }
        set { mMethodName = value; mCallback = null; mMethod = null; mParameters = null; }
    }

    /// <summary>The method's arguments, one per parameter of the target method (built on first use).</summary>
    public Parameter[] parameters { get { Cache(); return mParameters; } }

    public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

    void Cache()
    {
        if (mMethod != null || mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
        for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == mMethodName) { mMethod = m; break; }
        if (mMethod == null) return;
        ParameterInfo[] info = mMethod.GetParameters();
        if (mParameters == null || mParameters.Length != info.Length)
        {
            mParameters = new Parameter[info.Length];
            for (int i = 0; i < info.Length; i++) mParameters[i] = new Parameter();
        }
        for (int i = 0; i < info.Length; i++)
            if (mParameters[i] != null) mParameters[i].expectedType = info[i].ParameterType;
    }

    /// <summary>Calls the callback or the target method; false when there is nothing to call.</summary>
    public bool Execute()
    {
        if (mCallback != null) { mCallback(); return true; }
        if (!isValid) return false;
        Cache();
        if (mMethod == null)
        {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        ParameterInfo[] info = mMethod.GetParameters();
        object[] args = new object[info.Length];
        for (int i = 0; i < info.Length; i++)
        {
            object v = mParameters[i] != null ? mParameters[i].value : null;
            if (v == null && info[i].HasDefaultValue) v = info[i].DefaultValue;
            args[i] = v;
        }
        try { mMethod.Invoke(mTarget, args); }
        catch (TargetInvocationException ex) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
        return true;
    }

    /// <summary>Runs each delegate of the list; an exception is logged, as in a player build.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
        {
            if (del == null) continue;
            try { del.Execute(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list != null) foreach (EventDelegate del in list) if (del != null && del.isValid) return true;
        return false;
    }

    public static EventDelegate Add(List<EventDelegate> list, EventDelegate del)
    {
        // Contains compares by reference here, since this class does not override Equals; NGUI's
        // EventDelegate compares callback, target and method name, so a separate but matching
        // delegate is added here where NGUI would skip it.
        if (list != null && del != null && !list.Contains(del)) list.Add(del);
        return del;
    }
}
