// A stand-in for the game engine's API (UnityEngine), not the engine: its objects, components and
// transforms, with only the members that the scripts and the host use. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;
		internal virtual bool alive => !destroyed;

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) => a?.alive == true ? ReferenceEquals(a, b) : b?.alive != true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;

		// Clones the component's game object with every component, and returns the clone's twin of it.
		public static Object Instantiate(Object original)
		{
			Component c = (Component)original;
			// Only this one object is copied, not its children, whereas Unity clones the whole
			// hierarchy. The cast above also makes a GameObject argument throw, which Unity
			// accepts.
			GameObject g = c.gameObject, clone = new GameObject { name = g.name + "(Clone)", layer = g.layer, active = g.active };
			clone.transform.position = g.transform.position;
			clone.transform.rotation = g.transform.rotation;
			clone.transform.localScale = g.transform.localScale;
			clone.components.AddRange(g.components.Skip(1).Select(k => k.Copy(clone)));
			return clone.components[g.components.IndexOf(c)];
		}

		public static void Destroy(Object obj)
		{
			// Destruction here is immediate and takes only a GameObject; a component argument
			// fails the cast. Unity accepts components too and delays destruction to the end of
			// the frame.
			GameObject g = (GameObject)obj;
			g.transform.parent = null;
			foreach (Transform t in g.GetComponentsInChildren<Transform>())
			{
				t.gameObject.destroyed = true;
				Engine.objects.Remove(t.gameObject);
			}
		}
	}

	public sealed class GameObject : Object
	{
		public int layer;
		public bool active = true;
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; }

		public GameObject()
		{
			name = "New Game Object";
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform t in transform.children)
				t.gameObject.SetActiveRecursively(state);
		}

		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.active && g.name == name);
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		/// <summary>
		/// Inactive children are included here, unlike Unity's default, which skips inactive
		/// objects.
		/// </summary>
		public T[] GetComponentsInChildren<T>() =>
			components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal override bool alive => gameObject.alive;
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

		internal virtual Component Copy(GameObject owner)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = owner;
			return c;
		}
	}

	public enum Space { World }

	public class Transform : Component
	{
		/// <summary>
		/// Positions and rotations are world values with no link to the parent, so moving a parent
		/// leaves its children in place, unlike Unity.
		/// </summary>
		public Vector3 position, localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 up => rotation * new Vector3(0, 1, 0);
		public Vector3 forward => rotation * new Vector3(0, 0, 1);
		public Vector3 right => rotation * new Vector3(1, 0, 0);
		public void Translate(Vector3 translation, Space relativeTo) => position += translation;

		// Degrees about its own axes, z first, then x, then y.
		public void Rotate(float x, float y, float z) => rotation = rotation * Quaternion.AngleAxis(y, new Vector3(0, 1, 0))
			* Quaternion.AngleAxis(x, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(z, new Vector3(0, 0, 1));

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal override Component Copy(GameObject owner)
		{
			MonoBehaviour m = (MonoBehaviour)base.Copy(owner);
			m.awoken = m.started = false;
			return m;
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// This defaults to an all-zero rect, whereas a Unity camera starts at (0, 0, 1, 1).
		/// </summary>
		public Rect rect;
	}

	public class Material : Object
	{
		internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Color GetColor(string propertyName) => colors.GetValueOrDefault(propertyName, Color.white);
		public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
	}

	public class Renderer : Behaviour
	{
		public Material[] materials = new Material[0];
		public Material material { get => materials[0]; set => materials = new[] { value }; }

		// Each renderer has its own copies of its materials.
		internal override Component Copy(GameObject owner)
		{
			Renderer r = (Renderer)base.Copy(owner);
			r.materials = materials.Select(m => new Material { name = m.name, colors = new Dictionary<string, Color>(m.colors) }).ToArray();
			return r;
		}
	}

	// Holds the line's points; nothing is drawn, so its width has no effect.
	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public void SetWidth(float start, float end) { }
		public void SetVertexCount(int count) => System.Array.Resize(ref positions, count);
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public class AnimationState
	{
		public float speed = 1;
	}

	// Holds each clip's speed; nothing is animated, so a cross-fade has no effect.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationState this[string name] => states[name];
		public void AddClip(string name) => states[name] = new AnimationState();
		public void CrossFade(string animation, float fadeLength) { }

		internal override Component Copy(GameObject owner)
		{
			Animation a = (Animation)base.Copy(owner);
			a.states = states.ToDictionary(s => s.Key, s => new AnimationState { speed = s.Value.speed });
			return a;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		internal Vector3 force;
		public void AddForce(Vector3 f) => force += f;
	}

	// Every collider is a sphere: radius times the object's localScale.x, at its position.
	public class Collider : Component
	{
		public float radius = 0.5f;
		public bool isTrigger;
	}

	public class ParticleEmitter : Component
	{
	}

	public class Texture : Object
	{
	}

	public class Font : Object
	{
	}
}
