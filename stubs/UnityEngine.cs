// Plain stand-in for the game engine: what src/ and the host call; the maths is System.Numerics.
global using System.Numerics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
	public string name;

	public static Object Instantiate (Object original)
	{
		// Only a GameObject can be copied here, and its components are copied field by field, so
		// references they hold still point at the original; Unity repoints references inside the
		// clone to the copies.
		GameObject o = (GameObject)original, g = new GameObject(o.name + "(Clone)") { tag = o.tag };
		g.components = o.components.Select(c => ((Component)c.MemberwiseClone()).Attach(g)).ToList();
		g.SendMessage("Awake");
		return g;
	}

	internal static object Call (object target, string method, object arg = null)
	{
		MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		return m?.Invoke(target, m.GetParameters().Length > 0 ? new[] { arg } : null);
	}
}

public class GameObject : Object
{
	public string tag;
	public int layer;
	internal List<Component> components = new();
	public Transform transform => GetComponent<Transform>();
	public T GetComponent<T> () where T : Component => components.OfType<T>().FirstOrDefault();
	public T AddComponent<T> () where T : Component => (T)AddComponent(typeof(T));
	public static GameObject[] FindGameObjectsWithTag (string tag) => Application.scene.Where(g => g.tag == tag).ToArray();

	public GameObject (string name)
	{
		this.name = name;
		AddComponent<Transform>();
		Application.scene.Add(this);
	}

	Component AddComponent (Type type)
	{
		foreach (Type t in type.GetCustomAttributes<RequireComponent>().SelectMany(r => r.types).Where(t => !components.Any(t.IsInstanceOfType)))
			AddComponent(t);
		components.Add(((Component)Activator.CreateInstance(type)).Attach(this));
		return components.Last();
	}

	/// <summary>
	/// A component without the method is skipped silently, whereas Unity's SendMessage reports an
	/// error when nothing receives it.
	/// </summary>
	public void SendMessage (string method, object arg = null) => components.ForEach(c => Call(c, method, arg));
}

public class Component : Object
{
	public GameObject gameObject;
	public Transform transform => gameObject.transform;
	public Renderer renderer => GetComponent<Renderer>();
	public Rigidbody rigidbody => GetComponent<Rigidbody>();
	public Collider collider => GetComponent<Collider>();
	public T GetComponent<T> () where T : Component => gameObject.GetComponent<T>();

	internal Component Attach (GameObject owner)
	{
		gameObject = owner;
		return this;
	}
}

public class Behaviour : Component { public bool enabled = true; }

public class MonoBehaviour : Behaviour
{
	internal static List<(MonoBehaviour owner, string method, IEnumerator routine)> routines = new();
	public void Invoke (string method, float delay) => routines.Add((this, null, After((int)(delay / Time.deltaTime), method)));
	public void StopCoroutine (string method) => routines.RemoveAll(r => r.owner == this && r.method == method);

	public void StartCoroutine (string method)
	{
		IEnumerator e = (IEnumerator)Call(this, method);
		if (e.MoveNext())
			routines.Add((this, method, e));
	}

	IEnumerator After (int frames, string method)
	{
		while (frames-- > 0)
			yield return null;
		Call(this, method);
	}
}

public class Transform : Component
{
	public Vector3 position, localScale = Vector3.One;
	public Quaternion rotation = Quaternion.Identity;
	public Vector3 forward => Vector3.Transform(Vector3.UnitZ, rotation);
	public Matrix4x4 localToWorldMatrix => Matrix4x4.CreateScale(localScale) * Matrix4x4.CreateFromQuaternion(rotation) with { Translation = position };
	public void Rotate (Vector3 axis, float angle) => rotation *= Quaternion.CreateFromAxisAngle(Vector3.Normalize(axis), angle * MathF.PI / 180);
}

public class Rigidbody : Component
{
	public float drag;
	public bool useGravity = true, isKinematic;
	Vector3 velocity;
	List<Collider> inside = new();

	// Unit mass; a force acts for one step.
	public void AddForce (Vector3 force) => velocity += force * Time.deltaTime;

	public void AddExplosionForce (float power, Vector3 origin, float radius)
	{
		Vector3 d = transform.position - origin;
		AddForce(Vector3.Normalize(d) * power * Math.Max(0, 1 - d.Length() / radius));
	}

	internal void Step (float dt)
	{
		if (!isKinematic)
		{
			velocity = (velocity + (useGravity ? Physics.gravity : Vector3.Zero) * dt) * Math.Max(0, 1 - drag * dt);
			transform.position += velocity * dt;
			if (Physics.Touching(collider).Any(c => !c.isTrigger && c.rigidbody == null))
			{
				transform.position -= velocity * dt;
				velocity = Vector3.Zero;
			}
		}
		List<Collider> now = Physics.Touching(collider).FindAll(c => c.isTrigger);
		// No OnTriggerEnter is sent and only the rigidbody's object is told, whereas Unity sends
		// enter too and tells both objects.
		inside.Except(now).ToList().ForEach(c => gameObject.SendMessage("OnTriggerExit", c));
		(inside = now).ForEach(c => gameObject.SendMessage("OnTriggerStay", c));
	}
}

public class Collider : Component
{
	public bool isTrigger;
	public Vector3 size = Vector3.One;
	internal Vector3 Size => size * transform.localScale;
	internal static float Least (Vector3 v) => Math.Min(v.X, Math.Min(v.Y, v.Z));

	// -1 for a miss or a ray from inside.
	internal float Hit (Vector3 origin, Vector3 direction)
	{
		// Every collider, mesh ones included, acts as a box aligned with the axes whatever its
		// rotation, unlike Unity's real shapes.
		Vector3 a = (transform.position - Size / 2 - origin) / direction, b = (transform.position + Size / 2 - origin) / direction;
		float near = -Least(-Vector3.Min(a, b)), far = Least(Vector3.Max(a, b));
		return near >= 0 && near <= far ? near : -1;
	}
}

public class BoxCollider : Collider { }
public class MeshCollider : Collider { }
public class CharacterController : Collider { }
public class Renderer : Component { public Material material; }
public class Material : Object { public Material (string name) => this.name = name; }
public class Light : Behaviour { }
public class Camera : Behaviour { }
public class WaitForEndOfFrame { }
public class SerializeField : Attribute { }
public class RequireComponent (params Type[] types) : Attribute { public Type[] types = types; }
public struct LayerMask { public int value; public static implicit operator int (LayerMask mask) => mask.value; }
public struct RaycastHit { public Collider collider; }
public enum KeyCode { Escape }
public enum Color { red, green }

public static class EngineNames
{
	extension (Vector3)
	{
		public static Vector3 zero => Vector3.Zero;
		public static Vector3 one => Vector3.One;
		public static Vector3 right => Vector3.UnitX;
	}

	extension (Quaternion)
	{
		public static Quaternion FromToRotation (Vector3 from, Vector3 to)
		{
			float d = Vector3.Dot(from = Vector3.Normalize(from), to = Vector3.Normalize(to));
			// Opposite vectors: half a turn about any square axis.
			Vector3 axis = d > -.99999f ? Vector3.Cross(from, to) : Vector3.Cross(from, MathF.Abs(from.X) < .9f ? Vector3.UnitX : Vector3.UnitY);
			return Quaternion.Normalize(new Quaternion(axis, 1 + d));
		}
	}
}

public static class Physics
{
	/// <summary>
	/// Gravity starts at zero here, while Unity starts it at -9.81 on Y.
	/// </summary>
	public static Vector3 gravity;

	internal static List<Collider> Touching (Collider a) =>
		Application.All<Collider>().FindAll(b => b != a && Collider.Least(a.Size + b.Size - Vector3.Abs(a.transform.position - b.transform.position) * 2) > 0);

	public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit)
	{
		hit = new RaycastHit { collider = Application.All<Collider>().Where(c => c.Hit(origin, direction) >= 0).MinBy(c => c.Hit(origin, direction)) };
		return hit.collider != null;
	}
}

// The host sets mouse and escape.
public static class Input
{
	public static bool mouse, escape;
	internal static bool mouseBefore;
	public static bool GetKey (KeyCode key) => key == KeyCode.Escape && escape;
	public static bool GetMouseButtonDown (int button) => button == 0 && mouse && !mouseBefore;
	public static bool GetMouseButtonUp (int button) => button == 0 && !mouse && mouseBefore;
}

public static class Screen { public static bool lockCursor; }
/// <summary>
/// The step is fixed, while Unity's deltaTime changes from frame to frame.
/// </summary>
public static class Time { public static float deltaTime = .02f; }

public static class Gizmos
{
	public static Color color;
	public static Matrix4x4 matrix = Matrix4x4.Identity;
	public static void DrawWireSphere (Vector3 center, float radius) => Draw("sphere", center, radius);
	public static void DrawWireCube (Vector3 center, Vector3 size) => Draw("box", center, size);
	static void Draw (string shape, Vector3 center, object size) => Console.WriteLine($"{color} wire {shape} at {Vector3.Transform(center, matrix):F2}, size {size}");
}

// The scene and the frame loop; the host's load builds a level.
public static class Application
{
	public static List<GameObject> scene = new();
	public static Action<int> load;
	public static int loadedLevel;

	public static void LoadLevel (int level) => load(loadedLevel = level);
	internal static List<T> All<T> () => scene.SelectMany(g => g.components).OfType<T>().ToList();

	public static void Frame ()
	{
		All<Rigidbody>().ForEach(r => r.Step(Time.deltaTime));
		All<Behaviour>().FindAll(b => b.enabled).ForEach(b => Object.Call(b, "Update"));
		// Any yielded value, WaitForEndOfFrame included, just resumes the routine next frame.
		MonoBehaviour.routines.RemoveAll(r => !scene.Contains(r.owner.gameObject) || !r.routine.MoveNext());
		Input.mouseBefore = Input.mouse;
	}
}
