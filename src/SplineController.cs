using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Catmull-Rom spline through key points (world positions), sampled at a fixed number of
/// positions. GuidingTour hangs it on a tour's first marker, then draws and measures the tour
/// along getSplinePositions.
/// </summary>
public class SplineController : MonoBehaviour
{
	/// <summary>
	/// Whether something starts moving along the spline by itself; nothing here does.
	/// </summary>
	public bool AutoStart = true;

	/// <summary>
	/// Closes the spline into a loop from the last key point back to the first.
	/// </summary>
	public bool AutoClose = true;

	private List<Vector3> mKeys = new List<Vector3>();
	private int mResolution = 2;

	/// <summary>
	/// resolution is the number of positions getSplinePositions returns (at least 2). The name,
	/// root and colour are those of the drawn tour; GuidingTour draws it.
	/// </summary>
	public void init(string name, GameObject root, Color color, int resolution)
	{
		mKeys.Clear();
		mResolution = resolution < 2 ? 2 : resolution;
	}

	/// <summary>
	/// Appends key points the spline passes through, in order.
	/// </summary>
	public void addTransforms(Vector3[] points)
	{
		mKeys.AddRange(points);
	}

	/// <summary>
	/// Evenly spaced in the spline's parameter, from the first key point to the last (or back to
	/// the first when closed). Fewer than two key points are returned as they are.
	/// </summary>
	public void getSplinePositions(out Vector3[] positions)
	{
		int n = mKeys.Count;
		if (n < 2)
		{
			positions = mKeys.ToArray();
			return;
		}

		int segments = AutoClose ? n : n - 1;
		positions = new Vector3[mResolution];
		for (int k = 0; k < mResolution; k++)
		{
			float t = (float)k * segments / (mResolution - 1);
			int seg = (int)t;
			if (seg > segments - 1)
			{
				seg = segments - 1;
			}
			positions[k] = CatmullRom(Key(seg - 1), Key(seg), Key(seg + 1), Key(seg + 2), t - seg);
		}
	}

	// Key point i; an open spline repeats its end points, a closed one wraps around.
	private Vector3 Key(int i)
	{
		int n = mKeys.Count;
		if (AutoClose)
		{
			return mKeys[((i % n) + n) % n];
		}
		return mKeys[i < 0 ? 0 : (i >= n ? n - 1 : i)];
	}

	// The uniform Catmull-Rom segment from p1 (u = 0) to p2 (u = 1).
	private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
	{
		float u2 = u * u;
		float u3 = u2 * u;
		return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
	}
}
