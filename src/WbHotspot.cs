/*
 * Turns a hotspot marker to face away from the diving camera each frame and, closer than
 * transitionDistance, scales it so it spans a fixed share of the screen; farther away it keeps its
 * starting scale. Start caches the controller, its camera and the starting scale, and adds a
 * trigger box collider on the hotspot layer if none exists.
 */
using UnityEngine;


public class WbHotspot : MonoBehaviour {


	private WbDivingController m_wbDivingController = null;
	private Transform m_divinbControllerTransform = null;
	private Camera m_divingControllerCamera = null;

	private Transform m_thisTransform = null;
	private Vector3 m_defaultScale = Vector3.zero;
	
	public int hotspotNumber;
	public bool billboardObject;
	public bool customHotspot;
	private bool _isRot		= false;

	private float _size = 1.0f;
	public void Start () {
		m_wbDivingController = Object.FindObjectOfType<WbDivingController> ();
		m_divinbControllerTransform = m_wbDivingController.transform;
		m_divingControllerCamera = m_wbDivingController.GetComponent <Camera>();

		m_thisTransform = transform;

		m_defaultScale = m_thisTransform.localScale;

		// The layer is set only when the collider is added here; objects with their own
		// BoxCollider keep their layer.
		if ( ( base.gameObject.GetComponent <BoxCollider>()) == null ) {

			BoxCollider collider = base.gameObject.AddComponent<BoxCollider>();

			collider.isTrigger = true;

			base.gameObject.layer = LayerMask.NameToLayer ( Overview.STR_LAYER_HOTSPOT_LAYER );

		}

		_size *= base.gameObject.transform.localScale.magnitude;
		base.gameObject.transform.localRotation = Quaternion.identity;
	}

	public static float innerProduct(Vector3 v, Vector3 w) {
		return (v.x * w.x + v.y * w.y + v.z * w.z);
	}

	private const float transitionDistance = 26.41f;

	public void Update() {
		Vector3 dist = m_thisTransform.position - m_divinbControllerTransform.position;
		float distMag = dist.magnitude;
		
		m_thisTransform.up = Vector3.up;
		// Points from the camera toward the hotspot, so the marker faces away from the viewer.
		m_thisTransform.forward = (m_thisTransform.position - m_divinbControllerTransform.position).normalized;
		
		if ( distMag < transitionDistance ) {
			Vector3 clipSpace = m_thisTransform.position;
			
			Vector3 viewportPoint = m_divingControllerCamera.WorldToScreenPoint ( clipSpace );
			
			// Half the screen height, shifted horizontally toward the screen center so the sample
			// point stays on screen.
			Vector3 shiftOffset = new Vector3 ( Screen.height * 0.5f, 0.0f, 0.0f );
			
			if ( viewportPoint.x > Screen.width / 2f ) {
				shiftOffset = shiftOffset * -1;
			}
			
			Vector3 sidePoint = viewportPoint + shiftOffset;
			
			Ray ray = m_divingControllerCamera.ScreenPointToRay ( new Vector3 ( sidePoint.x, sidePoint.y, 1 ) );
			
			Vector3 rayDirection = ray.direction.normalized;
			
			// Project position of object to camera axis
			Vector3 distPoint = m_thisTransform.position - ray.origin;
			// adj is the distance from the ray origin to the plane that passes through the hotspot
			// and faces the camera.
			Vector3 proj = Vector3.Project ( distPoint, m_thisTransform.forward );
			float adj = proj.magnitude;
			
			Vector3 proj2 = Vector3.Project ( rayDirection, proj.normalized );
			
			float op = proj2.magnitude;
			
			// Calculate length of oposing cathetus
			float hyp = ( rayDirection.magnitude / op ) * adj;
			
			// Position of new point across the screen
			Vector3 newPoint = ray.origin + rayDirection * hyp;
			
			Vector3 difVect = newPoint - clipSpace;
			
			// difVect is the world length that half the screen height covers at the hotspot's
			// depth; dividing it by half the default x scale makes the marker's half-width match
			// that length.
			float scale = difVect.magnitude / (m_defaultScale.x / 2.0f);
			
			m_thisTransform.localScale = new Vector3 ( scale, scale, scale );
		}
		else {
			m_thisTransform.localScale = m_defaultScale;
		}

	}
}
