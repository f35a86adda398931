// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour): objects with components and child paths, a scene, Instantiate and Awake.
using System.Collections;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name { get; set; } = "";
    internal bool destroyed;

    /// <summary>Unity's existence test: false for null and for destroyed objects.</summary>
    public static implicit operator bool(Object o) => o is not null && !o.destroyed;

    public static T Instantiate<T>(T original) where T : Object
    {
        // Unity can also instantiate components and other objects, while this stub throws for
        // anything but a GameObject.
        if (original is not GameObject go) throw new ArgumentException("only GameObjects are instantiated");
        GameObject copy = GameObject.Copy(go, null);
        copy.name = go.name + "(Clone)";
        copy.Wake();
        return copy as T;
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        // The rotation is ignored here, while Unity applies it to the copy.
        GameObject copy = Instantiate(original);
        copy.transform.position = position;
        return copy;
    }

    public static void Destroy(Object obj)
    {
        // Unity's Destroy also removes components and waits until the end of the frame, while this
        // stub removes only GameObjects, at once, and never calls OnDestroy.
        if (obj is not GameObject go) return;
        go.destroyed = true;
        GameObject.Scene.Remove(go);
        foreach (Transform child in go.transform.children) Destroy(child.gameObject);
    }

    public static void DontDestroyOnLoad(Object target) { }

    /// <summary>
    /// Unity skips inactive objects here, but this search also returns components on inactive
    /// objects that are still in the scene.
    /// </summary>
    public static T FindAnyObjectByType<T>() where T : Object =>
        GameObject.Scene.Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
}

public sealed class GameObject : Object
{
    /// <summary>Every object that lives in the scene; bundle prefabs do not.</summary>
    internal static readonly List<GameObject> Scene = new();
    internal readonly List<Component> components = new();
    private bool active = true;
    private bool inScene;

    public GameObject(string name = "", params Type[] components)
    {
        this.name = name;
        components.Prepend(typeof(Transform)).ToList().ForEach(t => AddComponent(t));
        inScene = true;
        Scene.Add(this);
        Wake();
    }

    public Transform transform => (Transform)components[0];
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        active = value;
        Wake();
    }

    public Component AddComponent(Type type)
    {
        var component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        Wake();
        return component;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T GetComponentInParent<T>() =>
        GetComponent<T>() is { } found ? found : transform.parent == null ? default : transform.parent.gameObject.GetComponentInParent<T>();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
        !includeInactive && !activeInHierarchy ? [] :
        components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();

    /// <summary>Takes this object and its children out of the scene: it becomes an asset.</summary>
    internal void MakeAsset()
    {
        inScene = false;
        Scene.Remove(this);
        foreach (Transform child in transform.children) child.gameObject.MakeAsset();
    }

    /// <summary>Awake runs once per component, when its object is active in the scene.</summary>
    internal void Wake()
    {
        if (!inScene || !activeInHierarchy) return;
        foreach (Component c in components.ToArray())
        {
            if (c.awoken) continue;
            c.awoken = true;
            PlayerLoop.Call(c, "Awake");
        }
        foreach (Transform child in transform.children.ToArray()) child.gameObject.Wake();
    }

    internal static GameObject Copy(GameObject original, Transform parent)
    {
        var copy = new GameObject(original.name) { active = original.active };
        copy.transform.position = original.transform.position;
        copy.transform.SetParent(parent);
        foreach (Component c in original.components.Skip(1))
        {
            Component clone = c.CloneFor(copy);
            copy.components.Add(clone);
        }
        foreach (Transform child in original.transform.children) Copy(child.gameObject, copy.transform);
        return copy;
    }
}

public class Component : Object
{
    internal bool awoken;
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal virtual Component CloneFor(GameObject owner)
    {
        // The copy is shallow, so fields that point at objects inside the original still point
        // there; Unity's Instantiate redirects such references to the matching parts of the copy.
        var clone = (Component)MemberwiseClone();
        clone.gameObject = owner;
        clone.awoken = false;
        return clone;
    }
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    public Transform parent { get; private set; }
    /// <summary>
    /// This is a plain stored value: moving a parent does not move its children, unlike Unity's
    /// world position.
    /// </summary>
    public Vector3 position { get; set; }

    public void SetParent(Transform newParent)
    {
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
    }

    /// <summary>Finds a descendant by a slash-separated path of names.</summary>
    public Transform Find(string path) =>
        path.Split('/').Aggregate(this, (t, part) => t?.children.FirstOrDefault(c => c.gameObject.name == part));
}

public class MonoBehaviour : Component
{
    /// <summary>
    /// Unity ties a coroutine to its behaviour and stops it when the object is disabled or
    /// destroyed; here it runs on regardless, and no Coroutine is returned.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => PlayerLoop.Start(routine);
}

public class ScriptableObject : Object { }

/// <summary>The host's frame loop: Update on every active component, then one step of each coroutine.</summary>
public static class PlayerLoop
{
    private static readonly List<IEnumerator> Routines = new();
    private static readonly Dictionary<(Type, string), MethodInfo> Methods = new();

    /// <summary>True while a coroutine still waits for a frame.</summary>
    public static bool Waiting => Routines.Count > 0;

    internal static void Start(IEnumerator routine)
    {
        if (routine.MoveNext()) Routines.Add(routine);
    }

    internal static void Call(Component component, string method)
    {
        (Type, string) key = (component.GetType(), method);
        if (!Methods.TryGetValue(key, out MethodInfo info))
            Methods[key] = info = key.Item1.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        info?.Invoke(component, null);
    }

    /// <summary>
    /// Only Awake and Update are ever called here, so Unity's Start, OnEnable, LateUpdate and the
    /// rest never run.
    /// </summary>
    public static void RunFrame()
    {
        foreach (GameObject go in GameObject.Scene.ToArray())
            if (go.activeInHierarchy)
                foreach (Component c in go.components.ToArray())
                    Call(c, "Update");
        foreach (IEnumerator routine in Routines.ToArray())
            if (!routine.MoveNext()) Routines.Remove(routine);
        Input.EndFrame();
    }
}
