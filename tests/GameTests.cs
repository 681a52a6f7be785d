/*
 * Each test rebuilds the scene with Scene.Load, whose first step destroys whatever an earlier test
 * left in the Engine's static object list. It then calls Engine.Frame directly, either with keys
 * held through Run or with a GUI point through Click. Results are read back from the scripts'
 * public fields, from Engine.drawn (which keeps only the last frame's GUI items) and from
 * GameObject.Find. All tests in this class share that static state, and xUnit runs the tests of
 * one class one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Each test loads the example's scene and drives the engine stand-in's loop, as the example does.
public class GameTests
{
	/// <summary>
	/// These are GUI points on the 800 by 600 screen. start falls on the START button, and star,
	/// the screen centre, toggles how the two views are split.
	/// </summary>
	static readonly (float, float) start = (400, 570), star = (400, 300);

	static void Run(int frames, params KeyCode[] keys)
	{
		for (int i = 0; i < frames; i++)
			Engine.Frame(keys);
	}

	static void Click((float, float) point) => Engine.Frame(new KeyCode[0], point);
	// Runs until the next alien has come and started; given a point, stands it still there, upright.
	static EnemyBehaviour NextAlien(Vector3? at = null)
	{
		EnemyBehaviour alien;
		// The negation uses Object's bool conversion, so a missing or destroyed alien keeps the
		// loop going one frame at a time. The extra frame after it lets the Engine run the new
		// alien's Awake and Start.
		while (!(alien = GameObject.Find("Aliens")?.GetComponentInChildren<EnemyBehaviour>()))
			Run(1);
		Run(1);
		if (at is Vector3 point)
		{
			alien.speedMul = 0;
			alien.transform.position = point;
			alien.transform.rotation = Helpers.shortestArcQuat(new Vector3(0, 1, 0), point.normalized);
		}
		return alien;
	}

	static Rect[] Drawn(string text) => Engine.drawn.Where(d => d.text == text).Select(d => d.rect).ToArray();
	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"{actual} is not {expected}");

	[Fact]
	public void HelpersTurnOneVectorOntoAnotherAndBuildABasis()
	{
		Vector3 v0 = new Vector3(1, 2, 3).normalized, v1 = new Vector3(-2, 0.5f, 1).normalized;
		// shortestArcQuat must carry v0 onto v1. The loop below covers opposite vectors, whose
		// cross product is zero.
		Near(v1, Helpers.shortestArcQuat(v0, v1) * v0);
		foreach (Vector3 u in new[] { new Vector3(0, 1, 0), new Vector3(0, 0.6f, -0.8f) })
			Near(-u, Helpers.shortestArcQuat(u, -u) * u);
		foreach (Vector3 n in new[] { v0, new Vector3(0, 0.6f, -0.8f) })
		{
			Helpers.planeSpace1(n, out Vector3 p, out Vector3 q);
			Assert.Equal(1, p.magnitude, 4);
			Assert.Equal(1, q.magnitude, 4);
			Assert.Equal(0, Vector3.Dot(p, n), 4);
			Assert.Equal(0, Vector3.Dot(q, n), 4);
			Assert.Equal(0, Vector3.Dot(p, q), 4);
		}
	}

	[Fact]
	public void TitleShowsTheStoryAndStartBeginsPlay()
	{
		Main main = Scene.Load();
		Assert.Contains(Engine.drawn, d => d.text.StartsWith("Two astronauts, one laser"));
		Assert.Single(Drawn("START"));
		Click(start);
		Assert.Equal(1, main.state);
		Run(1);
		Assert.Empty(Drawn("START"));
	}

	[Fact]
	public void StarSwapsTheViewsInEveryStateAndTheBarsFollow()
	{
		Main main = Scene.Load();
		foreach (int state in new[] { 0, 1, 2 })
		{
			main.state = state;
			Click(star);
			Assert.Equal(new Rect(0, 0.5f, 1, 0.5f), main.cam1.rect);
			Assert.Equal(new Rect(0, 0, 1, 0.5f), main.cam2.rect);
			// The bars' rects depend only on the view split, and in state 2 no bar is drawn at
			// all.
			Assert.Equal(state == 2 ? new Rect[0] : new[] { new Rect(300, 20, 200, 20), new Rect(300, 320, 200, 20) }, Drawn("health"));
			Click(star);
			Assert.Equal(new Rect(0, 0, 0.5f, 1), main.cam1.rect);
			Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), main.cam2.rect);
			Assert.Equal(state == 2 ? new Rect[0] : new[] { new Rect(150, 20, 100, 20), new Rect(550, 20, 100, 20) }, Drawn("health"));
		}
	}

	[Fact]
	public void BarsFollowEnergyAndTheScoreShowsThePoints()
	{
		Main main = Scene.Load();
		Click(start);
		main.players[0].energy = 25;
		main.players[1].energy = -5;
		main.points = 123;
		Run(1);
		// Bar widths follow energy: 25 gives 50 of 100 pixels, so 50 energy fills a bar. An energy
		// of -5 gives a width of 0, not a negative one.
		Assert.Equal(new[] { new Rect(150, 20, 50, 20), new Rect(550, 20, 0, 20) }, Drawn("health"));
		Assert.Single(Drawn("Score: 123"));
	}

	[Fact]
	public void PlayersWalkAndTurnOnTheMoonsSurface()
	{
		Main main = Scene.Load();
		Transform a = main.players[0].transform, b = main.players[1].transform;
		Click(start);
		Vector3 a0 = a.position, b0 = b.position, forward = a.forward;
		Run(25, KeyCode.W);
		// 25 frames at the fixed 0.02 s are half a second of walking. Player B, who moves on the
		// arrow keys, must stay put.
		Assert.InRange(Vector3.Distance(a0, a.position), 0.8f, 1.0f);
		Near(b0, b.position);
		Run(10, KeyCode.D);
		Assert.InRange(Vector3.Angle(forward, a.forward), 35, 45);
		Assert.True(Vector3.Dot(a.forward - forward, new Vector3(1, 0, 0)) > 0);
		a0 = a.position;
		Run(25, KeyCode.UpArrow);
		Near(a0, a.position);
		Assert.InRange(Vector3.Distance(b0, b.position), 0.8f, 1.0f);
		// Walking keeps both players on the sphere of radius 20 that they start on.
		Assert.Equal(20, a.position.magnitude, 3);
		Assert.Equal(20, b.position.magnitude, 3);
		// A player with no Animation in its children walks as well.
		PlayerBehaviour c = new GameObject { name = "Player C" }.AddComponent<PlayerBehaviour>();
		c.gameObject.AddComponent<Rigidbody>();
		c.transform.position = new Vector3(0, 0, 20);
		c.transform.rotation = Helpers.shortestArcQuat(new Vector3(0, 1, 0), new Vector3(0, 0, 1));
		Run(25, KeyCode.W);
		Assert.InRange(Vector3.Distance(new Vector3(0, 0, 20), c.transform.position), 0.8f, 1.0f);
	}

	[Fact]
	public void EscapeEndsTheLoop()
	{
		Scene.Load();
		Run(1, KeyCode.Escape);
		Assert.False(Engine.running);
	}

	[Fact]
	public void AliensComeFromTheFarSideAndWalkTowardsTheirTarget()
	{
		Scene.Load();
		Click(start);
		EnemyBehaviour alien = NextAlien();
		Transform t = alien.transform, target = alien.target.transform;
		Assert.True(t.gameObject.active);
		// An angle of 170 to 180 degrees between the two positions puts the alien on the far side
		// of the moon.
		Assert.InRange(Vector3.Angle(t.position, target.position), 170, 180);
		float angle = Vector3.Angle(t.position, target.position), size = t.localScale.x;
		Run(50);
		Assert.True(Vector3.Angle(t.position, target.position) < angle - 20);
		Assert.Equal(20, t.position.magnitude, 2);
		Assert.True(t.localScale.x > size);
		alien.energy = 0.25f;
		Run(1);
		Assert.Equal(new Color(0.75f, 0.25f, 0), alien.GetComponent<Renderer>().materials[2].color);
	}

	[Fact]
	public void LaserBurnsAnAlienBetweenThePlayersWithinMaxDistance()
	{
		Main main = Scene.Load();
		Click(start);
		EnemyBehaviour alien = NextAlien(new Vector3(0, 20, 0));
		// A scale of 0.8 shrinks the alien's sphere from radius 1 to 0.8, because the Engine
		// multiplies the radius by localScale.x.
		alien.transform.localScale = Vector3.one * 0.8f;
		main.maxDistance = 2;
		Run(1);
		Assert.False(main.GetComponent<LineRenderer>().enabled);
		Assert.Equal(1, alien.energy);
		main.maxDistance = 10;
		Run(1);
		Assert.Equal(0.825f, alien.energy, 3);
		Assert.Equal(17, main.points);
		Run(5);
		// This == is Object's operator, under which a destroyed object equals null; Assert.Null
		// would test the bare reference instead.
		Assert.True(alien == null);
		Near(new Vector3(0, 20.5f, 0), GameObject.Find("pe_die(Clone)").transform.position);
	}

	[Fact]
	public void ContactCostsThePlayerAndBelowZeroEndsTheGame()
	{
		Main main = Scene.Load();
		PlayerBehaviour a = main.players[0], b = main.players[1];
		Click(start);
		a.energy = 1;
		// Placed at Player A's centre, the alien's trigger sphere overlaps A's, so the next frame
		// raises OnTriggerEnter on both objects.
		EnemyBehaviour alien = NextAlien(a.transform.position);
		Run(1);
		Assert.Equal(0, a.energy);
		Assert.True(alien == null);
		Assert.NotNull(GameObject.Find("pe_kill(Clone)"));
		Assert.Equal(1, main.state);
		b.energy = 0.5f;
		main.points = 42;
		NextAlien(b.transform.position);
		Run(1);
		Assert.Equal(2, main.state);
		Assert.False(b.GetComponent<Renderer>().enabled);
		Assert.Contains(Engine.drawn, d => d.text.StartsWith("Player A survived - thanks to his partner, Player B! Together you scored 42 "));
		// The end text is rebuilt every frame from the current energies, so swapping them swaps
		// which player is named the survivor.
		a.energy = -1;
		b.energy = 1;
		Run(1);
		Assert.Contains(Engine.drawn, d => d.text.StartsWith("Player B survived - thanks to his partner, Player A!"));
	}

	[Fact]
	public void TryAgainRestoresThePlayersAndPlaysAgain()
	{
		Main main = Scene.Load();
		PlayerBehaviour a = main.players[0];
		Click(start);
		EnemyBehaviour alien = NextAlien();
		a.energy = -1;
		// Game over is forced here by setting the state, not by a contact.
		main.state = 2;
		Run(1);
		Assert.False(a.GetComponent<Renderer>().enabled);
		// In state 2 the same point falls on the try-again button.
		Click(start);
		Run(1);
		Assert.Equal(1, main.state);
		Assert.Equal(0, main.points);
		Assert.All(main.players, p => Assert.Equal(50, p.energy));
		Assert.True(alien == null && !GameObject.Find("Aliens"));
		Assert.True(a.GetComponent<Renderer>().enabled && main.GetComponent<LineRenderer>().enabled);
	}
}
