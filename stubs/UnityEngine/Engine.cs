// A stand-in for the game engine (UnityEngine), not the engine: its physics, GUI and input, holding
// their state only. Engine is the stand-in's own class, which the host calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static bool running = true;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Rigidbody rigidbody;
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) => Raycast(origin, direction, out hit, float.PositiveInfinity, ~(1 << 2));

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			return false;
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
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) => false;
	}

	public enum KeyCode { W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, Escape }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => false;
		public static float GetAxis(string axisName) => 0;
	}

	public static class Application
	{
		public static void Quit() => Engine.running = false;
	}
}
