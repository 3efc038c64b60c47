// Stand-in for the Unity engine (UnityEngine): the members that the mod and the host call. Objects live in
// memory, with no rendering; one clock runs the repeating calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
	internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// The roots that Instantiate placed: the world.
	public static readonly List<GameObject> s_instances = new();

	/// <summary>
	/// The rotation argument is ignored, only public instance fields are carried over, and
	/// references that are not engine objects are shared with the original. Unity, by contrast,
	/// sets the rotation and copies each serialized field, including private ones marked for
	/// serialization.
	/// </summary>
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
	{
		Dictionary<Object, Object> copies = new();
		GameObject root = Copy(original as GameObject ?? (original as Component).gameObject, null, copies);
		Object Map(Object value) => value == null ? null : copies.GetValueOrDefault(value, value);
		foreach ((Object from, Object to) in copies)
		{
			foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				object value = field.GetValue(from);
				if (value is Object[] array)
				{
					value = array = (Object[])array.Clone();
					for (int i = 0; i < array.Length; i++)
					{
						array[i] = Map(array[i]);
					}
				}
				field.SetValue(to, value is Object obj ? Map(obj) : value);
			}
		}
		root.name += "(Clone)";
		root.transform.position = position;
		s_instances.Add(root);
		// Awake runs here on components of inactive children too, unlike Unity, which waits until
		// the object is active.
		foreach (Component component in root.GetComponentsInChildren<Component>(includeInactive: true))
		{
			component.Wake();
		}
		return (T)copies[original];
	}

	private static GameObject Copy(GameObject from, Transform parent, Dictionary<Object, Object> copies)
	{
		GameObject to = new GameObject(from.name);
		to.SetActive(from.activeSelf);
		to.transform.SetParent(parent);
		copies[from] = to;
		copies[from.transform] = to.transform;
		foreach (Component component in from.m_components.Skip(1))
		{
			copies[component] = to.Add(component.GetType(), wake: false);
		}
		foreach (Transform child in from.transform.m_children)
		{
			Copy(child.gameObject, to.transform, copies);
		}
		return to;
	}
}

public class GameObject : Object
{
	public string name;

	public readonly Transform transform;

	internal readonly List<Component> m_components = new();

	public GameObject(string name)
	{
		this.name = name;
		transform = (Transform)Add(typeof(Transform), wake: false);
	}

	public bool activeSelf { get; private set; } = true;

	public bool activeInHierarchy => activeSelf && (transform.m_parent?.gameObject.activeInHierarchy ?? true);

	// Awake runs when a component is added to an active object, else once it is activated.
	public void SetActive(bool value)
	{
		activeSelf = value;
		foreach (Component component in GetComponentsInChildren<Component>())
		{
			component.Wake();
		}
	}

	public T AddComponent<T>() where T : Component => (T)Add(typeof(T), activeInHierarchy);

	internal Component Add(Type type, bool wake)
	{
		Component component = (Component)Activator.CreateInstance(type);
		component.gameObject = this;
		m_components.Add(component);
		if (wake)
		{
			component.Wake();
		}
		return component;
	}

	public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

	public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => includeInactive || activeInHierarchy
		? [.. m_components.OfType<T>(), .. transform.m_children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive))]
		: [];
}

public class Component : Object
{
	public GameObject gameObject;

	private bool m_awake;

	public Transform transform => gameObject.transform;

	public string name => gameObject.name;

	public T GetComponent<T>() => gameObject.GetComponent<T>();

	public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

	internal void Wake()
	{
		if (!m_awake)
		{
			m_awake = true;
			GetType().GetMethod("Awake", Any)?.Invoke(this, null);
		}
	}
}

public class Transform : Component
{
	internal Transform m_parent;

	internal readonly List<Transform> m_children = new();

	private Vector3 m_position;

	// The placeholder has no offsets: a child stands where its parent stands.
	public Vector3 position
	{
		get => m_parent?.position ?? m_position;
		set => m_position = value;
	}

	internal void SetParent(Transform parent)
	{
		m_parent = parent;
		parent?.m_children.Add(this);
	}
}

public class MonoBehaviour : Component
{
	public void InvokeRepeating(string methodName, float time, float repeatRate) => Time.s_repeats.Add(new Time.Repeat(this, methodName, repeatRate) { m_due = Time.time + time });
}

public static class Time
{
	internal record Repeat(MonoBehaviour m_target, string m_method, float m_rate)
	{
		public float m_due;
	}

	internal static readonly List<Repeat> s_repeats = new();

	public static float time;

	// The stand-in's step: each repeating call runs at its own due time.
	public static void Advance(float seconds)
	{
		float end = time + seconds;
		for (Repeat repeat; (repeat = s_repeats.Where(r => r.m_due <= end).MinBy(r => r.m_due)) != null; repeat.m_due += repeat.m_rate)
		{
			time = repeat.m_due;
			repeat.m_target.GetType().GetMethod(repeat.m_method, Object.Any).Invoke(repeat.m_target, null);
		}
		time = end;
	}
}

public class Animator : Component
{
	private readonly Dictionary<string, object> m_parameters = new();

	public void SetBool(string name, bool value) => m_parameters[name] = value;

	public void SetFloat(string name, float value) => m_parameters[name] = value;

	public bool GetBool(string name) => (bool)m_parameters.GetValueOrDefault(name, false);

	public float GetFloat(string name) => (float)m_parameters.GetValueOrDefault(name, 0f);
}

public class Collider : Component;

public class Renderer : Component
{
	public Material[] sharedMaterials;
}

public class Material : Object
{
	public Shader shader;
}

public class Shader : Object
{
	// The game's own shaders, which the host registers.
	public static readonly List<Shader> s_game = new();

	public string name;

	public static Shader Find(string name) => s_game.Find(shader => shader.name == name);
}

// Reads the placeholder bundle: a line an object, its path ("!" in front: inactive), its components' types;
// "Renderer:NAME" is a renderer on the bundle's own shader NAME.
public class AssetBundle : Object
{
	private string[] m_lines;

	public static AssetBundle LoadFromStream(Stream stream) => new AssetBundle { m_lines = new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) };

	public T LoadAsset<T>(string name) where T : Object
	{
		Dictionary<string, GameObject> objects = new();
		foreach (string[] words in m_lines.Select(line => line.Split(' ')))
		{
			string path = words[0].TrimStart('!');
			int slash = path.LastIndexOf('/');
			if (path == name || path.StartsWith(name + "/"))
			{
				GameObject gameObject = objects[path] = new GameObject(path[(slash + 1)..]);
				gameObject.SetActive(words[0][0] != '!');
				gameObject.transform.SetParent(slash < 0 ? null : objects[path[..slash]].transform);
				foreach (string[] component in words.Skip(1).Select(word => word.Split(':')))
				{
					Type type = AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(component[0]) ?? assembly.GetType("UnityEngine." + component[0])).First(found => found != null);
					if (gameObject.Add(type, wake: false) is Renderer renderer)
					{
						renderer.sharedMaterials = [new Material { shader = new Shader { name = component[1] } }];
					}
				}
			}
		}
		return objects[name] as T;
	}
}

public struct Vector2(float x, float y)
{
	public float x = x, y = y;

	public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);
}

public struct Vector3(float x, float y, float z)
{
	public float x = x, y = y, z = z;

	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

	public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
}

public struct Quaternion
{
	public static readonly Quaternion identity;
}

public static class Random
{
	/// <summary>
	/// The upper bound is never returned, since NextDouble stays below 1, unlike Unity's float
	/// Range, which can return it.
	/// </summary>
	public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)System.Random.Shared.NextDouble() * (maxInclusive - minInclusive);

	/// <summary>
	/// This gives a point in a square of half-width about 0.71, so it stays inside the unit circle
	/// but never reaches most of its rim. Unity draws from the whole disc.
	/// </summary>
	public static Vector2 insideUnitCircle => new Vector2(Range(-1f, 1f), Range(-1f, 1f)) * MathF.Sqrt(0.5f);
}

public static class Mathf
{
	public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);

	public static int FloorToInt(float f) => (int)MathF.Floor(f);
}

public class HeaderAttribute(string header) : Attribute
{
	public string header = header;
}
