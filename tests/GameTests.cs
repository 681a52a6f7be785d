using UnityEngine;
using Xunit;

public class GameTests
{
	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"{actual} is not {expected}");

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
}
