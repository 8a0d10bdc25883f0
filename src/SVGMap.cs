/*
 * Builds the map under this object when it wakes. It finds a region bundle and instantiates the
 * bundle's Map prefab as a child. It then adds an optional copy of the background and places the
 * map with a fixed local position and scale.
 */
using UnityEngine;
using System;


public class SVGMap : MonoBehaviour 
{
	private const float mapTileSize = 512.0f; 
	
	public GameObject MapBackground;
	
	public RegionBundle regionBundle;
	
	public GameObject _map;
	
	public int pixelWidth = 1024;
	public int pixelHeight = 1024;
	public Vector2 mapScale = new Vector2(1f,1f);
	
	/// <summary>
	/// Returns mapScale, not the pixel sizes.
	/// </summary>
	public float mapSizeX
	{
		get { return mapScale.x; }
	}
	
	public float  mapSizeY
	{
		get { return mapScale.y; }
	}
	
	
	
	private void LoadMap()
	{
		// A bundle assigned in the inspector is used as is. Otherwise it is taken from the
		// AppConfig object, and without AppConfig loading stops before any background is added.
		if (regionBundle == null)
		{
			
			AppConfig appConfig = AppConfig.instance;
			if(appConfig != null)
			{
				regionBundle = appConfig.gameObject.GetComponent<RegionBundle>();
			}
			else
			{
				Debug.Log("Could not find AppConfig/Region Bundle.");
				return;
			}
		}
		
		if (!regionBundle.IsEmptyRegionBundle())
		{
			UnityEngine.Object obj = regionBundle.LoadPrefabFromRegionBundle("Map");
			if (obj != null)
			{
				_map = GameObject.Instantiate(obj) as GameObject;
				_map.transform.parent = this.transform;
			}
			else
			{
				Debug.Log("Could not load prefab.");
			}
			
		}
		else
		{
			Debug.Log("Region Bundle is empty.");
		}
		
		
		if(MapBackground != null)
		{
			GameObject mb = GameObject.Instantiate(MapBackground) as GameObject;
			mb.transform.parent = this.transform;
			// These are fixed placement and scale values, relative to this object.
			mb.transform.localPosition = new Vector3(-0.04424906f, -0.06260538f, 0.05f);
			mb.transform.localScale = new Vector3(4.875013f, 1f, 2.742563f);
			
		}
		
	}
	
	public void SetPosition( Transform map )
	{
		
		if (map != null)
		{
			map.localPosition = new Vector3(-6.140619f, 3.588711f, -0.0039f);
			map.localScale = new Vector3(0.00293f, 0.00298f, 1);
			
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		// Clearing _map first means a failed load passes null to SetPosition, which ignores it.
		_map = null;
		LoadMap();
		
		SetPosition(_map != null ? _map.transform : null);
	}
	
	void Start () 
	{
		
	}
	
}//class
