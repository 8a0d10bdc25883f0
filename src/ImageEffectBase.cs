using UnityEngine;
 
[RequireComponent (typeof(Camera))]
[AddComponentMenu("")]
public class ImageEffectBase : MonoBehaviour {
public Shader shader;
	
	// Creates a private material used to the effect
	private Material m_Material;

	/// <summary>
	/// Turning enabled off here also stops OnRenderImage in subclasses, so an unsupported shader is
	/// never used.
	/// </summary>
	protected void Start () 
	{
		// Disable if we don't support image effects
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}
		
        // Disable the image effect if the shader can't
        // run on the users graphics card
		if (!shader || !shader.isSupported)
			enabled = false;
	}
	
    protected Material material {
		get {
			// A destroyed material compares equal to null, so re-enabling the effect builds a
			// fresh one.
			if (m_Material == null) {
				m_Material = new Material (shader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}

	
	protected void OnDisable () {
		if (m_Material) {
			DestroyImmediate (m_Material);
		}
	}
}
