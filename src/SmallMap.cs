/*
 * Draws a minimap quad in front of divingController and, each LateUpdate, rewrites its four UVs so
 * a 1024-unit world texture scrolls and turns with the controller's position and heading.
 */
using UnityEngine;

public class SmallMap : MonoBehaviour {
	
	public Transform divingController;
	public float X;
	public float Y;
	public float W;
	public float H;
	
	float mAspect = 1.0f;
	
	/// <summary>
	/// Turns quad size into UV half-extents, so an H of 1 reaches a third of the texture above and
	/// below the centre.
	/// </summary>
	private static float ISCALE = 0.33333334f;
	
	float mSX;
	float mSY;
	
	Mesh mQuad;
	
	public void Start(){
	MeshFilter meshF = gameObject.GetComponent<MeshFilter>();
	mQuad = meshF.mesh;
	
	Debug.Log("QUAD: "+mQuad);
	
	
	mAspect = (float)Screen.width / Screen.height;
	mSX = mAspect * W * ISCALE;
	mSY = H * ISCALE;
	
	transform.localScale = new Vector3(mAspect * W, H, 0);
	
	renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
	
	}
	
	public void LateUpdate() {
		Vector3 scale = CreateRiffStaticObjects.GetLossyScale();
		
		Vector3 p = divingController.transform.position;
		
		Vector3 right = divingController.transform.right;
		Vector3 up = divingController.transform.up;
		Vector3 forward = divingController.transform.forward;
		
		transform.position = p + right * X*mAspect + up * Y + forward;
		transform.forward = forward;
		
		float x = p.x;
		float z = p.z;
		
		// World x and z map to UV as (512 - x) / 1024, e.g. x = 0 gives 0.5 and x = 512 gives 0.
		Vector2 uvc = new Vector2((-x+0.5f*1024)/1024,(-z+0.5f*1024)/1024);
	
		float a = divingController.transform.eulerAngles.y + 180;
		float c = Mathf.Cos(Mathf.Deg2Rad*(a));
		float s = Mathf.Sin(Mathf.Deg2Rad*(a));
		
		Vector2 ux = new Vector2(c * mSX,-s*mSX);
		Vector2 uy = new Vector2(s * mSY,c* mSY);
		
		Vector2[] uvs = mQuad.uv;
		
		uvs[0] = uvc - ux - uy;
		uvs[1] = uvc + ux + uy;
		uvs[2] = uvc + ux - uy;
		uvs[3] = uvc - ux + uy;
		
		mQuad.uv = uvs;
		
		
		
		
		
	}
}
