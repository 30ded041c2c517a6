// Plain stand-in for the Unity engine, which is not rebuilt here: only what the game's scripts,
// its start and its tests call. Simple physics: no gravity, no drag, trigger contacts only.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode
{
    Force,
    Impulse,
    VelocityChange
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    // Radians per second about each world axis.
    public Vector3 angularVelocity;
    public float mass = 1.0f;

    public Quaternion rotation
    {
        get { return transform.rotation; }
        set { transform.rotation = value; }
    }

    // A force acts over the step (force / mass per second), an impulse at once (force / mass),
    // a velocity change at once whatever the mass.
    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
    {
        velocity += mode == ForceMode.VelocityChange ? force : force / mass * (mode == ForceMode.Force ? Time.deltaTime : 1.0f);
    }

    public void AddTorque(float x, float y, float z)
    {
        angularVelocity += new Vector3(x, y, z) / mass * Time.deltaTime;
    }
}

public class Collider : Component
{
    public bool enabled = true;

    // The radius of a round collider; 0 for a box.
    internal virtual float round
    {
        get { return 0.0f; }
    }

    // The point of the collider nearest to the given one; the point itself when inside.
    internal virtual Vector3 closestPoint(Vector3 point)
    {
        Vector3 offset = point - transform.position;
        return offset.magnitude <= round ? point : transform.position + offset.normalized * round;
    }
}

public class SphereCollider : Collider
{
    public float radius = 0.5f;

    internal override float round
    {
        get { return radius; }
    }
}

// Treated as a sphere of its radius.
public class CapsuleCollider : Collider
{
    public float radius = 0.5f;

    internal override float round
    {
        get { return radius; }
    }
}

public class BoxCollider : Collider
{
    public Vector3 size = new Vector3(1, 1, 1);

    internal override Vector3 closestPoint(Vector3 point)
    {
        Vector3 local = Quaternion.inverse(transform.rotation) * (point - transform.position);
        local = new Vector3(System.Math.Clamp(local.x, -size.x / 2, size.x / 2), System.Math.Clamp(local.y, -size.y / 2, size.y / 2), System.Math.Clamp(local.z, -size.z / 2, size.z / 2));
        return transform.position + transform.rotation * local;
    }
}

public struct RaycastHit
{
    public Collider collider;
}

public static class Physics
{
    private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

    // The nearest enabled collider that the ray meets within maxDistance. Like Unity's, a ray
    // misses the colliders that it starts inside.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = new RaycastHit();
        float nearest = maxDistance;
        foreach (Collider collider in colliders())
        {
            // Marches along the ray by the distance to the collider, which never overshoots it.
            float distance = 0.0f;
            for (int i = 0; i < 100 && distance <= nearest; i++)
            {
                Vector3 point = ray.origin + ray.direction * distance;
                float gap = Vector3.Distance(collider.closestPoint(point), point);
                if (gap < 1e-3f)
                {
                    if (distance > 0)
                    {
                        nearest = distance;
                        hitInfo.collider = collider;
                    }
                    break;
                }
                distance += gap;
            }
        }
        return hitInfo.collider != null;
    }

    // Moves and turns every rigidbody by its velocities, then calls OnTriggerEnter on both
    // objects of every pair of colliders that has begun to overlap.
    internal static void step(float deltaTime)
    {
        foreach (Rigidbody body in Host.liveComponents<Rigidbody>())
        {
            body.transform.position += body.velocity * deltaTime;
            float angle = body.angularVelocity.magnitude * deltaTime;
            if (angle > 0)
            {
                body.rotation = Quaternion.axisAngle(body.angularVelocity.normalized, angle) * body.rotation;
            }
        }

        List<Collider> all = colliders().ToList();
        var touching = new HashSet<(Collider, Collider)>();
        var begun = new List<(Collider, Collider)>();
        for (int i = 0; i < all.Count; i++)
        {
            for (int j = i + 1; j < all.Count; j++)
            {
                if (all[i].gameObject != all[j].gameObject && overlaps(all[i], all[j]))
                {
                    touching.Add((all[i], all[j]));
                    if (!contacts.Contains((all[i], all[j])))
                    {
                        begun.Add((all[i], all[j]));
                    }
                }
            }
        }
        contacts = touching;
        foreach ((Collider a, Collider b) in begun)
        {
            trigger(a.gameObject, b);
            trigger(b.gameObject, a);
        }
    }

    internal static void clear()
    {
        contacts.Clear();
    }

    private static IEnumerable<Collider> colliders()
    {
        return Host.liveComponents<Collider>().Where(c => c.enabled);
    }

    private static bool overlaps(Collider a, Collider b)
    {
        if (a.round <= 0)
        {
            (a, b) = (b, a);
        }
        return a.round > 0 && Vector3.Distance(b.closestPoint(a.transform.position), a.transform.position) < a.round;
    }

    private static void trigger(GameObject target, Collider other)
    {
        foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
        {
            behaviour.send("OnTriggerEnter", other);
        }
    }
}
