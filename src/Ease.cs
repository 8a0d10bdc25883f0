/*
 * Provides easing curves in two forms. The static Ease.In overloads apply a fixed curve chosen by
 * EaseType and keep the input's sign. Easer subclasses carry input and output ranges and map a
 * value by normalizing it, applying their Ease curve, then rescaling. The vector overloads apply
 * the same curve to each component independently.
 */
using UnityEngine;

public enum EaseType
{
	Circular, Quadratic, Cubic, Sine
}

public static class Ease
{
	public static float In( float t, EaseType ease = EaseType.Circular )
	{
		// Each curve is multiplied by sig, so negative inputs mirror the positive curve: Quadratic
		// with t = -0.5 gives 0.25 * -1 = -0.25.
		int sig = (t >= 0)? 1 : -1;

		float r = t;
		switch( ease )
		{
		case EaseType.Quadratic:
			r = t * t;
			break;
		case EaseType.Cubic:
			r = Mathf.Abs( t * t * t );
			break;
		case EaseType.Circular:
			r = (1.0f - Mathf.Cos( t * Mathf.PI * 0.5f));
			break;
		case EaseType.Sine:
		default:
			// Evaluates to 1 - sqrt(1 - t*t), which is real only for t in -1..1; larger magnitudes
			// give NaN.
			r = (Mathf.Sqrt(1 - t*t) - 1f) * -1;
			break;
		}
		return r * sig;
	}

	public static float In( float t, float in_min, float in_max, float out_min, float out_max, Easer easer )
	{
		// Uses only the given ranges, not the easer's own: t = 5 over 0..10 into 0..100 with
		// Quadratic gives 0.5, then 0.25, then 25.
		t = (t - in_min) / (in_max - in_min);
		t = easer.Ease( t ) * (out_max - out_min) + out_min;

		return t;
	}

	public static float In( float t, Easer easer )
	{
		return easer.Map( t );
	}

	public static Vector2 In( Vector2 v, Easer easer )
	{
		v = new Vector2( easer.Map( v.x ), easer.Map( v.y ) );
		return v;
	}

	public static Vector3 In( Vector3 v, Easer easer )
	{
		v = new Vector3( easer.Map( v.x ), easer.Map( v.y ), easer.Map( v.z ) );
		return v;
	}

	public static Vector2 In( Vector2 v, EaseType ease = EaseType.Circular )
	{
		v.x = In( v.x, ease );
		v.y = In( v.y, ease );

		return v;
	}

	public static Vector3 In( Vector3 v, EaseType ease = EaseType.Circular )
	{
		v.x = In( v.x, ease );
		v.y = In( v.y, ease );
		v.z = In( v.z, ease );

		return v;
	}
}

public abstract class Easer
{
	/// <summary>
	/// Set by MapZeroOne and read by Map afterwards, so Map relies on MapZeroOne running first
	/// within the same call.
	/// </summary>
	int sig = 1;

	public abstract float Ease( float t );

	float in_min;
	float in_max;
	float out_min;
	float out_max;

	public Easer ( float in_min, float in_max, float out_min, float out_max )
	{
		this.in_min = in_min;
		this.in_max = in_max;
		this.out_min = out_min;
		this.out_max = out_max;
	}

	/// <summary>
	/// This overload takes the input range as 0..1.
	/// </summary>
	public Easer ( float out_min, float out_max )
	{
		this.in_min = 0f;
		this.in_max = 1f;
		this.out_min = out_min;
		this.out_max = out_max;
	}

	public float MapZeroOne( float t )
	{
		// Below in_min the normalized value is negated to positive, and Map later negates the
		// final result: Quadratic(0, 10) with t = -0.5 yields 0.5, 0.25, 2.5, then -2.5.
		sig = (t < in_min)? -1 : 1;
		return t = (t-in_min) / (in_max-in_min) * sig;
	}

	public float MapOut( float t )
	{
		return t * (out_max-out_min) + out_min;
	}

	public float Map( float t )
	{
		return MapOut(this.Ease(MapZeroOne( t ))) * sig;
	}

	public class Quadratic : Easer
	{
		public Quadratic ( float in_min, float in_max, float out_min, float out_max ) : base( in_min, in_max, out_min, out_max ){}
		public Quadratic ( float out_min, float out_max ) : base( out_min, out_max ){}
		
		public override float Ease( float t )
		{
			return t * t;
		}
	}

	public class Sine : Easer
	{
		public Sine ( float in_min, float in_max, float out_min, float out_max ) : base( in_min, in_max, out_min, out_max ){}
		public Sine ( float out_min, float out_max ) : base( out_min, out_max ){}
		
		public override float Ease( float t )
		{
			return (Mathf.Sqrt(1 - t*t) - 1f) * -1;
		}
	}

	public class Circular : Easer
	{
		public Circular ( float in_min, float in_max, float out_min, float out_max ) : base( in_min, in_max, out_min, out_max ){}
		public Circular ( float out_min, float out_max ) : base( out_min, out_max ){}
		
		public override float Ease( float t )
		{
			return 1.0f - Mathf.Cos( t * Mathf.PI * 0.5f);
		}
	}
}
