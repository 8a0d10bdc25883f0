/*
 * Scrolls the water material's main and bump textures over time and passes fog colour,
 * transparency and water end to its shader each frame. The last started instance is stored
 * statically so SetEndAndTransparency can change those values; before any Start runs, the call
 * does nothing.
 */
using UnityEngine;

public class WaterMobile : MonoBehaviour
{
	
	public float SpeedX;
	public float SpeedY;
	public float SpeedBumpX;
	public float SpeedBumpY;
	
	public float Transparency = 0.9f;
	
	public float  WaterEnd = 100.0f;
	
	public static WaterMobile mInst;
	
	// Use this for initialization
	void Start ()
	{
		mInst = this;
	}

	public static void SetEndAndTransparency(float water_end, float trans)
	{
		if(mInst)
		{
			mInst.WaterEnd = water_end;
			mInst.Transparency = trans;
		}
	}

	// Update is called once per frame
	void Update () {
		float t = Time.time;
		if(renderer)
		{
			// Offsets grow with Time.time, e.g. SpeedX 0.1 at t=5 gives 0.5. The renderer.material
			// calls use this renderer's own copy, while sharedMaterial changes reach every object
			// sharing the material.
			renderer.material.SetTextureOffset( "_BumpMap", new Vector2( SpeedBumpX * t, SpeedBumpY  * t  ) );       
			renderer.material.SetTextureOffset( "_MainTex", new Vector2( SpeedX * t, SpeedY * t ) );
			renderer.sharedMaterial.SetColor("_FogColor", RenderSettings.fogColor);
			renderer.sharedMaterial.SetFloat("_Trans", Transparency);
			renderer.sharedMaterial.SetFloat("_WaterEnd",WaterEnd);
		}
	}
}
