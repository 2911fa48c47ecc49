// Stand-in for the Unity engine: the scene's objects and the components that the scripts use.
using System.Collections;
using System.Text;

namespace UnityEngine;

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class GameObject
{
    public string name;
    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    public void SetActive(bool value) => activeSelf = value;

    // Calls the named method, private too, on each behaviour of the object.
    public void SendMessage(string methodName, SendMessageOptions options)
    {
        foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) Engine.Call(behaviour, methodName);
    }

    public void BroadcastMessage(string methodName, SendMessageOptions options)
    {
        SendMessage(methodName, options);
        foreach (Transform child in transform) child.gameObject.BroadcastMessage(methodName, options);
    }
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    public bool enabled = true;
    internal bool awoken, started;

    // Runs the coroutine up to its first yield now; the frame call resumes it.
    public void StartCoroutine(IEnumerator routine) => Engine.Step(routine);
}

// Position and rotation relative to the parent; no scale.
public class Transform : Component, IEnumerable
{
    Transform _parent;
    readonly List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent
    {
        get => _parent;
        set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
    }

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

    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
}

public class Collider : Component { }

// An axis-aligned box of this size around its object's position.
public class BoxCollider : Collider
{
    public Vector3 size = new Vector3(1, 1, 1);
}

public class Material
{
    public Texture mainTexture;
}

public class Renderer : Component
{
    public Material material = new();
}

public class Texture
{
    public int width, height;
}

public enum TextureFormat { DXT1 }

// Keeps an image's size, no pixels.
public class Texture2D : Texture
{
    public Texture2D(int width, int height, TextureFormat format, bool mipmap)
    {
        this.width = width;
        this.height = height;
    }

    // The width and height from a PNG's header; false for data that is no PNG.
    public bool LoadImage(byte[] data)
    {
        if (data.Length < 24 || Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
        width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
        height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
        return true;
    }
}

public class AudioClip
{
    public string name;
}

// Plays nothing: each clip is logged by name.
public class AudioSource : Component
{
    public void PlayOneShot(AudioClip clip) => Debug.Log("PlayOneShot " + clip.name);
}

public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
