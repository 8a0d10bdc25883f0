/*
 * Event payload with a camera's absolute position, zoom and Euler rotation, plus the position and
 * zoom change for one update.
 */
using UnityEngine;

public class CamUpdateEventArgs : System.EventArgs
{
	public Vector3 pos;
	public float zoom;
	public Vector3 rotEuler;
	public Vector3 deltaPos;
	public float deltaZoom;

	public CamUpdateEventArgs (Vector3 pos, float zoom, Vector3 rotEuler, Vector3 deltaPos, float deltaZoom)
	{
		this.pos = pos;
		this.zoom = zoom;
		this.rotEuler = rotEuler;
		this.deltaPos = deltaPos;
		this.deltaZoom = deltaZoom;
	}
}
