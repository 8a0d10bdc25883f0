// The scene builders: each creates only what the app's code of that scene looks up, with the
// inspector values a scene author would set. They hold no logic of the app.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene(0, "Start", BuildStart);
        EngineLoop.RegisterScene(1, "Region Map", BuildRegionMap);
        EngineLoop.RegisterScene(2, "Guidance Tool", BuildGuidanceTool);
        EngineLoop.RegisterScene(3, "Diving Tool", BuildDivingTool);
    }

    // Each scene is put together from parts, one file each (example/Scene*.cs).
    static partial void BuildAppWide(int level);
    static partial void BuildAccount();
    static partial void BuildMap();
    static partial void BuildLicences();
    static partial void BuildShop();
    static partial void BuildGuidance();
    static partial void BuildTourEditor();
    static partial void BuildDiving();

    static void BuildRegionMap()
    {
        BuildAppWide(1);
        BuildAccount();
        BuildMap();
        BuildLicences();
        BuildShop();
        Activate();
    }

    static void BuildGuidanceTool()
    {
        BuildAppWide(2);
        BuildGuidance();
        BuildTourEditor();
        Activate();
    }

    static void BuildDivingTool()
    {
        BuildAppWide(3);
        BuildDiving();
        Activate();
    }

    /// <summary>Scene 0: the objects that live through the whole run.</summary>
    static void BuildStart()
    {
        GameObject config = Object("App Config");
        AppConfig appConfig = Add<AppConfig>(config);
        appConfig.ReleaseBuild = true;
        appConfig.showcaseReefs = new List<string> { "EG_MPN001" };
        appConfig.reefsInStreamingAssets = new List<string>();
        appConfig.bundleServerUrls = new[] { new Uri(Path.Combine(Host.DataDir, "server")).AbsoluteUri };
        appConfig.licenseApiURL = "127.0.0.1:" + Host.Server.Port;
        appConfig.useHTTPS = false;
        Add<ReefBundle>(config);
        Add<RegionBundle>(config);
        Add<GoogleAnalyticsV3>(config);

        Add<AppController>(Object("App Controller")).appConfigObject = config;
        Add<ReefBundleVersioning>(Object("ReefBundleVersioning"));
        AddAudioClips(Add<AudioFiles>(Object("AudioFiles")));
        Add<EventManager>(Object("EventManager"));
        Activate();
    }

    // ---- building blocks ----

    static readonly List<GameObject> pending = new List<GameObject>();

    /// <summary>A new object at a path ("a/b/c": the parents are found or made), inactive until Activate.</summary>
    public static GameObject Object(string path)
    {
        Transform parent = null;
        GameObject go = null;
        foreach (string name in path.Split('/'))
        {
            Transform found = null;
            if (parent != null) found = parent.Find(name);
            else foreach (GameObject root in pending) if (root.name == name) found = root.transform;
            if (found != null) { go = found.gameObject; parent = found; continue; }
            go = new GameObject(name);
            if (parent == null) { go.SetActive(false); pending.Add(go); }
            else go.transform.parent = parent;
            parent = go.transform;
        }
        return go;
    }

    /// <summary>
    /// Adds a component, sets the references the scene author wired (set), then fills the other serialized
    /// fields as a loaded scene would.
    /// </summary>
    public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T component = go.AddComponent<T>();
        if (set != null) set(component);
        Wire(component, 0);
        return component;
    }

    static readonly List<Action> late = new List<Action>();

    /// <summary>Wiring to run once every part of the scene is built (references to another part's objects).</summary>
    public static void Late(Action wiring) { late.Add(wiring); }

    /// <summary>Switches the new root objects on: their components wake as in a loaded scene.</summary>
    public static void Activate()
    {
        foreach (Action wiring in late.ToArray()) wiring();
        late.Clear();
        foreach (GameObject root in pending) root.SetActive(true);
        pending.Clear();
    }

    /// <summary>
    /// As Unity does on scene load: serialized strings, lists, arrays and [Serializable] classes are
    /// never null; a null GameObject or component reference gets a plain object (the scene author's
    /// wiring), a child named after the field.
    /// </summary>
    static void Wire(object target, int depth)
    {
        for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsNotSerialized || field.IsInitOnly) continue;
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                if (field.GetValue(target) is object value && !(value is UnityEngine.Object o && !o)) continue;
                object made = Make(field.FieldType, field.Name, target as Component, depth);
                if (made != null) field.SetValue(target, made);
            }
        }
    }

    static object Make(Type t, string name, Component owner, int depth)
    {
        if (t == typeof(string)) return "";
        if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
        if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
        {
            if (owner == null || depth > 1 || t.IsAbstract || t == typeof(Transform) && owner == null) return null;
            // A singleton is never a plain object: the scene's one instance, if there is one.
            if (t.GetProperty("instance", BindingFlags.Static | BindingFlags.Public) != null)
                return UnityEngine.Object.FindObjectOfType(t);
            GameObject go = new GameObject(name);
            go.transform.parent = owner.transform;
            if (t == typeof(GameObject)) return go;
            if (t == typeof(Transform)) return go.transform;
            Component c = go.AddComponent(t);
            Wire(c, depth + 1);
            return c;
        }
        if (t.IsClass && !t.IsAbstract && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null
            && !typeof(Delegate).IsAssignableFrom(t) && depth <= 2)
        {
            object made = Activator.CreateInstance(t);
            Wire(made, depth + 1);
            return made;
        }
        return null;
    }
}
