/*
 * Places and maintains reef and location markers on a region map built from an SVG map. Each
 * marker is created as a child of this object and positioned from latitude and longitude, either
 * through two GPS reference markers in the SVG or through configured corner coordinates and pixel
 * bounds. Markers are scaled by a distance factor derived from camera depth. Each frame, Update
 * runs the label-overlap pass when markerForceRefresh is set, and LateUpdate reasserts the
 * selected marker from the app configuration. Changing the distance factor rescales every child
 * MapMarker and requests that pass again; the pass rebuilds the cached reef-marker array and
 * reloads label offsets whenever ReefMarkerCount no longer matches the cache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class RegionMap : MonoBehaviour
{
    /// <summary>
    /// Callback signatures for map events; the click and tooltip ones are held in the public fields
    /// further down, while OnSelectListener instances are combined into the _onSelect multicast
    /// delegate.
    /// </summary>
    public delegate void OnReefClickListener(GameObject markerObject, string reefId);
    public delegate void OnDivespotTeaserClickListener(string reefId);
    public delegate void OnReefToolTipStartListener(GameObject markerObject);
    public delegate void OnToolTipEndListener();
    public delegate void OnSelectListener(string markerId);

    public enum ProjectionType
    {
        Mercator,
        UTM
    }

    /// <summary>
    /// Marker type strings are compared against MapMarker.type to pick a scale in
    /// _SetDistanceFactor, to route clicks and tooltips, and to decide which children enter the
    /// cached reef-marker array.
    /// </summary>
    public const string MARKER_TYPE_REEF = "Reef";
    public const string MARKER_TYPE_REEF_GROUP = "ReefGroup";
    public const string MARKER_TYPE_LOCATION = "Location";
    /// <summary>
    /// Per-axis world-space bound used by the overlap pass: a pair whose x or y difference exceeds
    /// it skips the exact distance test.
    /// </summary>
    private const float MARKER_MIN_DIST  = 0.02f; 

	/// <summary>
	/// Above this distance factor, RefreshReefMarkerOffset hides the label plate of every
	/// unselected reef marker and resets its position instead of running the viewport and overlap
	/// checks.
	/// </summary>
	public const float DIST_FAC_THRESHOLD = 0.3f;
    private const float MOBILE_REEF_MARKER_SIZE_INCREASE = 5.0f;

    private const string TAG_MAP_MARKER = "MapMarker";
    /// <summary>
    /// Quarter of pi, the constant term in the Mercator formula ln(tan(pi/4 + lat/2)).
    /// </summary>
    private const float Pi4 = 0.785398163f;

    #region inspector variables

    public bool useGpsMarkerPositioning = false;  // switch global marker positioning from svg measure to gps markers

    /// <summary>
    /// Chooses the label offset source in LoadLabelOffsets: the region bundle when true, the
    /// desktop XML file next to the assets when false.
    /// </summary>
    public bool loadLabelsFromBundle = true;

    /// <summary>
    /// Consumed and cleared by Update, which then runs RefreshReefMarkerOffset. It is set again by
    /// adding markers, by scale changes and by the overlap pass itself, so the pass repeats frame
    /// after frame while any of these keep requesting it.
    /// </summary>
    public bool markerForceRefresh = false;
    public bool markerForceTransformRefresh = false;
    /// <summary>
    /// When true, the viewport projection is skipped and viewPortPos keeps its previous value,
    /// starting at zero. Zero lies inside the visible range, so every marker that reaches the check
    /// counts as visible.
    /// </summary>
    public bool calcReefMarkerOutsideFrustum = false;
    /// <summary>
    /// Lets _SetDistanceFactor rescale markers even when the new factor equals the current one; it
    /// is cleared after one rescale.
    /// </summary>
    public bool forceCalcDistFac = false;


    public GameObject reefMarkerPrefab = null;


    public Sprite[] groupMarkerSprites = null;
    public Sprite groupMarker20PlusSprite = null;
    public Sprite groupMarker20PlusSpriteHover = null;
    public GameObject groupMarkerPrefab = null;
    public GameObject largeGroupMarkerPrefab = null;
    public GameObject locationMarkerPrefab = null;

    /// <summary>
    /// Camera depth at which _CalculateMapDistanceFactor yields 1, because the screen scale at this
    /// distance is divided by the screen scale at the map's depth.
    /// </summary>
    public float referenceDistance = 2.5f;

    /// <summary>
    /// Base reef marker scale; _SetDistanceFactor multiplies it by the distance factor and a
    /// further zoom-dependent term.
    /// </summary>
    public float reefMarkerSize = 0.125f;
    public float reefMarkerCollapse = 0.5f;

    public float groupMarkerSize = 0.225f;
    public float groupMarkerCollapse = 0.75f;

    public float largeGroupMarkerSize = 0.333f;
    public float largeGroupMarkerCollapse = 0.75f;

    public float locationMarkerSize = 0.125f;

    [HideInInspector]
    public double latBottomLeft = 0.0;
    [HideInInspector]
    public double lonBottomLeft = 0.0;

    [HideInInspector]
    public double latTopRight = 0.0;
    [HideInInspector]
    public double lonTopRight = 0.0;

    [HideInInspector]
    public double pixelLatBottomLeft = 0.0;
    [HideInInspector]
    public double pixelLonBottomLeft = 0.0;

    [HideInInspector]
    public double pixelLatTopRight = 0.0;
    [HideInInspector]
    public double pixelLonTopRight = 0.0;

    #endregion
    #region SVG node variables

    /// <summary>
    /// Names of the SVG child nodes that GpsToUnityWorldSpace looks up once to build its mapper;
    /// each reference node needs a GpsLocation component.
    /// </summary>
    string markersGameObject = "markers";
    string markerNameBottomLeft = "marker_links_unten";
    string markerNameTopRight = "marker_rechts_oben";

    #endregion

    public ProjectionType projectionType = ProjectionType.Mercator;

	/// <summary>
	/// A named set of marker objects with their mean local position; CheckGroupSize dissolves a
	/// group once it holds one marker or none.
	/// </summary>
	protected class MarkerGroup
	{
		public string name;
		public Vector3 pos;
		public float collapse;
		public List<GameObject> markers;
		
		public MarkerGroup(string name_)
		{
			name = name_;
			markers = new List<GameObject>();
		}
		
		// Refresh the position of the group
		private void _RefreshPosition()
		{
			Vector3 sumPos = new Vector3();
			foreach (GameObject markerObject in markers)
			{
				sumPos += markerObject.transform.localPosition;
			}
			// Mean of the local positions: markers at (0,0,0) and (2,4,0) give pos (1,2,0). With
			// an empty list the factor is 1/0, which is infinity, and zero times infinity makes
			// every component NaN.
			pos = sumPos * (1.0f / markers.Count);
		}
		
		// Add a marker to the group
		public void AddMarker(GameObject marker)
		{
			markers.Add(marker);
			// Recomputing after each add or remove keeps pos equal to the current mean.
			_RefreshPosition();
		}
		
		// Remove a marker from the group
		public void RemoveMarker(GameObject marker)
		{
			markers.Remove(marker);
			_RefreshPosition();
		}
	}

	// Different size level for the map
	public float distanceFactor 
	{
		get { return _distanceFactor; }
		// Assigning goes through _SetDistanceFactor, so setting the current value again does
		// nothing unless forceCalcDistFac is set.
		set
		{
			_SetDistanceFactor(value);
		}
	}

    // Number of reef marker that we manage
	public int ReefMarkerCount { get; private set; }

    // event handlers
    public OnReefClickListener OnReefClick = null;
    public OnReefToolTipStartListener OnReefToolTipStart = null;
    public OnToolTipEndListener OnToolTipEnd = null;
    public OnDivespotTeaserClickListener OnDivespotTeaserClick = null;

    // Function managing the add of a new OnSelectListener
    public void AddOnSelectListener(OnSelectListener listener)
    {
        // This is standard delegate combination, so adding the same listener twice makes it run
        // twice per OnSelect.
        _onSelect += listener;
    }

    // Function managing the remove of a new OnSelectListener
    public void RemoveOnSelectListener(OnSelectListener listener)
    {
        _onSelect -= listener;
    }

    // Event Fired Function that manages the selection of a Marker
    public void OnSelect(string markerId)
    {
        // _onSelect stays null until Start registers the controller callbacks; listeners run in
        // the order they were added.
        if (_onSelect != null)
        {
            if (Debug.isDebugBuild)
                Debug.Log("> RegionMap.cs::OnSelect() event calling SetBottomBar(" + markerId + ")");
            _onSelect(markerId);
        }
    }

    public void AddOnReefClickListener(OnReefClickListener listener)
    {
        OnReefClick += listener;
    }

    public void RemoveOnReefClickListener(OnReefClickListener listener)
    {
        OnReefClick -= listener;
    }



    // OnSelectListener event managed in the RegionMap.cs script
    protected OnSelectListener _onSelect = null;
	// SVGMap that cotains the RegionMap.cs object and that manages its generation
	protected SVGMap _svgMap;	
	// Various distance factor to manage the visualization of the markers when the distanceFactor varia
	protected float _distanceFactor;
	// Dictionary of String sprites to manage the contents of a Marker
	protected Dictionary<string, Sprite> _locationSprites;

    /// <summary>
    /// Widget of the last reef marker whose tooltip was forced on, recorded by ForceReefToolTip.
    /// </summary>
    private UIXWidget _currToolTipMarker;


    /// <summary>
    /// Cache of the child MapMarkers whose type is reef, sized to ReefMarkerCount. It is rebuilt by
    /// RefreshReefMarkerOffset or GetMapMarker when its length no longer matches that count.
    /// </summary>
    private MapMarker[] _reefMarker;
    private Camera _mainCamera;

    /// <summary>
    /// Marker that SelectMarker last selected while it was initialized; SetCurrentMarker re-selects
    /// it if its IsSelected flag was cleared.
    /// </summary>
    private MapMarker _curSelected;

    private AppConfig _appcfg;

    //============================================================
    // Location/Position Data
    //============================================================


    Mapping.Mapper2D mapper;

    /// <summary>
    /// Filled lazily on the first GpsToUnityWorldSpace call and kept from then on; the world
    /// positions are copied at that moment, so later movement of the map is not picked up.
    /// </summary>
    Transform markerBottomLeft;
    Transform markerTopRight;

    GpsLocation gpsLocationBottomLeft;
    GpsLocation gpsLocationTopRight;

    Vector2 mercMarkerBottomLeft;
    Vector2 mercMarkerTopRight;
    Vector2 markerBottomLeft_pos;
    Vector2 markerTopRight_pos;

    //============================================================

    public bool resetReturnedFromScene = false;

	#region Mono Functions

    private void Awake()
    {
		// The map starts at distance factor 1, so markers added before any rescale use their base
		// sizes times 1.
		ReefMarkerCount = 0;
		_distanceFactor = 1.0f;
        // SVGMap must sit on the same GameObject; Start and both positioning paths read its map
        // size and pixel size.
        _svgMap = GetComponent<SVGMap>();
        _appcfg = AppConfig.instance;

        _reefMarker = null;
        _mainCamera = null;
        _curSelected = null;
    }

    private void Start()
    {
        // Fits the collider to the SVG map's extent in x and y, keeping its depth.
        BoxCollider coll = GetComponent<BoxCollider>();
        if (coll != null)
        {
            coll.size = new Vector3(_svgMap.mapSizeX, _svgMap.mapSizeY, coll.size.z);
        }

        _currToolTipMarker = null;

        RegionMapController rcm = RegionMapController.instance;

        // Every selection first updates the controller's bottom bar and then its current reef.
        AddOnSelectListener(new OnSelectListener(rcm.SetBottomBar));
        AddOnSelectListener(new OnSelectListener(rcm.UpdateCurrentReef));
    }

    private void Update()
    {
		// The flag is cleared before the refresh runs, so a refresh that requests another one
		// schedules it for the next frame instead of looping within this one.
		if (markerForceRefresh)
		{
			markerForceRefresh = false;
			RefreshReefMarkerOffset();
		}

    }


    /// <summary>
    /// Sets the map marker selected depending on the last reef or region scene visited.
    /// </summary>
    void LateUpdate()
    {
        // The flag skips selection for exactly one frame and clears the app's returned-from-scene
        // state. Without the skip, SelectMarker would still prefer returnedFromReef in that frame.
        if (resetReturnedFromScene)
        {
            _appcfg.returnedFromScene = false;
            resetReturnedFromScene = false;
        }
        else
        {
            SetCurrentMarker();
        }
    }

	#endregion

    #region Setters and Getters

    /// <summary>
    /// Returns the current selected map marker, or null if non is selected.
    /// </summary>
    public MapMarker CurrSelectMarker
    {
        get;
        private set;
    }

    #endregion

    #region Utility Functions

    // Converts a GeoCoordinate into a Mercator Projection Coordinate
    public static Vector2 GeoCoordToMercator(double lat, double lon)
    {
        // Normalises longitude to 0..1 by (lon+180)/360 and uses the latitude in radians for the
        // Mercator y. For lat 0 and lon 0: mx = 0.5 and ly = ln(tan(pi/4)) = 0, so the result is
        // (0.5, 0.5). Positive latitudes give a y below 0.5.
        float mx = ((float)lon + 180f) * 0.002777777777777777778f;
        float my = (float)lat * 0.017453292f;
        float ly = Mathf.Log(Mathf.Tan(Pi4 + my / 2f));
        float y_tilde = 0.5f - (1f * ly) / (2f * Mathf.PI);
        return new Vector2(mx, y_tilde);
    }

    // Converts a GpsVector Coordinate into a Mercator Projection Coordinate (lat, lon)
    public static Vector2 GpsToMercator(GpsVector gps)
    {
        return GpsToMercator(gps.lat, gps.lon);
    }

    // Converts a Geo (lat, lon) Coordinate into a Mercator Projection Coordinate (lat, lon)
    public static Vector2 GpsToMercator(double latDeg, double lonDeg)
    {
        // convert to radians
        double lon = Mathf.Deg2Rad * lonDeg;
        // Unlike GeoCoordToMercator, the result is not normalised: x is the longitude in radians
        // and y is the raw Mercator value, so lon 180 gives x = pi and lat 0 gives y = 0.
        double lat = Mathf.Deg2Rad * latDeg;

        double x = lon;
        // Both corner points and the target point go through this same function in the mapping
        // methods, so only ratios of its output matter there.
        double y = System.Math.Log(System.Math.Tan(Pi4 + lat / 2.0));
        return new Vector2((float)x, (float)y);
    }

    public Vector2 GeoCoordToMercatorMapCoord(double lat, double lon, Vector2 mercatorTopRight, Vector2 mercatorBottomLeft)
    {
        // should' ve been an easy projection (geocoordinates into mercator projection in-between -1 and 1
        // mapped into a coordinate frame 
        // (west pacific => (-1176.0 x 448.3333)),
        // (ryukyu => (-638.9783, -323.4717)),
        // (great barrier reef => (647.7936, 452.9326))

        Vector2 mercatorPos = GpsToMercator(lat, lon);

        // Height is bottom minus top, so it is positive when the bottom pixel coordinate is the
        // larger one.
        double mapRegionWidth = pixelLonTopRight - pixelLonBottomLeft; //global mapping region width
        double mapRegionHeight = pixelLatBottomLeft - pixelLatTopRight; //global mapping region height

        // Converts the pixel extent of the mapped region into map units by the map's size-to-pixel
        // ratio.
        double globalXScale = _svgMap.mapSizeX * mapRegionWidth / _svgMap.pixelWidth;
        double globalYScale = _svgMap.mapSizeY * mapRegionHeight / _svgMap.pixelHeight;

        double globalXTranslation = pixelLonBottomLeft * _svgMap.mapSizeX / _svgMap.pixelWidth;
        double globalYTranslation = pixelLatTopRight * _svgMap.mapSizeY / _svgMap.pixelHeight;

        // Map units per Mercator unit across the two corners. The returned x is the distance from
        // the bottom-left corner in those units, shifted so that the map centre is the origin,
        // plus the region's pixel offset. For a point on the bottom-left corner, x is therefore
        // -mapSizeX/2 plus globalXTranslation. The returned y is measured down from the top-right
        // corner and starts at +mapSizeY/2.
        double xIncScale = globalXScale / (mercatorTopRight.x - mercatorBottomLeft.x);
        double yIncScale = globalYScale / (mercatorTopRight.y - mercatorBottomLeft.y);


        ///////
        //sample.png  (faster active) mapping pixel.. weird
        ///////
        float catnicaXOffset = 0.009f;
        float catnicaYOffset = 0.0561f;
        globalXTranslation += catnicaXOffset;
        globalYTranslation += catnicaYOffset;
        ///////


        return new Vector2
        (
            (float)((mercatorPos.x - mercatorBottomLeft.x) * xIncScale - _svgMap.mapSizeX * 0.5f + globalXTranslation),
            (float)((mercatorPos.y - mercatorTopRight.y) * yIncScale + _svgMap.mapSizeY * 0.5f + globalYTranslation)
        );
    }


    /// <summary>
    /// Highlight Safari
    /// </summary>
    /// <param name="reefIds">Reef identifiers.</param>
    public void HighlightSafari(List<string> reefIds)
    {
        // Requires _reefMarker to be built already. Reef markers missing from reefIds are
        // deactivated through SetMapMarkerUnHighlighted, and markers of other types are left as
        // they are.
        for (int x = 0; x < _reefMarker.Length; x++)
        {
            if (_reefMarker[x].type.Equals(MARKER_TYPE_REEF))
            {
                if (reefIds.Contains(_reefMarker[x].markerId))
                {
                    SetMapMarkerHighlighted(_reefMarker[x]);
                }
                else
                {
                    SetMapMarkerUnHighlighted(_reefMarker[x]);
                }
            }
        }
    }

    /// <summary>
    /// Un Highlight Safari
    /// </summary>
    public void UnHighlightSafari()
    {
        // Reactivates every cached marker, undoing what HighlightSafari deactivated.
        for (int x = 0; x < _reefMarker.Length; x++)
        {
            _reefMarker[x].SetActive(true);
        }
    }

    // Find a the MapMarker from its ReefId
    private MapMarker FindMapMarker (string reefId) 
    {
        // Linear search over the cached reef markers that returns the first id match, or null when
        // none matches.
        for (int x = 0; x < _reefMarker.Length; x++)
        {
            if (_reefMarker[x].markerId.Equals(reefId))
            {
                return _reefMarker[x];
            }
        }
        return null;
    }

    // Set Marker Highlighted
    private void SetMapMarkerHighlighted(MapMarker marker)
    {
    }

    // Set Marker UnHighlighted
    private void SetMapMarkerUnHighlighted(MapMarker marker)
    {
		marker.SetActive (false);
    }

    // UnHighlight all the markers
    private void UnHighlightAllMarkers()
    {
        for (int x = 0; x < _reefMarker.Length; x++)
        {
            SetMapMarkerUnHighlighted(_reefMarker[x]);
        }
    }

	/// <summary>
	/// Refreshs the reef marker groups. Note: This function can be be called often when there is a lot of markers!
	/// </summary>
	public void RefreshReefMarkerGroups()
	{
	}

    /// <summary>
    /// Refreshes all the reef marker offsets in such way that no marker overlaps the other.
    /// </summary>
    private void RefreshReefMarkerOffset()
    {
        // A count mismatch means markers were added since the last build. The array is refilled in
        // child order, and the label offsets are reloaded for the new set.
        if (_reefMarker == null || _reefMarker.Length != ReefMarkerCount)
        {
            // get all child marker object from this region map object
            int num = transform.childCount;
            int reefIndex = 0;
            _reefMarker = new MapMarker[ReefMarkerCount];
            for (int i = 0; i < num; i++)
            {
                Transform child = transform.GetChild(i);
                MapMarker marker = child.GetComponent<MapMarker>();

                if (marker != null && marker.type == MARKER_TYPE_REEF)
                {
                    _reefMarker[reefIndex] = marker;
                    ++reefIndex;
                }
            }

            // The coroutine fills in label offsets over later frames, so the overlap pass below
            // runs on plates that may not have their offsets yet.
            StartCoroutine(LoadLabelOffsets(loadLabelsFromBundle));
        }

        // Only markers that pass the visibility test enter the pairwise overlap loop, which keeps
        // its quadratic cost down.
        List<MapMarker> activeReefMarker = new List<MapMarker>();  // used for collision detection optimization

        Vector3 viewPortPos = Vector3.zero;

        // Margins that would widen the viewport test beyond [0,1]; at zero, a marker's projected
        // point must lie inside the view.
        float screenOffsetX = 0f;
        float screenOffsetY = 0f;

        // set offset position for all the markers


        // Distance factor that calculates the distance between the markers dependent on the zoom level and is compared here 
        // to decide whether to reset the markers position or not. When the labels are too small we deicde to not display the 
        // locations to avoid some that are too near eachother.
        bool forceRefresh = distanceFactor > DIST_FAC_THRESHOLD;
        for (int i = 0; i < _reefMarker.Length; ++i)
        {
            // The selected marker is never hidden here, even when zoomed out past the threshold.
            if (forceRefresh && !_reefMarker[i].IsSelected)
            {
                _reefMarker[i].PlateVisibility = false;
                _reefMarker[i].ResetPosition();
            }
            else
            {
                if (_mainCamera == null)
                {
                    _mainCamera = Camera.main;
                }
                // The viewport point uses only x and y for the test; z, the depth, is not checked.
                if (!calcReefMarkerOutsideFrustum)
                {
                    viewPortPos = _mainCamera.WorldToViewportPoint(new Vector3(_reefMarker[i].transform.position.x, _reefMarker[i].transform.position.y, _reefMarker[i].transform.position.z));
                }
                // A marker that fails this test keeps its previous plate visibility; it is only
                // left out of the overlap check.
                if (viewPortPos.x >= (0.0f - screenOffsetX) && viewPortPos.x <= (1.0f + screenOffsetX) && viewPortPos.y >= (0.0f - screenOffsetY) && viewPortPos.y <= (1.0f + screenOffsetY))
                {
                    _reefMarker[i].PlateVisibility = true;
                    activeReefMarker.Add(_reefMarker[i]);
                }
            }
        }


        // make sure that labels dont overlap
        MapMarker[] activeReefMarkerArray = activeReefMarker.ToArray();
        Vector3 diffPosition = new Vector3();
        Vector3 posi = new Vector3();
        Vector3 posj = new Vector3();

        // Each unordered pair is visited once, since j starts after i.
        for (int i = 0; i < activeReefMarkerArray.Length - 1; ++i)
        {
            for (int j = i + 1; j < activeReefMarkerArray.Length; ++j)
			{
				posi = activeReefMarkerArray[i].transform.position;
				posj = activeReefMarkerArray[j].transform.position;

				diffPosition = posi - posj;


				// do not check too far away markers
				if (diffPosition.x < -MARKER_MIN_DIST || diffPosition.x > MARKER_MIN_DIST
				    || diffPosition.y < -MARKER_MIN_DIST || diffPosition.y > MARKER_MIN_DIST)
				{
					continue;
				}
	            
					
					// A squared distance under 0.0004 means the markers are within 0.02 of each
					// other in 3D. For example, posi (0.01,0,0) and posj (0,0,0) give 0.0001, so
					// they are pushed apart.
					if (diffPosition.sqrMagnitude < 0.0004f)
					{
	                    Vector3 offset = posi - posj;
                        // Markers at the identical position have no direction to separate along,
                        // so they are pushed apart along +y instead of normalising a zero vector.
                        if (offset == Vector3.zero)
                        {
                            offset = new Vector3(0, 1, 0);
                        }
                        else
                        {
                            offset = offset.normalized;
                        }
                        // The two factors make a step of 0.0005 along the unit direction: in the
                        // example above, i gains (0.0005,0,0) and j loses it. Small steps
                        // accumulate over successive frames because the pass re-arms itself.
                        offset *= 0.01f;
					    offset *= 0.05f;

	                    activeReefMarkerArray[i].Offset += offset;
	                    activeReefMarkerArray[j].Offset -= offset;
						// Requests another pass on the next frame, so separation continues while
						// close pairs remain.
						markerForceRefresh = true;
					}
			}
		}
    }

    private IEnumerator LoadLabelOffsets(bool useBundle = true)
    {
        // Nothing is loaded if no object named App Config exists; in that case
        // initRelativePlatePosition is not called either.
        GameObject go = GameObject.Find("App Config");

        if (go != null)
        {
			LabelOffsetContainer loc; 
            if (useBundle)
            {
                RegionBundle rb = go.GetComponent<RegionBundle>();
                loc = LabelOffsetContainer.Load(rb);
                if (loc == null)
                {
                    if (Debug.isDebugBuild) Debug.LogWarning("Could not load LabelOffsets.");
                    yield break;
                }
            }
            else
            {
                // The existence check and the load use different base directories; the load reads
                // the file through WWW and waits a frame at a time until it is done.
                string path = "file://" + UnityEngine.Application.dataPath + "/LabelOffsets_Desktop.xml";
                if (File.Exists(Directory.GetCurrentDirectory() + "/Assets/LabelOffsets_Desktop.xml"))
                {
                    WWW file = new WWW(path);
                    if (Debug.isDebugBuild) Debug.Log(path);
                    while (!file.isDone)
                    {
                        yield return null;
                    }

                    loc = LabelOffsetContainer.Load(file.text);
                    if (loc == null)
                    {
                        if (Debug.isDebugBuild) Debug.LogWarning("Could not load LabelOffsets.");
                        yield break;
                    }
                }
                else
                {
                    if (Debug.isDebugBuild) Debug.LogWarning("No file named LabelOffsets_Desktop.xml was found.");
                    yield break;
                }

            }


            // Matching entries are removed as they are used, so each offset entry applies to at
            // most one marker. A marker id that appears twice in the cache gets only the first
            // entry.
            for (int k = 0; k < _reefMarker.Length; k++)
            {
                string reefMarkerId = _reefMarker[k].markerId;
                foreach (LabelOffset lo in loc.offsets)
                {
                    if (lo.markerId == reefMarkerId)
                    {
                        _reefMarker[k].plate.transform.localPosition = _reefMarker[k].origPlatePos +
                            new Vector3(lo.xOffset, lo.yOffset, 0);

                        // set the label offset in Unity-Coordinates:
                        _reefMarker[k].labelOffset =
                            _reefMarker[k].plate.transform.localPosition - _reefMarker[k].origPlatePos;
						_reefMarker[k].labelOffsetType = lo.OffsetState;
                        // remove directly, so we do not match twice or waste our time on further search iterations
                        loc.offsets.Remove(lo);
                        break;
                    }
                }
                // Runs for every cached marker, whether or not an offset was found for it.
                _reefMarker[k].initRelativePlatePosition();
            }
        }
    }


    private Vector2 GpsToUnityWorldSpace(GpsVector markerPosition)
    {

        // The mapper is built once from the two reference nodes: their GPS locations in Mercator
        // form are paired with their world positions. A missing node is logged, but the
        // GetComponent call on it still follows.
        if (mapper == null) // initialize Mapping only once. 
        { 
            GameObject markersParent = _svgMap._map.transform.FindChild(markersGameObject).gameObject;
            

            markerBottomLeft = markersParent.transform.FindChild(markerNameBottomLeft);
            markerTopRight = markersParent.transform.FindChild(markerNameTopRight);

            if (markerBottomLeft == null)
            {
                Debug.LogError("Marker not found: " + markerNameBottomLeft);
            }

            if (markerTopRight == null)
            {
                Debug.LogError("Marker not found: " + markerNameTopRight);
            }


            gpsLocationBottomLeft = markerBottomLeft.GetComponent<GpsLocation>();
            gpsLocationTopRight = markerTopRight.GetComponent<GpsLocation>();

            mercMarkerBottomLeft = GpsToMercator(gpsLocationBottomLeft.location);
            mercMarkerTopRight = GpsToMercator(gpsLocationTopRight.location);
            markerBottomLeft_pos = markerBottomLeft.position;
            markerTopRight_pos = markerTopRight.position;

            mapper = new Mapping.Mapper2D(mercMarkerBottomLeft, mercMarkerTopRight, markerBottomLeft_pos, markerTopRight_pos);
        }
        // The target point goes through the same unnormalised Mercator conversion as the reference
        // points before the mapper translates it to world x and y.
        Vector2 mercatorPosDst = GpsToMercator(markerPosition);
        return mapper.Map(mercatorPosDst);
    }


    /// <summary>
    /// Function that will add a new marker on base of the latitude and longitude coordinates.
    /// </summary>
    /// <param name="reefId"></param>
    /// <param name="marker">Marker.</param>
    /// <param name="lat">Lat.</param>
    /// <param name="lon">Lon.</param>
    public GameObject AddReefMarker(string reefId, double lat, double lon, ReefConfig.Reef reef, RegionMapController rcm)
    {

        // The marker is parented before positioning so that the local coordinates set below are
        // relative to this map. Its initial scale is reefMarkerSize times the current factor;
        // _SetDistanceFactor replaces it with its own reef formula the next time it rescales.
        GameObject markerObject = Instantiate(reefMarkerPrefab) as GameObject;
        float markerScale = reefMarkerSize * distanceFactor;
        float zScale = 1f;

        Transform markerTransform = markerObject.transform;
        markerTransform.parent = transform;

        if (useGpsMarkerPositioning)
        {
            Vector2 pos = GpsToUnityWorldSpace(new GpsVector(lat, lon));
            markerTransform.position = new Vector3(pos.x, pos.y, 0);

            // The world x and y from the GPS mapping are kept, but the local z is reset to the
            // prefab's local z, so reef markers share a depth.
            Vector3 lp = markerTransform.localPosition;
            markerTransform.localPosition = new Vector3(lp.x, lp.y, reefMarkerPrefab.transform.localPosition.z);
        }
        else
        {
            // use the old marker positioning:
            Vector2 mercatorTopRight = GpsToMercator(latTopRight, lonTopRight);
            // The non-GPS path: both geographic corners go through the same Mercator conversion as
            // the target point, and GeoCoordToMercatorMapCoord maps the result directly into local
            // map coordinates.
            Vector2 mercatorBottomLeft = GpsToMercator(latBottomLeft, lonBottomLeft);
            Vector2 localPos = GeoCoordToMercatorMapCoord(lat, lon, mercatorTopRight, mercatorBottomLeft);
            markerTransform.localPosition = new Vector3(localPos.x, localPos.y, reefMarkerPrefab.transform.localPosition.z);
        }
        markerTransform.localRotation = Quaternion.identity;
        markerTransform.localScale = new Vector3(markerScale, markerScale, zScale);
		
        MapMarker marker = markerObject.GetComponent<MapMarker>();
        // Records the world position after placement; ResetPosition in the overlap pass refers
        // back to the marker's stored position.
        marker.OrigPos = markerTransform.position;

        marker.type = RegionMap.MARKER_TYPE_REEF;
        marker.markerId = reefId;

		ReefConfig.LanguageContent content = ReefConfig.GetLanguageContent(reef.languages, GUIConfig.LangID);
        marker.title = content.title;

        // we want to refresh the marker offsets, because a new marker was added:
        markerForceRefresh = true;

        // Incrementing the count makes the cached array length mismatch, so the next
        // RefreshReefMarkerOffset or GetMapMarker call rebuilds it with this marker included.
        ReefMarkerCount++;
        
        // The marker's state is set later by the coroutine, once a login status exists.
        StartCoroutine(SetupMarkerState(marker));

        // AppConfig holds these handlers for the marker's lifetime, so download and purchase
        // events reach each reef marker directly.
        _appcfg.AddDownloadStartListener(new AppConfig.OnDownloadStartListener(marker.OnStartDownload));
        _appcfg.AddDownloadProgressListener(new AppConfig.OnDownloadProgressListener(marker.OnDownloadProgress));

        _appcfg.AddDownloadErrorListener(new AppConfig.OnDownloadErrorListener(marker.OnCancelDownload));
        _appcfg.AddDownloadCompleteListener(new AppConfig.OnDownloadCompleteListener(marker.OnFinishedDownload));

        _appcfg.AddBuyReefLicenseSuccessListener(new AppConfig.OnBuyReefLicenseSuccessListener(marker.OnBought));
        
        return markerObject;
    }

    private IEnumerator SetupMarkerState(MapMarker marker)
    {
        // set marker state according to reef license and download state:
        while (_appcfg.userRole == AppConfig.LoginStatus.NONE)
        {
            // Polls once per frame until a login status other than NONE is available.
            yield return new WaitForEndOfFrame();
        }

        MapMarker.State state = MapMarker.State.INVALID;
        if (_appcfg.user != null && 
            !_appcfg.user.HasReefLicense(marker.markerId) &&
            !_appcfg.IsAlwaysAccessibleReef(marker.markerId))
		{
			state = MapMarker.State.BUYABLE;
		}
		else if (ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.MediumResReefBundle, marker.markerId) && 
				 ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.HighResReefBundle, marker.markerId) &&
				 ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.ImageBundle, marker.markerId))
		{
			state = MapMarker.State.DOWNLOADED;
		}
		else if (_appcfg.HasDownload("reef", marker.markerId))
		{
			state = MapMarker.State.DOWNLOADING;
		}
		else
		{
			state = MapMarker.State.ToDOWNLOAD;
		}
        marker.MarkerState = state;
        marker.setIconTexture();
    }

    /// <summary>
    /// Updates the state of the marker.
    /// </summary>
    /// <param name="marker"></param>
    public void UpdateMarkerState(MapMarker marker)
    {
        // Re-runs the state evaluation, including the wait for a login status, which lets callers
        // refresh one marker after its license or bundles change.
        StartCoroutine(SetupMarkerState(marker));
    }


	// Check a group Size
	private bool CheckGroupSize(MarkerGroup group)
	{
		// A group with exactly one marker reactivates that marker and empties the group; a group
		// with none is only reported. Both cases return true so the caller can discard the group.
		bool killGroup = false;
		if (IsBelowAllowedSize(group))
		{
			if (group.markers.Count > 0)
			{
				GameObject lastObject = group.markers[0];
				lastObject.SetActive(true);

				group.RemoveMarker(lastObject);
			}
			killGroup = true;
		}
		return killGroup;
	}

    // Select a certain marker if given. If no marker is given, then it will fetch the marker to select from the 
    // app configuration. The final selected marker is given to the (protected) OnSelect() and has to be processed 
    // by the caller (see this functions like LateUpdate() usage and SetCurrentMarker()).
    public void SelectMarker(MapMarker marker = null)
    {
        // With no argument, the first child whose id matches is chosen: the reef just returned
        // from when the app came back from a scene, otherwise the configured start reef.
        if (marker == null)
        {
            // get all child marker object from this region map object
            int num = transform.childCount;
            // The id is read on every call, so it follows changes to the app's return state.
            string markerId = _appcfg.returnedFromScene ? _appcfg.returnedFromReef : _appcfg.startReefId;

            for (int i = 0; i < num; ++i)
            {
                Transform child = transform.GetChild(i);
                MapMarker tmpMarker = child.GetComponent<MapMarker>();

                if (tmpMarker != null && tmpMarker.markerId == markerId)
                {
                    marker = tmpMarker;
                    break;
                }
            }
        }

        // no marker fetched?
        if (marker == null)
            return;

        // An uninitialized marker is not stored as current and gets no selection visuals. OnSelect
        // is still fired for it, and SetCurrentMarker keeps retrying it each frame until it is
        // initialized.
        if (marker.isInit == true)
        {
            if (_curSelected != null)
            {
                _curSelected.OnDeselect();
            }

            // Deselecting the previous marker first matters even when it is the same marker, since
            // OnDeselect runs before IsSelected is set again.
            _curSelected = marker;

            marker.IsSelected = true;
            marker.GetComponent<InputButton>().ForceSelection(true);

            // force map marker offset refresh:
            forceCalcDistFac = true;

            // Forcing recalculates the factor even if it is unchanged, so the selected marker's
            // scale and the overlap pass are refreshed right away.
            CalcDistanceFactor();
        }

        // Listeners receive the id whether or not the marker was initialized.
        OnSelect(marker.markerId);
    }

    // Sets the current selected marker
    private void SetCurrentMarker()
    {
        // Runs every LateUpdate, so clearing IsSelected on the current marker, as the click
        // handlers do, is undone in the next frame.
        if (_curSelected != null)
        {
            if (!_curSelected.IsSelected)
            {
                SelectMarker(_curSelected);
            }
        }
        else
        {
            SelectMarker();
        }
    }


	// Check if a group size is allowed
	private bool IsBelowAllowedSize(MarkerGroup group)
	{
		// Groups of zero or one marker count as too small.
		return group.markers.Count <= 1;
	}


    // Calculate distance factor. Convenience function
    public void CalcDistanceFactor()
    {
        // Uses the map's own position, so the factor reflects the camera's depth relative to the
        // map plane.
        distanceFactor = _CalculateMapDistanceFactor(transform.position, referenceDistance);
    }

    // Calculate map distance factor
    protected float _CalculateMapDistanceFactor(Vector3 position, float referenceDistance)
    {
        if (_mainCamera == null)
        {
            _mainCamera = Camera.main;
        }
        RegionCamera cam = _mainCamera.GetComponent<RegionCamera>();
        float refSize = cam.CalculateScreenScaleX(referenceDistance);
        float objectDistance = position.z - _mainCamera.transform.position.z;
        // Depth is the z difference only, clamped to the near clip plane so the scale is never
        // taken in front of it.
        if (objectDistance < cam.camera.nearClipPlane) objectDistance = cam.camera.nearClipPlane;
        float currentSize = cam.CalculateScreenScaleX(objectDistance);

		// For example, a screen scale of 2 at referenceDistance and 4 at the map's depth gives a
		// factor of 0.5; at the reference depth itself the factor is 1.
		float calculatedDistance = refSize / currentSize;
        return calculatedDistance;
    }

    /// <summary>
    /// Function that will add a new marker on base of the latitude and longitude coordinates for location or city markers or 
    /// reef with boat icons.
    /// </summary>
    /// <param name="locationId"></param>
    /// <param name="marker">Marker.</param>
    /// <param name="lat">Lat.</param>
    /// <param name="lon">Lon.</param>
    public GameObject AddLocationMarker(string locationId, double lat, double lon, string locationName, bool isAirport, bool isDecompression)
    {
        // Works like AddReefMarker but does not count the marker, start a state coroutine or
        // register download listeners. It still requests an overlap pass.
        GameObject markerObject = Instantiate(locationMarkerPrefab) as GameObject;
        float zScale = 1.0f;

        Transform markerTransform = markerObject.transform;
        markerTransform.parent = transform;

        if (useGpsMarkerPositioning)
        {
            Vector2 pos = GpsToUnityWorldSpace(new GpsVector(lat, lon));
            markerTransform.position = new Vector3(pos.x, pos.y, 0);

            Vector3 lp = markerTransform.localPosition;
            // Location markers on the GPS path get a fixed local z instead of the prefab's local z
            // used for reef markers.
            markerTransform.localPosition = new Vector3(lp.x, lp.y, -0.001f);
        }
        else
        {
            // use the old marker positioning:
            Vector2 mercatorTopRight = GpsToMercator(latTopRight, lonTopRight);
            Vector2 mercatorBottomLeft = GpsToMercator(latBottomLeft, lonBottomLeft);
            Vector2 localPos = GeoCoordToMercatorMapCoord(lat, lon, mercatorTopRight, mercatorBottomLeft);
            // On this path the world z of the new instance is taken as its local z.
            markerTransform.localPosition = new Vector3(localPos.x, localPos.y, markerTransform.position.z);
        }
        markerTransform.localRotation = Quaternion.identity;


        // Scaled at creation with the same formula _SetDistanceFactor uses for location markers.
        float markerScale = locationMarkerSize * distanceFactor;
        markerTransform.localScale = new Vector3(markerScale, markerScale, zScale);

        MapMarker marker = markerObject.GetComponent<MapMarker>();

        marker.type = RegionMap.MARKER_TYPE_LOCATION;
        marker.markerId = locationId;

        markerForceRefresh = true;

        MapMarkerLocation map = markerObject.GetComponent<MapMarkerLocation>();
        map.name = locationName;
        map.isAirport = isAirport;
        map.isDecompression = isDecompression;

        // set the location marker type icon (can be an airport, decompression, airport+decompression or simple dot)
        Transform contentObj = markerObject.transform.GetChild(0).GetChild(1);
        // Icons are children of the prefab's second grandchild. Decompression enables child 0 and,
        // together with airport, also child 2; airport alone enables child 1; neither leaves the
        // plain dot.
        if (map.isDecompression)
        {
            // enable the dive watch:
            contentObj.GetChild(0).gameObject.SetActive(true);
            if (map.isAirport)
            {
                // enable the marker decompression:
                contentObj.GetChild(2).gameObject.SetActive(true);
            }
        }
        else if (map.isAirport)
        {
            // show the plane icon
            contentObj.GetChild(1).gameObject.SetActive(true);
        }
        return markerObject;
    }


	public MapMarker[] GetMapMarker()
    {

        // Same cache rebuild as in RefreshReefMarkerOffset, including a fresh label-offset load,
        // so callers always get an array sized to ReefMarkerCount.
        if (_reefMarker == null || _reefMarker.Length != ReefMarkerCount)
        {
            // get all child marker object from this region map object
            int num = transform.childCount;
            int reefIndex = 0;
            _reefMarker = new MapMarker[ReefMarkerCount];
            for (int i = 0; i < num; i++)
            {
                Transform child = transform.GetChild(i);
                MapMarker marker = child.GetComponent<MapMarker>();

                if (marker != null && marker.type == MARKER_TYPE_REEF)
                {
                    _reefMarker[reefIndex] = marker;
                    ++reefIndex;
                }
            }

            StartCoroutine(LoadLabelOffsets(loadLabelsFromBundle));
        }

        return _reefMarker;
    }

    #endregion

    #region Marker GUI Component Listeners


    public void OnMarkerDragStart(UIXWidget markerWidget)
    {
        // Drag and scroll on a marker are forwarded to the map's own widget, so gestures starting
        // on a marker still move the map.
        UIXWidget markerMapWidget = GetComponent<UIXWidget>();
        markerMapWidget.OnDragStart();
    }


    public void OnMarkerDrag(UIXWidget markerWidget, GameObject dragOverObject, Vector3 dragOverDelta)
    {
        UIXWidget markerMapWidget = GetComponent<UIXWidget>();
        markerMapWidget.OnDrag(dragOverObject, dragOverDelta);
    }


    public void OnMarkerDragEnd(UIXWidget markerWidget)
    {
        UIXWidget markerMapWidget = GetComponent<UIXWidget>();
        markerMapWidget.OnDragEnd();
    }


    public void OnMarkerScroll(UIXWidget markerWidget, float scroll)
    {
        UIXWidget markerMapWidget = GetComponent<UIXWidget>();
        markerMapWidget.OnScroll(scroll);
    }


    public void OnMarkerClick(UIXWidget markerWidget)
    {

        if (Debug.isDebugBuild) Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
        FlurryEvents.UserClicked("RegionMap_MapmarkerMarkerUIWidget");

        // Only reef markers react, and only when an OnReefClick listener exists. A click on a
        // selected marker clears its selection and fires the listener; a click on an unselected
        // marker just selects it.
        MapMarker marker = markerWidget.GetComponent<MapMarker>();
        switch (marker.type)
        {
            case RegionMap.MARKER_TYPE_REEF:
                {
                    // reef marker was clicked:
                    if (OnReefClick != null)
                    {
                        if (marker.IsSelected)
                        {
                            marker.IsSelected = false;
                            OnReefClick(marker.gameObject, marker.markerId);
                        }
                        else
                        {
                            marker.IsSelected = true;
                        }

                    }
                    break;
                }
        }
    }

	public void OnMarkerClick(MapMarker marker)
	{
		
		if (Debug.isDebugBuild) Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
        FlurryEvents.UserClicked("RegionMap_MapmarkerMarkerMap");

		switch (marker.type)
		{
		case RegionMap.MARKER_TYPE_REEF:
		{
			// reef marker was clicked:
			if (OnReefClick != null)
			{
				// SelectMarker runs first, so for an initialized marker its IsSelected assignment
				// happens before the check below.
				SelectMarker(marker);
				if (marker.IsSelected)
				{
					// reef marker was clicked again, therefore start the scene:
					marker.IsSelected = false;
					OnReefClick(marker.gameObject, marker.markerId);
				}
				else
				{
					marker.IsSelected = true;
				}
				
			}
			break;
		}
		}
	}

    public void OnMarkerToolTipState(UIXWidget markerWidget, bool state)
    {
        MapMarker marker = markerWidget.GetComponent<MapMarker>();
        // Start and end are dispatched separately, each only when its own listener is set; other
        // marker types are ignored.
        switch (marker.type)
        {
            case RegionMap.MARKER_TYPE_REEF:
                {
                    if (state && OnReefToolTipStart != null)
                    {
                        OnReefToolTipStart(marker.gameObject);
                    }
                    if (!state && OnToolTipEnd != null)
                    {
                        OnToolTipEnd();
                    }
                    break;
                }
        }
    }

    public void ForceReefToolTip(UIXWidget markerWidget, bool setActive)
    {
        MapMarker marker = markerWidget.GetComponent<MapMarker>();
        if(setActive)
        {
            OnReefToolTipStart(marker.gameObject);
            // Remembers which widget forced its tooltip, so a later call with setActive false can
            // be compared against it.
            _currToolTipMarker = markerWidget;
        }
        else if(_currToolTipMarker == markerWidget)
        {

        }
    }

    #endregion


    #region Other Function

    protected void _AddMarkerListeners(GameObject markerObject)
    {
        // Registers the map's handlers on a marker's widget; the click listener binds to the
        // OnMarkerClick overload that takes a UIXWidget.
        UIXWidget markerWidget = markerObject.GetComponent<UIXWidget>();

        markerWidget.AddDragStartListener(new UIXWidget.OnDragStartListener(OnMarkerDragStart));
        markerWidget.AddDragListener(new UIXWidget.OnDragListener(OnMarkerDrag));
        markerWidget.AddDragEndListener(new UIXWidget.OnDragEndListener(OnMarkerDragEnd));
        markerWidget.AddScrollListener(new UIXWidget.OnScrollListener(OnMarkerScroll));
        markerWidget.AddClickListener(new UIXWidget.OnClickListener(OnMarkerClick));
    }


	// Set the distance factor number
    protected void _SetDistanceFactor(float newDistanceFactor)
    {
        // Skips all work when the factor is unchanged, unless forceCalcDistFac requests a rescale
        // anyway.
        if (newDistanceFactor != _distanceFactor || forceCalcDistFac)
        {
            // Base reef scale, also used as the fallback for unknown marker types.
            float scale = reefMarkerSize * newDistanceFactor;

            int childCount = transform.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                GameObject childObject = child.gameObject;

                MapMarker marker = childObject.GetComponent<MapMarker>();
                if (marker != null)
                {
                    // Z scale stays at 1 for every type, so only the planar size follows the zoom.
                    float scaleXY = scale;
                    float scaleZ = 1.0f;
                    switch (marker.type)
                    {
                        case RegionMap.MARKER_TYPE_REEF_GROUP:
                            scaleXY = groupMarkerSize * newDistanceFactor;
                            break;

                        case RegionMap.MARKER_TYPE_LOCATION:
                            scaleXY = locationMarkerSize * newDistanceFactor;
                            break;

                        case RegionMap.MARKER_TYPE_REEF:
                            // Works out to reefMarkerSize times (0.25 + 0.25 times the factor).
                            // With size 0.125, factor 1 gives 0.0625 and factor 2 gives 0.09375,
                            // so reef markers grow more slowly than the factor.
                            scaleXY *= 0.25f * (1.0f / newDistanceFactor) + 0.25f;

                            // set selected first:
                            if (marker.IsSelected)
                            {
                                // reset to the marker state that was initalized. This makes sure
                                // that navigation points will be resettted to the smaller version:
                                marker.selectScaleInc = Mathf.Max((reefMarkerSize * newDistanceFactor * 2.0f / scaleXY), 1) * marker.initializedSelectScaleInc;
                            }
                            // For a selected marker, the select scale set just above is the ratio
                            // of twice the plain scaled size to this value, floored at 1, times
                            // its initial increment: at factor 1 that is 0.25 / 0.0625 = 4 times
                            // the initial increment.
                            marker.scaleXY = scaleXY;
                            break;

                        // Unknown types are logged and keep the base reef scale.
                        default:
                            if (Debug.isDebugBuild) Debug.Log("Invalid Marker Type.");
                            break;
                    }

                    // Every child with a MapMarker is rescaled, including location and group
                    // markers.
                    child.localScale = new Vector3(scaleXY, scaleXY, scaleZ);
                }
            }

            // The new factor is stored only after all children are rescaled; the refresh request
            // makes the next Update rerun the overlap pass against the new sizes.
            _distanceFactor = newDistanceFactor;

            // also force a reef marker refresh:
            markerForceRefresh = true;
            // Cleared here so a single forced recalculation does not keep rescaling on later
            // unchanged assignments.
            forceCalcDistFac = false;
        }
    }

    #endregion
}
