// Plain stand-in for the Unity engine, which is not rebuilt here: only what the game's scripts,
// its start and its tests call. Objects, components, transforms and cloning.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        return Instantiate(original, position, rotation, null);
    }

    // Clones the original's whole object tree into the scene. Fields that point into the tree
    // point at the copies; other references stay.
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
        GameObject source = original as GameObject ?? (original as Component).gameObject;
        var copies = new Dictionary<Object, Object>();
        GameObject root = source.cloneTree(parent, copies);
        // Unlike Unity, which copies only serialized fields into a clone, every instance field is
        // copied here, private and non-serialized ones included, before references into the tree
        // are remapped.
        foreach (Component copy in copies.Values.OfType<Component>().Where(c => !(c is Transform)))
        {
            for (Type type = copy.GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(copy) is Object value && copies.TryGetValue(value, out Object mapped))
                    {
                        field.SetValue(copy, mapped);
                    }
                }
            }
        }
        root.name = source.name + "(Clone)";
        root.transform.position = position;
        root.transform.rotation = rotation;
        Host.objects.AddRange(copies.Values.OfType<GameObject>());
        return (T)copies[original];
    }

    // Destroys a game object and its children at the end of the frame, or once seconds of
    // scaled time have passed.
    public static void Destroy(Object obj, float t = 0.0f)
    {
        // Only game objects are queued here, so destroying a component does nothing, whereas Unity
        // removes that component.
        if (obj is GameObject target)
        {
            Host.destroys.Add((target, Time.now + t));
        }
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        return Host.liveComponents<T>().FirstOrDefault();
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public Transform transform;
    internal readonly List<Component> components = new List<Component>();
    private bool active = true;

    // A new object in the scene. Host.MakePrefab takes it out to keep as a prefab.
    public GameObject(string name) : this(name, true)
    {
    }

    private GameObject(string name, bool inScene)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        if (inScene)
        {
            Host.objects.Add(this);
        }
    }

    public bool activeSelf
    {
        get { return active; }
    }

    internal bool activeInHierarchy
    {
        get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value)
    {
        // Only the flag changes here, with no OnEnable or OnDisable sent as Unity does.
        active = value;
    }

    public T AddComponent<T>() where T : Component
    {
        return (T)addComponent(typeof(T));
    }

    private Component addComponent(Type type)
    {
        foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
        {
            if (!components.Any(c => required.type.IsInstanceOfType(c)))
            {
                addComponent(required.type);
            }
        }
        // Unlike Unity, no Awake or OnEnable is sent when the component is added, so a script's
        // first message here is Start on its next frame.
        var component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T GetComponent<T>()
    {
        return components.OfType<T>().FirstOrDefault();
    }

    // Searches this object, then its children depth first.
    public T GetComponentInChildren<T>()
    {
        T found = GetComponent<T>();
        foreach (Transform child in transform.children)
        {
            if (found == null)
            {
                found = child.gameObject.GetComponentInChildren<T>();
            }
        }
        return found;
    }

    public static GameObject FindGameObjectWithTag(string tag)
    {
        return FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    /// <summary>
    /// A tag that is not defined gives an empty array here, where Unity throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag)
    {
        return Host.live().Where(go => go.tag == tag).ToArray();
    }

    internal GameObject cloneTree(Transform parent, Dictionary<Object, Object> copies)
    {
        var copy = new GameObject(name, false) { tag = tag, active = active };
        copies[this] = copy;
        copies[transform] = copy.transform;
        copy.transform.parent = parent;
        copy.transform.localPosition = transform.localPosition;
        copy.transform.localRotation = transform.localRotation;
        foreach (Component component in components.Where(c => !(c is Transform)))
        {
            Component clone = component.cloneShallow();
            copy.components.Add(clone);
            copies[component] = clone;
        }
        foreach (Transform child in transform.children)
        {
            child.gameObject.cloneTree(copy.transform, copies);
        }
        return copy;
    }

    // Takes this object and its children out of the scene, and off their parent.
    internal void removeFromScene(bool detach)
    {
        if (detach && transform.parent != null)
        {
            transform.parent.children.Remove(transform);
        }
        Host.objects.Remove(this);
        foreach (Transform child in transform.children)
        {
            child.gameObject.removeFromScene(false);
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

    public string tag
    {
        get { return gameObject.tag; }
    }

    public bool CompareTag(string tag)
    {
        return gameObject.tag == tag;
    }

    public T GetComponent<T>()
    {
        return gameObject.GetComponent<T>();
    }

    public T GetComponentInChildren<T>()
    {
        return gameObject.GetComponentInChildren<T>();
    }

    internal virtual Component cloneShallow()
    {
        return (Component)MemberwiseClone();
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
    internal bool started;

    internal override Component cloneShallow()
    {
        var clone = (MonoBehaviour)base.cloneShallow();
        clone.started = false;
        return clone;
    }

    // Calls the script's own method of that name, if it has one, as Unity's messages do.
    internal void send(string message, params object[] args)
    {
        if (!messages.TryGetValue((GetType(), message), out MethodInfo method))
        {
            method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            messages[(GetType(), message)] = method;
        }
        method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}

// Position and rotation, held relative to the parent so that children follow it.
public class Transform : Component
{
    internal Vector3 localPosition;
    internal Quaternion localRotation = Quaternion.identity;
    internal readonly List<Transform> children = new List<Transform>();
    private Transform parentTransform;

    public Vector3 position
    {
        get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
        set { localPosition = parentTransform == null ? value : Quaternion.inverse(parentTransform.rotation) * (value - parentTransform.position); }
    }

    public Quaternion rotation
    {
        get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
        set { localRotation = parentTransform == null ? value : Quaternion.inverse(parentTransform.rotation) * value; }
    }

    // Setting the parent keeps the world position and rotation.
    public Transform parent
    {
        get { return parentTransform; }
        set
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            parentTransform?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    public Vector3 forward
    {
        get { return rotation * new Vector3(0, 0, 1); }
    }

    public void LookAt(Transform target)
    {
        Vector3 direction = target.position - position;
        if (direction != Vector3.zero)
        {
            rotation = Quaternion.LookRotation(direction);
        }
    }

    // Turns by Euler angles in degrees about the transform's own axes.
    public void Rotate(Vector3 eulers)
    {
        rotation = rotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
    }

    public void Rotate(float xAngle, float yAngle, float zAngle)
    {
        Rotate(new Vector3(xAngle, yAngle, zAngle));
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class RequireComponent : Attribute
{
    public readonly Type type;

    public RequireComponent(Type type)
    {
        this.type = type;
    }
}
