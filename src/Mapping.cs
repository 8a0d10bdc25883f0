/*
 * Linearly rescales values from one range into another, either through the static Map or through
 * Mapper and Mapper2D. Mapper and Mapper2D store their ranges, and Mapper2D maps each axis
 * independently.
 */
using UnityEngine;

public class Mapping
{
	public static float Map(float value, float in_min, float in_max, float out_min, float out_max)
	{
		// Not clamped: value 5 over 0..10 into 0..100 gives 50, and 15 gives 150; equal in_min and
		// in_max divide by zero, giving Infinity or NaN.
		return (value - in_min) * (out_max-out_min)/(in_max-in_min)+out_min;
	}

	public class Mapper
	{
		public float in_min;
		public float in_max;
		public float out_min;
		public float out_max;

		public Mapper(float in_min, float in_max, float out_min, float out_max)
		{
			this.in_min = in_min;
			this.in_max = in_max;
			this.out_min = out_min;
			this.out_max = out_max;
		}

		public float Map( float value )
		{
			return Mapping.Map( value, in_min, in_max, out_min, out_max );
		}
	}
	public class Mapper2D
	{
		public Vector2 in_min;
		public Vector2 in_max;
		public Vector2 out_min;
		public Vector2 out_max;
		
		public Mapper2D(Vector2 in_min, Vector2 in_max, Vector2 out_min, Vector2 out_max)
		{
			this.in_min = in_min;
			this.in_max = in_max;
			this.out_min = out_min;
			this.out_max = out_max;
		}
		
		public Vector2 Map( Vector2 point )
		{
			return new Vector2(Mapping.Map( point.x, in_min.x, in_max.x, out_min.x, out_max.x ),
			                   Mapping.Map( point.y, in_min.y, in_max.y, out_min.y, out_max.y ));
		}
	}
}
