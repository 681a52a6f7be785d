// The host's part: builds what the game's scene would hold (blank placeholder art), then reads typed
// commands and drives the engine stand-in's loop.
using System;
using System.Linq;
using UnityEngine;

Main main = Scene.Load();
string usage = "commands: run N [KEY ...] | click X Y | screen   (keys: " + string.Join(" ", Enum.GetNames<KeyCode>()) + ")";
Console.WriteLine(usage);
string line;
while (Engine.running && (line = Console.ReadLine()) != null)
{
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	// Each word after the count is read as a key name. Enum.TryParse also accepts numbers, so
	// IsDefined is checked too, and any word that names no KeyCode becomes -1. The All check below
	// then rejects the whole command. For example, "run 10 W UpArrow" holds W and the up arrow for
	// ten frames.
	KeyCode[] keys = words.Skip(2).Select(k => Enum.TryParse(k, out KeyCode key) && Enum.IsDefined(key) ? key : (KeyCode)(-1)).ToArray();
	// The frames stop as soon as one of them turns Engine.running off, as Application.Quit does.
	if (words.Length > 1 && words[0] == "run" && int.TryParse(words[1], out int frames) && keys.All(Enum.IsDefined))
		for (int i = 0; i < frames && Engine.running; i++)
			Engine.Frame(keys);
	else if (words.Length == 3 && words[0] == "click" && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y))
		Engine.Frame(new KeyCode[0], (x, y));
	else if (line.Trim() == "screen")
	{
		// Engine.drawn is cleared at the start of each frame, so this lists only the GUI of the
		// last frame run.
		foreach ((Rect rect, string text) in Engine.drawn)
			Console.WriteLine($"gui {rect} {text}");
		Console.WriteLine($"cam1 {main.cam1.rect}  cam2 {main.cam2.rect}");
		// Objects without a renderer give null, which r's bool conversion filters out. A
		// LineRenderer is printed by its end points and tint instead.
		foreach (Renderer r in Engine.objects.Where(g => g.active).Select(g => g.GetComponent<Renderer>()).Where(r => r && r.enabled))
			Console.WriteLine(r is LineRenderer laser
				? $"laser {laser.positions[0]} to {laser.positions[^1]} {laser.material.GetColor("_TintColor")}"
				: $"{r.gameObject.name} at {r.transform.position} {string.Join(" ", r.materials.Select(m => m.color))}");
	}
	else
		Console.WriteLine(usage);
}

public static class Scene
{
	// Builds the scene's objects with the scripts' own field values and shows its first frame.
	public static Main Load()
	{
		// Clearing first destroys any earlier scene and sets running again, so Load can be called
		// once per test.
		Engine.Clear();
		// Player B's axes use the arrow keys, while Player A keeps the default W, S, A and D.
		Engine.axes["Vertical B"] = (KeyCode.UpArrow, KeyCode.DownArrow);
		Engine.axes["Horizontal B"] = (KeyCode.RightArrow, KeyCode.LeftArrow);
		Body("Moon", 0, 20, Vector3.zero, 1);
		Main main = new GameObject { name = "Main" }.AddComponent<Main>();
		main.players = new[] { Player("Player A", -1.5f), Player("Player B", 1.5f) };
		main.players[1].verticalAxis = "Vertical B";
		main.players[1].horizontalAxis = "Horizontal B";
		GameObject alien = Body("Alien", LayerMask.NameToLayer("Enemy"), 1, Vector3.zero, 3);
		// The Engine reports contact only for pairs that include a trigger, and no other collider
		// here is one, so this is what lets the alien touch a player.
		alien.GetComponent<Collider>().isTrigger = true;
		alien.AddComponent<Rigidbody>();
		alien.AddComponent<Animation>().AddClip("walk");
		main.enemy = alien.AddComponent<EnemyBehaviour>();
		main.pe_die = Body("pe_die", 0, 0, Vector3.zero, 1).AddComponent<ParticleEmitter>();
		main.pe_kill = Body("pe_kill", 0, 0, Vector3.zero, 1).AddComponent<ParticleEmitter>();
		main.cam1 = new GameObject { name = "cam1" }.AddComponent<Camera>();
		main.cam2 = new GameObject { name = "cam2" }.AddComponent<Camera>();
		main.grayTexture = new Texture { name = "gray" };
		main.titleTexture = new Texture { name = "title" };
		main.healthTexture = new Texture { name = "health" };
		main.healthBackTexture = new Texture { name = "healthBack" };
		main.myGUI = new GUISkin { font = new Font { name = "font" } };
		main.lineMaterial = new Material { name = "laser" };
		// This frame runs every Awake and Start and draws the first GUI, so Engine.drawn already
		// holds the title screen on return.
		Engine.Frame(new KeyCode[0]);
		return main;
	}

	// An object with a sphere collider (none for radius 0) and a renderer with that many blank materials.
	static GameObject Body(string name, int layer, float radius, Vector3 position, int materials)
	{
		GameObject g = new GameObject { name = name, layer = layer };
		g.transform.position = position;
		if (radius > 0)
			g.AddComponent<Collider>().radius = radius;
		if (materials > 0)
			g.AddComponent<Renderer>().materials = Enumerable.Range(0, materials).Select(i => new Material { name = name + i }).ToArray();
		return g;
	}

	/// <summary>
	/// For x = 1.5, y = sqrt(400 - 2.25) ≈ 19.94, which puts the centre 20 from the origin, the
	/// moon's radius.
	/// </summary>
	static PlayerBehaviour Player(string name, float x)
	{
		// Upright on the moon's surface.
		GameObject g = Body(name, LayerMask.NameToLayer("Ignore Raycast"), 0.5f, new Vector3(x, Mathf.Sqrt(400 - x * x), 0), 1);
		// This turns the object's local up, (0, 1, 0), onto the outward direction of its position.
		g.transform.rotation = Helpers.shortestArcQuat(new Vector3(0, 1, 0), g.transform.position.normalized);
		g.AddComponent<Rigidbody>();
		Animation animation = g.AddComponent<Animation>();
		// The Animation indexer throws for a name that was never added, so each clip must be added
		// before it is looked up by name.
		animation.AddClip("walk");
		animation.AddClip("idle");
		return g.AddComponent<PlayerBehaviour>();
	}
}
