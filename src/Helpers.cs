/*
 * Static vector helpers for the surface-walking code. shortestArcQuat builds the rotation that
 * turns one unit vector onto another. For nearly opposite vectors it falls back to
 * planeSpace1Light to get a perpendicular axis.
 */
using System;
using UnityEngine;

public class Helpers : MonoBehaviour {
	
	public static float Distance2D( Vector3 _a, Vector3 _b)
	{
		// Gives b the y of a, so only x and z count: (0,0,0) to (3,5,4) gives 5.
		Vector3 b = new Vector3(_b.x, _a.y, _b.z);
		return Vector3.Distance(_a, b);
	}
	
	public static Renderer GetRenderer( GameObject _go )
	{
		return _go.GetComponentInChildren<Renderer>();
	}
	
	public static void planeSpace1(Vector3 n, out Vector3 p, out Vector3 q)
	{
		float a, k;
		// 0.70710678 is 1/√2. For a unit n, the branch picks the plane where a is at least 0.5, so
		// the 1/√a step stays stable.
		if (Math.Abs(n.z) > 0.70710678f)
		{
			// choose p in y-z plane
			a = n.y*n.y + n.z*n.z;
			k = 1.0f/Mathf.Sqrt(a);
			p.x = 0;
			p.y = -n.z*k;
			p.z = n.y*k;
			// set q = n x p
			q.x = a*k;
			q.y = -n.x*p.z;
			q.z = n.x*p.y;
		}
		else
		{
			// choose p in x-y plane
			a = n.x*n.x + n.y*n.y;
			k = 1.0f/Mathf.Sqrt(a);
			p.x = -n.y*k;
			p.y = n.x*k;
			p.z = 0;
			// set q = n x p
			q.x = -n.z*p.y;
			q.y = n.z*p.x;
			q.z = a*k;
		}
	}

	private static void planeSpace1Light(Vector3 n, out Vector3 p)
	{
		float a, k;

		if (Math.Abs(n.z) > 0.70710678f)
		{
			// choose p in y-z plane
			a = n.y*n.y + n.z*n.z;
			k = 1.0f/Mathf.Sqrt(a);
			p.x = 0;
			p.y = -n.z*k;
			p.z = n.y*k;
		}
		else
		{
			// choose p in x-y plane
			a = n.x*n.x + n.y*n.y;
			k = 1.0f/Mathf.Sqrt(a);
			p.x = -n.y*k;
			p.y = n.x*k;
			p.z = 0;
		}
	}
	
	public static Quaternion shortestArcQuat(Vector3 v0, Vector3 v1)
	{
		Vector3 c = Vector3.Cross(v0,v1);
		float d = Vector3.Dot(v0,v1);
		
		// The cross product is almost zero here, so a 180° turn about any perpendicular axis is
		// returned.
		if (d < -0.9999999f)
		{
			Vector3 axis;
			Helpers.planeSpace1Light(v0,out axis);
			return new Quaternion(axis.x, axis.y, axis.z, 0);
		}
		// For unit inputs, s = 2cos(θ/2), and c/s has length sin(θ/2). For (1,0,0) to (0,1,0),
		// this gives (0,0,0.707,0.707), a 90° turn about z.
		float s = Mathf.Sqrt((1+d)*2);
		float invs = 1 / s;
		return new Quaternion(
			c.x * invs,
			c.y * invs,
			c.z * invs,
			s * 0.5f
			);
	}
}
