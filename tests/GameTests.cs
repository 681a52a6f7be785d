using System.Linq;
using UnityEngine;
using Xunit;

// Each test loads the example's scene and drives the engine stand-in's loop, as the example does.
public class GameTests
{
	static readonly (float, float) start = (400, 570), star = (400, 300);

	static void Run(int frames, params KeyCode[] keys)
	{
		for (int i = 0; i < frames; i++)
			Engine.Frame(keys);
	}

	static void Click((float, float) point) => Engine.Frame(new KeyCode[0], point);
	static Rect[] Drawn(string text) => Engine.drawn.Where(d => d.text == text).Select(d => d.rect).ToArray();
	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"{actual} is not {expected}");

	[Fact]
	public void HelpersTurnOneVectorOntoAnotherAndBuildABasis()
	{
		Vector3 v0 = new Vector3(1, 2, 3).normalized, v1 = new Vector3(-2, 0.5f, 1).normalized;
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
		Assert.InRange(Vector3.Distance(a0, a.position), 0.8f, 1.0f);
		Near(b0, b.position);
		Run(10, KeyCode.D);
		Assert.InRange(Vector3.Angle(forward, a.forward), 35, 45);
		Assert.True(Vector3.Dot(a.forward - forward, new Vector3(1, 0, 0)) > 0);
		a0 = a.position;
		Run(25, KeyCode.UpArrow);
		Near(a0, a.position);
		Assert.InRange(Vector3.Distance(b0, b.position), 0.8f, 1.0f);
		Assert.Equal(20, a.position.magnitude, 3);
		Assert.Equal(20, b.position.magnitude, 3);
	}

	[Fact]
	public void EscapeEndsTheLoop()
	{
		Scene.Load();
		Run(1, KeyCode.Escape);
		Assert.False(Engine.running);
	}
}
