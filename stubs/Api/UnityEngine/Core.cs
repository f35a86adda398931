// Stand-in for UnityEngine's small types that src/ calls: Vector3, Quaternion, Input, KeyCode,
// Debug, Random, Resources, Cursor, AudioSource and AssetBundle.
using System.Runtime.CompilerServices;

namespace UnityEngine;

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
}

public struct Quaternion
{
    public static Quaternion identity => new();
}

public enum KeyCode { Escape, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, LeftShift, LeftControl }

/// <summary>Keys pressed for one frame, and keys held until released; the host sets both.</summary>
public static class Input
{
    private static readonly HashSet<KeyCode> Down = new(), Held = new();
    public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
    public static bool GetKey(KeyCode key) => Held.Contains(key) || Down.Contains(key);
    public static void Press(KeyCode key) => Down.Add(key);
    public static void Hold(KeyCode key, bool held) => _ = held ? Held.Add(key) : Held.Remove(key);
    internal static void EndFrame() => Down.Clear();
}

public static class Debug
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Random
{
    private static readonly System.Random Source = new();
    public static int Range(int minInclusive, int maxExclusive) => Source.Next(minInclusive, maxExclusive);
}

/// <summary>The stand-in build has no Resources folder, so nothing is found there.</summary>
public static class Resources
{
    public static T Load<T>(string path) where T : Object => null;
}

public enum CursorLockMode { None, Locked }

public static class Cursor
{
    public static CursorLockMode lockState { get; set; }
    public static bool visible { get; set; } = true;
}

public class AudioSource : Component
{
    public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
}

/// <summary>
/// Reads a placeholder bundle: one line per object, "path/of/object: Component Component", where
/// the first part of the path is the prefab's name and the rest its children.
/// </summary>
public class AssetBundle : Object
{
    private readonly List<GameObject> roots = new();

    public static AssetBundle LoadFromStream(Stream stream)
    {
        var bundle = new AssetBundle();
        using var reader = new StreamReader(stream);
        while (reader.ReadLine() is { } line)
        {
            if (line.Trim().Length == 0 || line.StartsWith('#')) continue;
            string[] parts = line.Split(':');
            Transform parent = null;
            foreach (string name in parts[0].Trim().Split('/'))
            {
                Transform found = parent == null ? bundle.roots.FirstOrDefault(r => r.name == name)?.transform : parent.Find(name);
                if (found == null)
                {
                    var go = new GameObject(name);
                    go.MakeAsset();
                    go.transform.SetParent(parent);
                    if (parent == null) bundle.roots.Add(go);
                    found = go.transform;
                }
                parent = found;
            }
            foreach (string type in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                parent.gameObject.AddComponent(typeof(AssetBundle).Assembly.GetTypes().Single(t => t.Name == type));
        }
        return bundle;
    }

    public T LoadAsset<T>(string name) where T : Object => roots.FirstOrDefault(r => r.name == name) as T;
    public T[] LoadAllAssets<T>() where T : Object => roots.OfType<T>().ToArray();
}
