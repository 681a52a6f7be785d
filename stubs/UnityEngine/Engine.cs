// A stand-in for the game engine (UnityEngine), not the engine: its frame loop, sphere physics,
// immediate-mode GUI and input, as small as lets the scripts run. Engine, the stand-in's own class,
// is what the host calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static bool running = true;
		// The last frame's GUI items: each one's rect and its text or texture name.
		public static readonly List<(Rect rect, string text)> drawn = new List<(Rect, string)>();
		// The input settings: each axis's positive and negative key.
		public static readonly Dictionary<string, (KeyCode positive, KeyCode negative)> axes = new Dictionary<string, (KeyCode, KeyCode)>
		{
			["Vertical"] = (KeyCode.W, KeyCode.S),
			["Horizontal"] = (KeyCode.D, KeyCode.A),
		};
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Loads an empty scene: every object of the last one is destroyed.
		public static void Clear()
		{
			foreach (GameObject g in objects.ToList())
				Object.Destroy(g);
			running = true;
		}

		// One frame with these keys held and, where given, a click at that GUI point.
		public static void Frame(IEnumerable<KeyCode> keys, (float x, float y)? click = null)
		{
			Input.last = Input.held;
			Input.held = new HashSet<KeyCode>(keys);
			GUI.click = click;
			drawn.Clear();
			// Awake and Start mark each behaviour as they pass it.
			Send(objects, "Awake", b => !b.awoken && (b.awoken = true));
			Send(objects, "Start", b => b.enabled && !b.started && (b.started = true));
			Send(objects, "FixedUpdate", b => b.enabled && b.started);
			foreach (Rigidbody r in Live<Rigidbody>())
			{
				r.velocity += r.force * Time.fixedDeltaTime;
				r.force = Vector3.zero;
				r.transform.position += r.velocity * Time.fixedDeltaTime;
			}
			Collider[] colliders = Live<Collider>();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (!(a.isTrigger || b.isTrigger) || Vector3.Distance(a.transform.position, b.transform.position) >= Size(a) + Size(b))
						continue;
					now.Add((a, b));
					if (!touching.Contains((a, b)))
					{
						Send(new[] { a.gameObject }, "OnTriggerEnter", m => true, b);
						Send(new[] { b.gameObject }, "OnTriggerEnter", m => true, a);
					}
				}
			touching = now;
			Send(objects, "Update", b => b.enabled && b.started);
			Send(objects, "OnGUI", b => b.enabled && b.started);
		}

		internal static float Size(Collider c) => c.radius * c.transform.localScale.x;
		internal static T[] Live<T>() => objects.Where(g => g.active).SelectMany(g => g.components).OfType<T>().ToArray();

		// Calls the scripts' message methods, which are private, by name.
		static void Send(IEnumerable<GameObject> to, string message, Func<MonoBehaviour, bool> when, params object[] args)
		{
			foreach (MonoBehaviour b in to.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
				if (b.alive && b.gameObject.active && when(b))
					b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Rigidbody rigidbody;
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) => Raycast(origin, direction, out hit, float.PositiveInfinity, ~(1 << LayerMask.NameToLayer("Ignore Raycast")));

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			bool found = false;
			foreach (Collider c in Engine.Live<Collider>())
			{
				// The nearest crossing of the sphere's surface; a ray that starts inside it does not hit it.
				Vector3 o = origin - c.transform.position;
				float b = Vector3.Dot(o, d), inside = Vector3.Dot(o, o) - Engine.Size(c) * Engine.Size(c), t = -b - Mathf.Sqrt(b * b - inside);
				if ((layerMask >> c.gameObject.layer & 1) == 1 && inside > 0 && t >= 0 && t <= maxDistance)
				{
					maxDistance = t;
					found = true;
					hit.point = origin + d * t;
					hit.rigidbody = c.rigidbody;
				}
			}
			return found;
		}
	}

	public static class LayerMask
	{
		public static int NameToLayer(string layerName) => layerName switch { "Default" => 0, "Ignore Raycast" => 2, "Enemy" => 8, _ => -1 };
	}

	public enum TextAnchor { MiddleCenter }
	public enum ScaleMode { StretchToFill }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public Font font;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
		public bool wordWrap;
	}

	public class GUISkin : Object
	{
		public Font font;
	}

	public static class GUI
	{
		internal static (float x, float y)? click;
		public static void DrawTexture(Rect position, Texture image) => Engine.drawn.Add((position, image.name));
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) => DrawTexture(position, image);
		public static void Label(Rect position, string text) => Engine.drawn.Add((position, text));
		public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);

		// True when the frame's click lies in the button; the button takes the click.
		public static bool Button(Rect position, string text)
		{
			Label(position, text);
			if (!(click is (float x, float y) && x >= position.x && y >= position.y && x < position.x + position.width && y < position.y + position.height))
				return false;
			click = null;
			return true;
		}
	}

	public enum KeyCode { W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, Escape }

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = held;
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
		public static float GetAxis(string axisName) =>
			(held.Contains(Engine.axes[axisName].positive) ? 1 : 0) - (held.Contains(Engine.axes[axisName].negative) ? 1 : 0);
	}

	public static class Application
	{
		public static void Quit() => Engine.running = false;
	}
}
