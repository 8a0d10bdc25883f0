using UnityEngine;

/// <summary>
/// Keeps this object pinned to a screen corner of its parent camera each frame and turned toward
/// the "truenorth" arrow in the loaded scene; a click on it notifies all registered listeners.
/// </summary>
public class CompassController : MonoBehaviour 
{
	//Set in inspector
	public GameObject goCamera;
	
	public enum AnkerType {LEFT = 0, RIGHT = 1}
	public AnkerType m_ankerType = AnkerType.RIGHT;
	public float m_xOffset = 0.15f;
	public float m_yOffset = 0.5f;
	
	//Who should listen when the user clicks the north arrow?
	public delegate void OnNorthArrowClicked();
	/// <summary>
	/// Static, so listeners outlive any single compass instance; remove a listener when its owner
	/// is destroyed or it is still called.
	/// </summary>
	public static OnNorthArrowClicked _onNorthArrowClicked;
	public static void AddOnNorthArrowClickedListener(OnNorthArrowClicked listener)
	{
		_onNorthArrowClicked += listener;
	}
	
	public static void RemoveOnNorthArrowClickedListener(OnNorthArrowClicked listener)
	{
		_onNorthArrowClicked -= listener;
	}
	
	//Broadcasts a message to all listeners registered
	//in the "listener" list.
	void OnNorthArrow() 
	{
		// Null when nobody is registered, so invoking without this check would throw.
		if (_onNorthArrowClicked != null)
			_onNorthArrowClicked();
	}
	
	//----------------------------------
	//Below is the north arrow logic
	//----------------------------------
	
	private GameObject TrueNorthParent = null;
	private GameObject TrueNorthArrow = null;
	
	//Need for transforming screen coordinates to
	//world coordinates
	private Camera m_compassCamera = null;
	
	private void Awake()
	{
		// Requires this object to sit directly under a Camera; otherwise Update throws on the
		// first frame.
		m_compassCamera = transform.parent.GetComponent<Camera>();
	}
	
	void Update()
	{
		//Need to update position since camera is a moving UI element
		if (m_ankerType == AnkerType.LEFT)
		{
			// The x offset is scaled by screen height, not width, so the horizontal margin tracks
			// the vertical size: at 1080 px height and 0.15, it sits 162 px from the left edge.
			Vector3 newPos = m_compassCamera.ScreenToWorldPoint(
				new Vector3(Screen.height*m_xOffset,
				Screen.height*m_yOffset,
				1.0f));
				
			// Only x and y follow the screen point; z keeps its own depth so draw order among UI
			// elements is unchanged.
			transform.position = new Vector3(newPos.x, newPos.y, transform.position.z);
		}
		else
		{
			// Mirror of the left case, measured in from the right edge: at 1920x1080 and 0.15, x =
			// 1920 - 162 = 1758.
			Vector3 newPos = m_compassCamera.ScreenToWorldPoint(
				new Vector3(Screen.width - (Screen.height*m_xOffset),
				Screen.height*m_yOffset,
				1.0f));
				
			transform.position = new Vector3(newPos.x, newPos.y, transform.position.z);
					
		}
	
		Vector3 theDir;
		
		// Try to get the true north arrow gameobject - but only every 100 frames - if we don't find it, look for it
		if((Time.frameCount % 100) == 0)
		{
			// get the true north arrow gameobject
			if (TrueNorthArrow == null) 
			{
				TrueNorthParent = GameObject.Find("truenorth");
				if (TrueNorthParent) 
				{
					TrueNorthArrow = GOTools.getChildGameObjectByName(TrueNorthParent, "arrow");
					if (Debug.isDebugBuild) 
					{
						Debug.Log("CompassController.cs:: Update: Found True North Indicator!");
					}
				}
				else
				{
					if (Debug.isDebugBuild) 
					{
						Debug.LogWarning("CompassController.cs:: Update: Found truenorth object but no arrow object - check the fbx in the bundle -- this should not happen!");
					}
				}
			}
		}
		
		if (TrueNorthArrow != null) 
		{
			theDir = TrueNorthArrow.transform.up;
			
			// Convert to Quaternion euler angles and use to rotate the compass towards true north
			float deg1 = Mathf.Atan2(-theDir.x, -theDir.z) * Mathf.Rad2Deg;
			// Undoing the main camera rotation first keeps the compass fixed on screen; the yaw
			// from the arrow's up vector then turns it to north, negated on both axes to match the
			// arrow model's facing.
			transform.rotation = Quaternion.Inverse(goCamera.transform.rotation) * Quaternion.Euler(new Vector3(0,deg1,0));
		}
		else
		{
			// Without an arrow the compass still cancels the camera rotation, so it stays steady
			// but shows no heading.
			transform.rotation = Quaternion.Inverse(goCamera.transform.rotation);
		}
	}
	
	private void OnMouseDown()
	{
		//Debug
		if(Debug.isDebugBuild)
		{
			Debug.Log(GetType().Name+" - "+System.Reflection.MethodBase.GetCurrentMethod());
		}
		
		//Log Flurry Event
		FlurryEvents.UserClicked("GuidanceTool_NorthArrow");
		OnNorthArrow();		
	}
}
