// Stand-in for the Unity engine: the frame host, input, time, log, physics and downloads.
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace UnityEngine;

// The host side: the scene's objects, and the call that runs one frame.
public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    static readonly List<(IEnumerator routine, object wait)> coroutines = new();

    // Starts an empty scene.
    public static void Clear()
    {
        objects.Clear();
        coroutines.Clear();
    }

    // Awake and Start where not yet run, Update, then the coroutines whose wait is over.
    public static void RunFrame()
    {
        List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken)) { b.awoken = true; Call(b, "Awake"); }
        foreach (MonoBehaviour b in behaviours.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
        foreach (MonoBehaviour b in behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy)) Call(b, "Update");

        foreach (var coroutine in coroutines.ToList())
        {
            if (coroutine.wait is WaitForSeconds seconds && Time.realtimeSinceStartup < seconds.until) continue;
            if (coroutine.wait is WWW www && !www.isDone) continue;
            coroutines.Remove(coroutine);
            Run(() => Step(coroutine.routine));
        }
        Input.axes.Clear();
        Input.keysDown.Clear();
    }

    internal static void Step(IEnumerator routine)
    {
        if (routine.MoveNext()) coroutines.Add((routine, routine.Current));
    }

    internal static void Call(MonoBehaviour behaviour, string methodName)
    {
        MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method != null) Run(() => method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null));
    }

    // As in the engine, a script's exception is logged and the frame goes on.
    static void Run(Action action)
    {
        try { action(); }
        catch (Exception e) { Application.Log(e.ToString(), LogType.Exception); }
    }
}

public class WaitForSeconds
{
    internal readonly float until;
    public WaitForSeconds(float seconds) => until = Time.realtimeSinceStartup + seconds;
}

// A GET with .NET's HttpClient, so the system proxy setting (http_proxy) applies.
public class WWW
{
    static readonly HttpClient client = new();
    readonly Task download;
    byte[] bytes = new byte[0];

    public WWW(string url) => download = Download(url);

    async Task Download(string url)
    {
        try
        {
            HttpResponseMessage response = await client.GetAsync(url);
            bytes = await response.Content.ReadAsByteArrayAsync();
            if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
        }
        catch (Exception e) { error = e.Message; }
    }

    public bool isDone => download.IsCompleted;
    public string error { get; private set; }
    public string text => Encoding.UTF8.GetString(bytes);
    public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);
}

public enum KeyCode { L, Z }

// What the host set for the current frame; the frame call clears it.
public static class Input
{
    public static readonly Dictionary<string, float> axes = new();
    public static readonly HashSet<KeyCode> keysDown = new();
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
}

public static class Time
{
    static readonly Stopwatch clock = Stopwatch.StartNew();
    public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
}

public enum LogType { Error, Log, Exception }

public static class Debug
{
    public static void Log(object message) => Application.Log(message.ToString(), LogType.Log);
    public static void LogError(object message) => Application.Log(message.ToString(), LogType.Error);
}

public static class Application
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public static event LogCallback logMessageReceived;

    // Assets/ in the working folder; the host may set it.
    public static string dataPath = Path.GetFullPath("Assets");

    internal static void Log(string condition, LogType type)
    {
        Console.WriteLine(condition);
        logMessageReceived?.Invoke(condition, Environment.StackTrace, type);
    }
}

public struct RaycastHit
{
    public Collider collider;
}

public static class Physics
{
    // The nearest BoxCollider of an active object ahead of origin.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
    {
        hitInfo = new RaycastHit();
        float nearest = float.PositiveInfinity;
        foreach (BoxCollider box in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<BoxCollider>()).Where(b => b != null))
        {
            Vector3 center = box.transform.position;
            float enter = 0, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                // A zero direction gives infinities, which keep or exclude the whole axis.
                float a = (center[i] - box.size[i] / 2 - origin[i]) / direction[i];
                float b = (center[i] + box.size[i] / 2 - origin[i]) / direction[i];
                enter = Math.Max(enter, Math.Min(a, b));
                exit = Math.Min(exit, Math.Max(a, b));
            }
            if (enter <= exit && enter < nearest)
            {
                nearest = enter;
                hitInfo.collider = box;
            }
        }
        return hitInfo.collider != null;
    }
}
