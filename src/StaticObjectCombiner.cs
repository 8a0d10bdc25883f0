/*
 * Holds mesh and bounds helpers: a method that fills a given mesh with transformed copies of one
 * mesh, a min-max box type, and a singleton that measures the world box and center enclosing every
 * renderer under a GameObject.
 */
using System;
using UnityEngine;

public class StaticObjectCombiner
{
	public StaticObjectCombiner()
	{
	}

	public static void Combine( GameObject parent )
	{
	}

	////////////////////////
	private void CombineObjects( ref Matrix4x4[] aTrans , ref Mesh mesh , ref Mesh combined_mesh )
	{
		// Writes into the caller's mesh instead of returning a new one, one copy per matrix.
		CombineInstance[] combine = new CombineInstance[aTrans.Length];
		for ( int i = 0 ; i < aTrans.Length ; ++i )
		{
			combine[i].mesh			= mesh;
			combine[i].transform	= aTrans[i];
		}
		combined_mesh.CombineMeshes( combine );
	}
}


#region WbDimension
public class WbDimension
{
	public Vector3 min, max;

	public WbDimension(Vector3 min, Vector3 max)
	{
		this.min = min;
		this.max = max;
	}
}
#endregion


#region Wb3DCalculations
internal sealed class Wb3DCalculations {
	private	Wb3DCalculations() {}
	public static readonly Wb3DCalculations Instance = new Wb3DCalculations();

	public Vector3 calculateObjectCenter( GameObject go )
	{
		WbDimension dim = calculateDimensions( go );
		// Midpoint of the box: min (0,0,0) and max (2,4,6) give (1,2,3).
		return new Vector3( dim.max.x + dim.min.x , dim.max.y + dim.min.y , dim.max.z + dim.min.z )*0.5f;
	}
	public Vector3 calculateObjectCenter( WbDimension dim )
	{
		return new Vector3( dim.max.x + dim.min.x , dim.max.y + dim.min.y , dim.max.z + dim.min.z )*0.5f;
	}

	public WbDimension calculateDimensions( GameObject go )
	{
		// Starting from infinities, a GameObject with no renderers gives min +Infinity and max
		// -Infinity, and the center of that box is NaN.
		float mnx	= Mathf.Infinity , mny	= Mathf.Infinity, mnz	= Mathf.Infinity;
		float mxx	=-Mathf.Infinity , mxy	=-Mathf.Infinity, mxz	=-Mathf.Infinity;

		Renderer[] rAry = go.GetComponentsInChildren<Renderer>();
		foreach ( Renderer r in rAry )
		{
			mnx		= Mathf.Min( mnx , r.bounds.min.x );
			mny		= Mathf.Min( mny , r.bounds.min.y );
			mnz		= Mathf.Min( mnz , r.bounds.min.z );
			mxx		= Mathf.Max( mxx , r.bounds.max.x );
			mxy		= Mathf.Max( mxy , r.bounds.max.y );
			mxz		= Mathf.Max( mxz , r.bounds.max.z );
		}

		return new WbDimension( new Vector3( mnx,mny,mnz ) , new Vector3( mxx,mxy,mxz ) );
	}

	public Vector3 minimum( Vector3 v1, Vector3 v2 )
	{
		// Component-wise, so the result can mix axes from both vectors: (1,5,0) and (3,2,4) give
		// (1,2,0).
		return new Vector3( Math.Min( v1.x, v2.x ), Math.Min( v1.y, v2.y ), Math.Min( v1.z, v2.z ) );
	}
	public Vector3 maximum( Vector3 v1, Vector3 v2 )
	{
		return new Vector3( Math.Max( v1.x, v2.x ), Math.Max( v1.y, v2.y ), Math.Max( v1.z, v2.z ) );
	}

}
#endregion
