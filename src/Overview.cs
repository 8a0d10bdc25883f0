/*
 * Drives two scene modes of a reef viewer: scene index 2, where mIsOverview becomes true, works
 * with the medium-resolution reef, and scene index 3 with the high-resolution one. Start registers
 * the instance as mInst. Init then runs InitInternal, which collects reef meshes, animates current
 * textures, builds bounds for colliders, the minimap or OnCalcFinished listeners, places the
 * camera and schedules Enable to swap materials, fog and water. Static members reach instance
 * state through mInst. Tour editing is a state machine in mTourEditState: SelectObjects sets
 * SELECT, StartNewTour leads to NEW, EditTour to EDIT, and saving or closing returns to SELECT.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Overview : MonoBehaviour {
    /// <summary>
    /// These are public static fields, not constants, so any code can reassign them at runtime. The
    /// ones used below go to GameObject.Find, to GOTools child lookups or into Contains tests. For
    /// example, STR_MAIN_MEDRES and STR_MAIN_HIGHRES locate the two reef roots, and STR_MAIN_INFOS,
    /// STR_INFOS_3DOBJECTS and STR_CURRENT form the path to the current meshes.
    /// </summary>
    public static string STR_MAIN_HIGHRES = "highres";
    public static string STR_MAIN_MEDRES = "mediumres";
    public static string STR_MAIN_INTERNAL = "internal";
    public static string STR_MAIN_INFOS = "infos";

    public static string STR_INFOS_3DOBJECTS = "3dobjects";
    public static string STR_INFO_BOATS = "Boats";
    public static string STR_INFO_TOURS = "tours";
    public static string STR_INFO_HOTSPOTS = "hotspots";
    public static string STR_INFO_CURRENTS = "currents";
    public static string STR_INFO_DEPTHS = "depths";

    public static string STR_REEF_PROPS = "props";
    public static string STR_REEF_REEF = "reef";
    public static string STR_REEF_WRECKS = "wrecks";
    /// <summary>
    /// Matched as a substring of lowercased names. It keeps renderers whose names contain it out of
    /// the medium-res bounds and out of the ramp shader settings.
    /// </summary>
    public static string STR_REEF_BLOCK = "block";
    public static string STR_REEF_SAND = "sand";

    /// <summary>
    /// Gets "01" appended to look up the first safari boat by name. IsShipAvailable and
    /// InitInternal try a marker object when that boat is missing.
    /// </summary>
    public static string STR_BOATS_SAFARI = "safariboat";
    public static string STR_BOATS_ZODIAC = "zodiac";

    public static string STR_TOUR_ITEM = "t";
    public static string STR_TOUR_PTS = "tp";

    public static string STR_HOTSPOT = "hot";

    public static string STR_HIGHRES_OVERWATER = "hoverwater";
    public static string STR_HIGHRES_PROPS = "hprops";
    public static string STR_HIGHRES_HIGHLIGHTS = "hhighlights";
    public static string STR_HIGHRES_WRECKS = "hwrecks";
    public static string STR_HIGHRES_CAVES = "hcaves";
    public static string STR_HIGHRES_SAND = "hsand";

    public static string STR_MEDIUMRES_HIGHLIGHTS = "mhighlights";
    public static string STR_MEDIUMRES_WRECKS = "mwrecks";
    public static string STR_MEDIUMRES_CAVES = "mcaves";
    public static string STR_MEDIUMRES_SAND = "msand";

    public static string STR_INFOS_PROPS = "props";
    public static string STR_INFOS_NULLOBJECTS = "nullobjects";
    public static string STR_INFOS_DEPTHS = "depths";
    public static string STR_INFOS_TRUENORTH = "truenorth";
    public static string STR_INFOS_TRUENORTHARROW = "arrow";

    public static string STR_INFOS_ENTRIES = "entries";

    /// <summary>
    /// Passed as the time-of-day key to both GOTools culling-mask setters during InitInternal.
    /// Because it is a mutable static, the value it holds at init time is the one used.
    /// </summary>
    public static string STR_TIMEOFDAY = "noon";
    public static string STR_CURRENT = "currents";
    public static string STR_CURRENT_MORNING = "morning";
    public static string STR_CURRENT_NOON = "noon";
    public static string STR_CURRENT_AFTERNOON = "afternoon";

    /// <summary>
    /// Layer name strings. AddBoundingColliders and AddTopColliderPlane look up the literal
    /// "Collider" instead of STR_LAYER_COLLIDER, so changing this value alone does not move those
    /// planes to another layer.
    /// </summary>
    public static string STR_LAYER_ABOVE_SEA_LEVEL_LAYER = "Above Sea Level Layer";
    public static string STR_LAYER_BENEATH_SEA_LEVEL_LAYER = "Beneath Sea Level Layer";
    public static string STR_LAYER_MAP_LAYER = "Map Layer";
    public static string STR_LAYER_DEEP_WATER_PLANE_LAYER = "Deep Water Plane Layer";
    public static string STR_LAYER_REEFMAP_LAYER = "Reefmap Layer";
    public static string STR_LAYER_COMPASS_ROSE_LAYER = "Compass Rose Layer";
    public static string STR_LAYER_HOTSPOT_LAYER = "Hotspot Layer";
    public static string STR_LAYER_SKY_LAYER = "Sky Layer";
    public static string STR_LAYER_FISH_LAYER = "Fish Layer";
    public static string STR_LAYER_SHIPS = "Ships";
    public static string STR_LAYER_NGUI = "NGUI";
    public static string STR_LAYER_COLLIDER = "Collider";

    /// <summary>
    /// Has the same text as the literal "App Config" that InitInternal and the save methods pass to
    /// GameObject.Find to reach the ReefBundle. Those calls do not read this field.
    /// </summary>
    public static string STR_APP_CONFIG = "App Config";

    public enum SeasonState
    {
        spring = 0,
        summer = 1,
        autumn = 2,
        winter = 3,
    }

    public static SeasonState SEASON = SeasonState.winter;

	public static string STR_LAYER_DIVE_MODE_CLICKABLE_LAYER = "Dive Mode Clickable Layer";
    public static string STR_LAYER_OVERVIEW_MODE_LAYER = "Overview Mode Layer";
    public static string STR_LAYER_OVERVIEW_MODE_CLICKABLE_LAYER = "Overview Mode Clickable Layer";

    public static string STR_LAYER_MORNING_LAYER = "Morning Layer";
    public static string STR_LAYER_NOON_LAYER = "Noon Layer";
    public static string STR_LAYER_AFTERNOON_LAYER = "Afternoon Layer";
    public static string STR_LAYER_INVISIBLE_LAYER = "Invisible Layer";
    public static string STR_LAYER_ALAWAY_VISIBLE_LAYER = "AlwaysVisible Layer";
    public static string STR_LAYER_DIVING_3D_MAP_LAYER = "Diving3DMapLayer";

    public float INIT_HEIGHT = 50f;	
    public float OVERVIEW_STARTUP_TIME = 1;
    /// <summary>
    /// Inspector reference. When it is left null, InitInternal and CameraFlyToPosition look up the
    /// "App Controller" object and cache its AppController here. Its appState decides whether
    /// camera moves go to the overview rig or to the diving camera controller.
    /// </summary>
    public AppController appController = null;
	
    public enum TourObject_type
    {
        TourObject_NONE = 0,
        TourObject_TOUR,
        TourObject_HOTSPOT,
    }
    public enum Touredit_type
    {
        Touredit_NONE,
        Touredit_SELECT,
        Touredit_EDIT,
        Touredit_NEW
    }

    /// <summary>
    /// Edit state of the tour editor, starting at NONE. SelectObjects is the only method that sets
    /// SELECT. StartNewTourInternal (to NEW) and EditTour (to EDIT) leave only from SELECT. Most
    /// tour methods check this value first and do nothing when it does not match.
    /// </summary>
    protected Touredit_type mTourEditState = Touredit_type.Touredit_NONE;
    /// <summary>
    /// Set by StartNewTour before the delayed StartNewTourInternal runs, and returned by
    /// GetTourEditObjectType. It is stored even when the state check then skips starting a new
    /// tour.
    /// </summary>
    protected TourObject_type mTourObjectType = TourObject_type.TourObject_NONE;

    protected Vector3 mCamPos = Vector3.zero;
    protected Vector3 mCamPosOld = Vector3.zero;
    protected Vector3 mCamTarget = Vector3.zero;
    protected float mStartupAnimTime = 0.0f;
    
    /// <summary>
    /// True only when InitInternal ran in scene index 2. Enable passes it to SetEnabled. The
    /// AddClick*Listener methods register listeners only while it is true.
    /// </summary>
    public bool mIsOverview;
    /// <summary>
    /// Component on the "TransformMarker" object, found in InitInternal. The tour and edit methods
    /// call it directly, so that object must exist before they run.
    /// </summary>
    protected TransformMarker mTransformMarker;

    /// <summary>
    /// Set in Start. Every static method that touches instance state goes through it, so such calls
    /// require an Overview in the scene to have run Start.
    /// </summary>
    public static Overview mInst = null;
    /// <summary>
    /// Optional plane moved by SetDepthPlane, which checks it for null before use.
    /// </summary>
    public GameObject DepthPlane;
    /// <summary>
    /// SetReefRampShader reads it through mInst and assigns it to the _RampTex slot of the reef
    /// materials.
    /// </summary>
    public Texture RampTexture;
	
    [HideInInspector]
    public GameObject[] mCurrents = new GameObject[4];

    /// <summary>
    /// _MediumResObject is assigned by GameObject.Find in both SetupCurrentTextureUVAnimation and
    /// InitInternal. It is therefore set in either scene when the object exists. SetEnabled does
    /// nothing while it is null.
    /// </summary>
    [HideInInspector] public GameObject _MediumResObject;
    [HideInInspector] public GameObject _HighResObject;
	
    /// <summary>
    /// Static lists of reef meshes collected by the mr### and hr### name patterns. InitInternal
    /// clears each list before refilling it, so repeated initialisation adds no duplicates. The
    /// texture default methods walk these lists.
    /// </summary>
    public static List<GameObject> _MediumResMeshes = new List<GameObject>();
    public static List<GameObject> _HighResMeshes = new List<GameObject>();

    /// <summary>
    /// Holds a Material: the shared material of the first mr### child, cached by SetReefShader on
    /// its first OverviewTexture call. While it is non-null, later calls skip the texture copying,
    /// and DiveModeTexture mode uses ReefDiveModeShader.
    /// </summary>
    [HideInInspector] public Material ReefOverviewShader;
    [HideInInspector] public Material ReefDiveModeShader;
    /// <summary>
    /// Receives the cached reef material's textures. It is the material that OverviewTexture mode
    /// assigns to the reef meshes.
    /// </summary>
    public Material m_OverrideReefDefaultOverviewMaterial;
    public Material ReefGreyscaleShader;
    public Material ReefDepthShader;
    public Material ReefMaxDepthShader;

    /// <summary>
    /// Selects which material SetReefShader assigns when it is given no shader name.
    /// </summary>
    public enum ReefShaderMode
    {
        OverviewTexture,
        DiveModeTexture,
        Greyscale,
        Depth,
        MaxDepth,
    }

    /// <summary>
    /// Listeners receive the combined medium-res bounds that InitInternal computes in scene index
    /// 2.
    /// </summary>
    public delegate void OnCalcFinishedListener(Bounds b);
    /// <summary>
    /// Static multicast delegate. Subscribers stay registered across instances and scene loads
    /// until RemoveOnCalcFinishedListener takes them off.
    /// </summary>
    public static OnCalcFinishedListener _onCalcFinished;


    /// <summary>
    /// Key passed to ReefBundle.FindReefTour when InitInternal runs in scene index 3. A null or
    /// empty value makes InitInternal place the camera at the safari boat or at a static tour
    /// instead. If the lookup returns null, the camera is not moved there.
    /// </summary>
    public static string tourAtStart = string.Empty;

    /// <summary>
    /// Using += on a null delegate creates it, so the first listener needs no setup. Subscribing
    /// the same listener twice makes it fire twice.
    /// </summary>
    public static void AddOnCalcFinishedListener( OnCalcFinishedListener listener ) {
	    _onCalcFinished += listener;
	}
    public static void RemoveOnCalcFinishedListener( OnCalcFinishedListener listener ) {
	    _onCalcFinished -= listener;
	}

    /// <summary>
    /// Invokes every listener with the bounds. The null check covers the case where no one has
    /// subscribed.
    /// </summary>
    public void OnCalcBoundsFinished(Bounds b) {
	    if(_onCalcFinished != null ) {
		    _onCalcFinished(b);
		}
	}

    /// <summary>
    /// Depth-first walk that adds each child after its own descendants and never adds the root
    /// itself. For A with child B, which has child C, a call on A appends C and then B. The list is
    /// only appended to, so callers pass an empty list to avoid stale entries.
    /// </summary>
    public static void GetAllChilds(GameObject transformForSearch, ref List<GameObject> childList)
    {
        foreach (Transform child in transformForSearch.transform)
        {		
            GetAllChilds(child.gameObject, ref childList);
            childList.Add (child.gameObject);
        }
    }

    /// <summary>
    /// Static, so it outlives the instance. Start resets it to false, and InitInternal sets it true
    /// at its end so that later Init calls skip the work.
    /// </summary>
    public static bool mInit = false;

    /// <summary>
    /// Entry point for other code. When no instance has run Start yet, it only logs, so calling it
    /// before Start has no effect.
    /// </summary>
    public static void Init()
    {
        if (Overview.mInst)
        {
            if (Debug.isDebugBuild)
                Debug.Log("Overview.cs:: Init() - mInst exists. Frame = " + Time.frameCount);
            mInst.InitInternal();
        }
        else
        {
            if (Debug.isDebugBuild)
                Debug.Log("Overview.cs:: Init()- mInst is NULL. Frame = " + Time.frameCount);
        }
    }

    // Use this for initialization
    void Start() {
        if(Debug.isDebugBuild && Application.loadedLevel == 3)
        {
            Debug.Log("start diving: " + Time.realtimeSinceStartup);
        }
        if (Debug.isDebugBuild)
            Debug.Log("Overview.cs:: Start() - Frame=" + Time.frameCount);

        // Registering mInst and clearing mInit here means that each newly started Overview redoes
        // InitInternal on its next Init call.
        mInst = this;
        mInit = false;
    }

    /// <summary>
    /// Fires onEnabledOverview with true here and with false in OnDisable, so listeners can follow
    /// the component's enabled state.
    /// </summary>
    void OnEnable() {
		EventManager.instance.fire("onEnabledOverview", true);
    }

    void OnDisable() {
		EventManager.instance.fire("onEnabledOverview", false);
	}

    /// <summary>
    /// Places four copies of ColliderPlane around combinedBounds at its center height. Each copy is
    /// moved inward by offsetPercentage of the box size on its axis. With min.x -100, size.x 200
    /// and 0.03, the X planes sit at 94 and -94. The X planes are turned about Y and scaled to
    /// depth by height. The Z planes keep identity rotation and are scaled to width by height.
    /// </summary>
    private void AddBoundingColliders(Bounds combinedBounds, GameObject ColliderPlane, float offsetPercentage)
    {
        GameObject GO_frontCollider = (GameObject)Instantiate(ColliderPlane, new Vector3(combinedBounds.max.x - combinedBounds.size.x * offsetPercentage, combinedBounds.center.y, combinedBounds.center.z), Quaternion.Euler(0, 90.01f, 0));
        GO_frontCollider.name = "FrontCollider";
        GO_frontCollider.layer = LayerMask.NameToLayer("Collider");
        if (GO_frontCollider != null)
        {
            GO_frontCollider.transform.localScale = new Vector3(combinedBounds.size.z, combinedBounds.size.y, 1);
        }
        GameObject GO_backCollider = (GameObject)Instantiate(ColliderPlane, new Vector3(combinedBounds.min.x + combinedBounds.size.x * offsetPercentage, combinedBounds.center.y, combinedBounds.center.z), Quaternion.Euler(0, 90.01f, 0));
        GO_backCollider.name = "BackCollider";
        GO_backCollider.layer = LayerMask.NameToLayer("Collider");
        if (GO_backCollider != null)
        {
            GO_backCollider.transform.localScale = new Vector3(combinedBounds.size.z, combinedBounds.size.y, 1);
        }
        GameObject GO_leftCollider = (GameObject)Instantiate(ColliderPlane, new Vector3(combinedBounds.center.x, combinedBounds.center.y, combinedBounds.min.z + combinedBounds.size.z * offsetPercentage), Quaternion.Euler(0, 0, 0));
        GO_leftCollider.name = "LeftCollider";
        GO_leftCollider.layer = LayerMask.NameToLayer("Collider");
        if (GO_leftCollider != null)
        {
            GO_leftCollider.transform.localScale = new Vector3(combinedBounds.size.x, combinedBounds.size.y, 1);
        }
        GameObject GO_rightCollider = (GameObject)Instantiate(ColliderPlane, new Vector3(combinedBounds.center.x, combinedBounds.center.y, combinedBounds.max.z - combinedBounds.size.z * offsetPercentage), Quaternion.Euler(0, 0, 0));
        GO_rightCollider.name = "RightCollider";
        GO_rightCollider.layer = LayerMask.NameToLayer("Collider");
        if (GO_rightCollider != null)
        {
            GO_rightCollider.transform.localScale = new Vector3(combinedBounds.size.x, combinedBounds.size.y, 1);
        }
    }

    /// <summary>
    /// Places one copy of ColliderPlane over the center of the bounds at a fixed world height of
    /// 14. It is put on the "Collider" layer and scaled by the Z and X sizes of the bounds.
    /// </summary>
    private void AddTopColliderPlane(Bounds combinedBounds, GameObject ColliderPlane)
    {
        GameObject GO_frontCollider = (GameObject)Instantiate(ColliderPlane, new Vector3(combinedBounds.center.x, 14, combinedBounds.center.z), Quaternion.Euler(90, 90, 0));
        GO_frontCollider.name = "TopCollider";
        GO_frontCollider.layer = LayerMask.NameToLayer("Collider");
        if (GO_frontCollider != null)
        {
            GO_frontCollider.transform.localScale = new Vector3(combinedBounds.size.z, combinedBounds.size.x, 1);
        }


    }

    /// <summary>
    /// Walks from the parent of the medium-res root through infos and 3dobjects to currents,
    /// returning with an error log at the first missing level. It adds a TextureUVAnimator to each
    /// matching child that has a renderer and no animator yet, so repeated inits do not stack
    /// animators. It also refreshes _MediumResObject, which SetEnabled depends on.
    /// </summary>
    private void SetupCurrentTextureUVAnimation(Vector2 animSpeed)
    {
        List<GameObject> matches = new List<GameObject>();

        _MediumResObject = GameObject.Find(STR_MAIN_MEDRES);
        GameObject MainParent = _MediumResObject.transform.parent.gameObject;
        if (MainParent != null)
        {
            GameObject infoParent = GOTools.getChildGameObjectByName(MainParent, STR_MAIN_INFOS);
            if (infoParent == null)
            {
                Debug.LogError("infos Parent Object not found!!!");
                return;
            }
            GameObject objParent = GOTools.getChildGameObjectByName(infoParent, STR_INFOS_3DOBJECTS);
            if (objParent == null)
            {
                Debug.LogError("Infos/3DObjects Parent Object not found!!!");
                return;
            }
            GameObject currentParent = GOTools.getChildGameObjectByName(objParent, STR_CURRENT);
            if (currentParent == null)
            {
                Debug.LogError("Infos/3DObjects/currents Parent Object not found!!!");
                return;
            }
            matches.Clear();
            // Three name patterns are collected into one list. Each is a two-letter prefix
            // followed by three digits.
            GOTools.parseMatchingChildrenToList(currentParent, @"ca\d{3}", ref matches);
            GOTools.parseMatchingChildrenToList(currentParent, @"cm\d{3}", ref matches);
            GOTools.parseMatchingChildrenToList(currentParent, @"cn\d{3}", ref matches);

            foreach (GameObject match in matches)
            {
                if (match.GetComponent<TextureUVAnimator>() == false)
                {
                    if (match.renderer != null)
                    {
                        TextureUVAnimator textureAnimator = match.AddComponent<TextureUVAnimator>();
                        textureAnimator.animationSpeed = animSpeed;
                        // The final speed scales animSpeed by the three characters after the
                        // prefix, read as an integer, divided by 200. For "ca100" with animSpeed
                        // (0, -0.5), 100/200 = 0.5 gives (0, -0.25). "ca200" keeps the speed as
                        // given, and "ca000" stops the motion.
                        textureAnimator.animationSpeed = animSpeed * Convert.ToInt32(match.name.Substring(2, 3)) / 200f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up the first safari boat by name, then the marker object. Returns true when one exists
    /// at a non-zero position, so a boat placed exactly at the world origin counts as unavailable.
    /// </summary>
    public bool IsShipAvailable()
    {
        Vector3 shipPos = Vector3.zero;

        GameObject ShipBoat = GameObject.Find(STR_BOATS_SAFARI + "01");
        if (ShipBoat == null)
        {
            ShipBoat = GameObject.Find("MARKER_SHIP_SB_1");
        }
        if (ShipBoat != null)
        {
            if (Debug.isDebugBuild)
                Debug.Log("Found Position of " + STR_BOATS_SAFARI + "01" + " at " + ShipBoat.transform.position);
            shipPos = ShipBoat.transform.position;
        }

        if (shipPos != Vector3.zero)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Also requires the tour to allow entry from the safari boat. JumpToTour uses the result to
    /// choose between a minimum camera zoom of 0.1 and a zoom reset.
    /// </summary>
    public bool IsShipAvailable(ReefConfig.Tour tour)
    {
        if (IsShipAvailable() && tour.entrySafariBoat == true)
            return true;
        return false;
    }

    /// <summary>
    /// Fills empty texture slots on each medium-res mesh with defaults loaded from Resources. A
    /// slot is touched only when the material has the property and its texture is null, so textures
    /// already assigned stay. Accessing renderer.material gives each renderer its own material
    /// instance, so the assignments apply per mesh.
    /// </summary>
    public void SetReefTexturesOverview()
    {
        if (Debug.isDebugBuild)
            Debug.Log("SetReefTexturesOverview");

        for (int i = 0; i < _MediumResMeshes.Count; i++)
        {
            if (_MediumResMeshes[i].renderer.material.HasProperty("_MainTex1") && _MediumResMeshes[i].renderer.material.GetTexture("_MainTex1") == null)
            {
                try
                {
                    // When the resource is missing, Resources.Load returns null and the slot stays
                    // empty. The catch only handles exceptions thrown by these calls.
                    _MediumResMeshes[i].renderer.material.SetTexture("_MainTex1", Resources.Load("DefaultBundleTextures/BergkorallenTex") as Texture);
                }
                catch (Exception)
                {
                    Debug.Log("loading of default reef texture failed");
                }
            }
            if (_MediumResMeshes[i].renderer.material.HasProperty("_MainTex2") && _MediumResMeshes[i].renderer.material.GetTexture("_MainTex2") == null)
            {
                try
                {
                    _MediumResMeshes[i].renderer.material.SetTexture("_MainTex2", Resources.Load("DefaultBundleTextures/SandWhite 1kx1k") as Texture);
                }
                catch (Exception)
                {
                    Debug.Log("loading of default reef texture failed");
                }
            }

            if (_MediumResMeshes[i].renderer.material.HasProperty("_MainTex3") && _MediumResMeshes[i].renderer.material.GetTexture("_MainTex3") == null)
            {
                try
                {
                    _MediumResMeshes[i].renderer.material.SetTexture("_MainTex3", Resources.Load("DefaultBundleTextures/CavernTex") as Texture);
                }
                catch (Exception)
                {
                    Debug.Log("loading of default reef texture failed");
                }
            }

            if (_MediumResMeshes[i].renderer.material.HasProperty("_MainTex4") && _MediumResMeshes[i].renderer.material.GetTexture("_MainTex4") == null)
            {
                try
                {
                    _MediumResMeshes[i].renderer.material.SetTexture("_MainTex4", Resources.Load("DefaultBundleTextures/T5_diffuse - Medium") as Texture);
                }
                catch (Exception)
                {
                    Debug.Log("loading of default reef texture failed");
                }
            }

            if (_MediumResMeshes[i].renderer.material.HasProperty("_BumpTiledTex") && _MediumResMeshes[i].renderer.material.GetTexture("_BumpTiledTex") == null)
            {
                try
                {
                    _MediumResMeshes[i].renderer.material.SetTexture("_BumpTiledTex", Resources.Load("DefaultBundleTextures/SplatNormal01") as Texture);
                }
                catch (Exception)
                {
                    Debug.Log("loading of default reef texture failed");
                }
            }
        }

        // The block mesh uses plain _MainTex and _BumpMap slots rather than the splat slots above,
        // so it gets its own defaults. Both properties must exist before either is filled.
        GameObject blockMesh = GOTools.getChildGameObjectByName(_MediumResObject, "mblock");
        if(blockMesh != null)
        {
            if(blockMesh.renderer.material.HasProperty("_BumpMap") && blockMesh.renderer.material.HasProperty("_MainTex"))
            {
                if(blockMesh.renderer.material.GetTexture("_BumpMap") == null)
                {
                    try
                    {
                        blockMesh.renderer.material.SetTexture("_BumpMap", Resources.Load("DefaultBundleTextures/EG_DAH017_Canyon_Block_NM") as Texture);
                    }
                    catch (Exception)
                    {
                        Debug.Log("loading of default reef texture failed");
                    }
                }

                if (blockMesh.renderer.material.GetTexture("_MainTex") == null)
                {
                    try
                    {
                        blockMesh.renderer.material.SetTexture("_MainTex", Resources.Load("DefaultBundleTextures/EG_DAH017_Canyon_Block_TM") as Texture);
                    }
                    catch (Exception)
                    {
                        Debug.Log("loading of default reef texture failed");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the same fill-empty-slots rule as SetReefTexturesOverview to the high-res meshes. It
    /// uses three splat slots and _BumpTex instead of _BumpTiledTex. Entries that are destroyed or
    /// have no renderer are skipped.
    /// </summary>
    public void SetReefTexturesDiving()
    {
        if (Debug.isDebugBuild)
            Debug.Log("SetReefTexturesDiving count: " + _HighResMeshes.Count);
        for (int i = 0; i < _HighResMeshes.Count; i++)
        {
            Debug.Log("setting texture for go: " + _HighResMeshes[i].name);
            if (_HighResMeshes[i] != null && _HighResMeshes[i].renderer != null)
            {
                if (_HighResMeshes[i].renderer.material.HasProperty("_MainTex1") && _HighResMeshes[i].renderer.material.GetTexture("_MainTex1") == null)
                {
                    try
                    {
                        _HighResMeshes[i].renderer.material.SetTexture("_MainTex1", Resources.Load("DefaultBundleTextures/BergkorallenTex") as Texture);
                    }
                    catch (Exception)
                    {
                        Debug.LogError("loading of default texture failed");
                    }
                }
                if (_HighResMeshes[i].renderer.material.HasProperty("_MainTex2") && _HighResMeshes[i].renderer.material.GetTexture("_MainTex2") == null)
                {
                    try
                    {
                        _HighResMeshes[i].renderer.material.SetTexture("_MainTex2", Resources.Load("DefaultBundleTextures/SandWhite 1kx1k") as Texture);
                    }
                    catch (Exception)
                    {
                        Debug.LogError("loading of default texture failed");
                    }
                }
                if (_HighResMeshes[i].renderer.material.HasProperty("_MainTex3") && _HighResMeshes[i].renderer.material.GetTexture("_MainTex3") == null)
                {
                    try
                    {
                        _HighResMeshes[i].renderer.material.SetTexture("_MainTex3", Resources.Load("DefaultBundleTextures/CavernTex") as Texture);
                    }
                    catch (Exception)
                    {
                        Debug.Log("loading of default texture failed");
                    }
                }
                if (_HighResMeshes[i].renderer.material.HasProperty("_BumpTex") && _HighResMeshes[i].renderer.material.GetTexture("_BumpTex") == null)
                {
                    try
                    {
                        _HighResMeshes[i].renderer.material.SetTexture("_BumpTex", Resources.Load("DefaultBundleTextures/SplatNormal01") as Texture);
                    }
                    catch (Exception)
                    {
                        Debug.Log("loading of default texture failed");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Steps run in a fixed order. First it gathers references and meshes, animates the currents,
    /// computes bounds and initialises the tour markers. Then it places the camera, sets culling,
    /// schedules Enable, moves the depth plane and raises hotspot colliders. When mInit is already
    /// true, only the error log in the else branch runs.
    /// </summary>
    public void InitInternal()
    {
        float startTime = Time.time;

        if (Debug.isDebugBuild)
            Debug.Log("InitInternal: Overview.mInit? " + mInit);
        if (!mInit)
        {
            // Scene index 2 is the one treated as overview. Enable later passes this flag to
            // SetEnabled.
            mIsOverview = (Application.loadedLevel == 2);
            if (Debug.isDebugBuild)
                Debug.Log("Overview.cs::InitInternal(): mIsOverview = (divingTool == null) = " + mIsOverview);

            if (appController == null)
            {
                GameObject AppCont = GameObject.Find("App Controller");
                if (AppCont != null)
                {
                    if (Debug.isDebugBuild)
                        Debug.Log("Overview.cs::InitInternal(): AppController GameObject Found.");
                    appController = AppCont.GetComponent<AppController>();
                }
            }

            GameObject TransformMarkerGO = GameObject.Find("TransformMarker");
            if (TransformMarkerGO != null)
            {
                mTransformMarker = TransformMarkerGO.GetComponent<TransformMarker>();
            }
            else
            {
                if (Debug.isDebugBuild)
                    Debug.LogError("Error Transform Marker not found!");
            }




            if (Application.loadedLevel == 3)
            {
                _HighResObject = GameObject.Find(STR_MAIN_HIGHRES);
                if (_HighResObject == null)
                {
                    if (Debug.isDebugBuild)
                        Debug.LogError("No " + STR_MAIN_HIGHRES + " object found!");
                }
                else
                {
                    // Cleared first because the list is static and keeps entries from earlier
                    // inits. GOTools then collects the hr### children into it.
                    _HighResMeshes.Clear();
                    GOTools.parseMatchingChildrenToList(_HighResObject, @"hr\d{3}", ref _HighResMeshes);
                    if (Debug.isDebugBuild)
                        Debug.Log("Overview.cs:: InitInternal(): Found a total of " + _HighResMeshes.Count + " child objects (leaf nodes) of Highres Object.");
                }
            }

            if (Application.loadedLevel == 2)
            {
                _MediumResObject = GameObject.Find(STR_MAIN_MEDRES);
                if (_MediumResObject != null)
                {
                    _MediumResMeshes.Clear();
                    GOTools.parseMatchingChildrenToList(_MediumResObject, @"mr\d{3}", ref _MediumResMeshes);
                    if (Debug.isDebugBuild)
                        Debug.Log("Overview.cs:: InitInternal(): Found a total of " + _MediumResMeshes.Count + " child objects (leaf nodes) of Mediumres Object.");
                }
            }

            // Runs in both scenes. The speed (0, -0.5) is scaled per mesh by the number in its
            // name.
            SetupCurrentTextureUVAnimation(new Vector2(0.0f, -0.5f));

            if (Application.loadedLevel == 3 && _HighResObject != null)
            {
                // The bounds start as a zero-size box at the root's position, so the root position
                // always lies inside the result. With the root at (0,0,0) and one child spanning x
                // 10..20, the combined x range is 0..20. The root's own renderer is left out.
                Bounds combinedBoundsHighres = new Bounds(_HighResObject.transform.position, new Vector3(0, 0, 0));
                Renderer[] rendererBoundsHighres = _HighResObject.GetComponentsInChildren<Renderer>();
                foreach (Renderer rBoundHighres in rendererBoundsHighres)
                {
                    if (rBoundHighres != _HighResObject.renderer)
                    {
                        combinedBoundsHighres.Encapsulate(rBoundHighres.bounds);
                    }
                }

                GameObject ColliderPlaneHighres = GameObject.Find("DiveBoxLimitsCollider");
                // Boundary planes are generated only when the high-res model has no hcollider001
                // child of its own. The template plane is then deactivated, and only its four
                // active copies remain.
                if (ColliderPlaneHighres != null && GOTools.getChildGameObjectByName(_HighResObject, "hcollider001") == null)
                {
                    AddBoundingColliders(combinedBoundsHighres, ColliderPlaneHighres, 0.03f);
                    ColliderPlaneHighres.SetActive(false);
                }


                // A second bounds pass for the minimap uses only the hr### and ho### meshes that
                // have renderers. It again starts from the root position and runs only when a
                // MinimapController exists.
                Bounds defaultHiResMeshBounds = new Bounds(_HighResObject.transform.position, new Vector3(0, 0, 0));
                List<GameObject> hiResMeshes = new List<GameObject>();
                GOTools.parseMatchingChildrenToList(_HighResObject, @"hr\d{3}", ref hiResMeshes);
                GOTools.parseMatchingChildrenToList(_HighResObject, @"ho\d{3}", ref hiResMeshes);

                MinimapController mc = FindObjectOfType<MinimapController>();
                if (mc)
                {
                    if (_HighResObject != null)
                    {
                        foreach (GameObject GO in hiResMeshes)
                        {
                            if (GO.renderer != _HighResObject.renderer && GO.renderer != null)
                            {
                                defaultHiResMeshBounds.Encapsulate(GO.renderer.bounds);
                            }
                        }
                    }
                    // The minimap receives the bounds and is told to apply them. When no mesh
                    // matched, it gets the zero-size box at the root position.
                    mc.hiResMeshBounds = defaultHiResMeshBounds;
                    mc.OverrideMapBounds();
                }
                else
                {
                    if (Debug.isDebugBuild)
                        Debug.Log("Minimap Controller not found!");
                }
            }

            if (Application.loadedLevel == 2)
            {
                if (_MediumResObject != null)
                {
                    Bounds combinedBoundsMedres = new Bounds(_MediumResObject.transform.position, new Vector3(0, 0, 0));
                    Renderer[] rendererBoundsMedres = _MediumResObject.GetComponentsInChildren<Renderer>();
                    foreach (Renderer rBoundMedres in rendererBoundsMedres)
                    {
                        // Renderers whose lowercased name contains "block" are left out, so the
                        // listeners' bounds cover the reef without the block mesh.
                        if (rBoundMedres != _MediumResObject.renderer && !rBoundMedres.name.ToLower().Contains(STR_REEF_BLOCK))
                        {
                            combinedBoundsMedres.Encapsulate(rBoundMedres.bounds);
                        }
                    }

                    // Only scene index 2 notifies OnCalcFinished listeners, and only when the
                    // medium-res root exists.
                    OnCalcBoundsFinished(combinedBoundsMedres);
                }

                GOTools.SetCameraCullingMaskForOverviewMode(STR_TIMEOFDAY);
            }

            // The tour markers are set up before the camera placement below and before Enable,
            // which calls SelectObjects on the same TransformMarker.
            mTransformMarker.InitTourTransformObjects();
            mTransformMarker.InitTourTransformMarkers();

            if (Application.loadedLevel == 3)
            {
                // Without a start tour, the camera flies to the safari boat if one sits at a
                // non-zero position. Otherwise it jumps to a static tour from the reef bundle, or
                // falls back to a fixed camera pose.
                if (tourAtStart == null || tourAtStart.Equals(string.Empty))
                {
                    Vector3 shipPos = Vector3.zero;

                    GameObject ShipBoat = GameObject.Find(STR_BOATS_SAFARI + "01");
                    if (ShipBoat == null)
                    {
                        ShipBoat = GameObject.Find("MARKER_SHIP_SB_1");
                    }

                    if (Debug.isDebugBuild)
                        Debug.Log("SHIP NAME: " + STR_BOATS_SAFARI);
                    if (ShipBoat != null)
                    {
                        if (Debug.isDebugBuild)
                            Debug.Log("Found Position of " + STR_BOATS_SAFARI + "01" + " at " + ShipBoat.transform.position);
                        shipPos = ShipBoat.transform.position;
                    }

                    if (shipPos != Vector3.zero)
                    {
                        if (Debug.isDebugBuild)
                            Debug.Log(">>>>>>>>>>> FLY TO SHIP POS: " + shipPos);
                        CameraFlyToPosition(shipPos, Vector3.zero);
                    }
                    else
                    {
                        GameObject go = GameObject.Find("App Config");
                        ReefBundle bundle = go.GetComponent<ReefBundle>();
                        if (bundle != null && bundle.reef != null)
                        {
                            ReefConfig.Tour tourForJump = null;
                            if (bundle.reef.staticTours != null && bundle.reef.staticTours.Count > 0)
                            {
                                if (Debug.isDebugBuild)
                                    Debug.Log("Found tour");
                                // Each tour with a non-empty track replaces the candidate. The
                                // loop stops at the first tour whose first track point lies within
                                // 200 units of the origin. With tours at distances 500, 150 and
                                // 80, the one at 150 is chosen. If all are 200 or more away, the
                                // last tour with a track wins.
                                foreach (ReefConfig.Tour tour in bundle.reef.staticTours)
                                {
                                    if (tour != null && tour.track != null && tour.track.Count > 0)
                                    {
                                        tourForJump = tour;
                                        if (Vector3.Distance(tourForJump.track[0].AsVector3(), Vector3.zero) < 200)
                                            break;
                                    }
                                }
                            }
                            if (tourForJump != null)
                            {
                                JumpToTour(tourForJump);
                            }
                            else
                            {
                                if (Debug.isDebugBuild)
                                    Debug.Log("setting crappy cam starting postion");
                                // CameraFlyToPosition turns position (0,1,0) with target (5,1,0)
                                // into a view direction of (-1, -0.03, 0) normalised, about
                                // (-0.9996, -0.03, 0).
                                CameraFlyToPosition(new Vector3(0, 1, 0), new Vector3(5, 1, 0));
                            }
                        }
                    }
                }
                else
                {
                    GameObject go = GameObject.Find("App Config");
                    if (go != null)
                    {
                        ReefBundle bundle = go.GetComponent<ReefBundle>();
                        if (bundle != null)
                        {
                            // The second argument is passed as false. When no tour matches, the
                            // camera is left where it is.
                            ReefConfig.Tour findTour = bundle.FindReefTour(tourAtStart, false);
                            if (findTour != null)
                            {
                                JumpToTour(findTour);
                            }
                        }
                    }
                }


                // The loading screen is hidden only in scene index 3, after the camera has been
                // placed.
                GameObject loadingScreen = GameObject.Find("LoadingScreen");
                loadingScreen.GetComponent<SetRandomFullscreenImage>().Hide();
            }
			
			if (Application.loadedLevel == 3)
            {
				Debug.Log("SettingCullingMaskTo: " + STR_TIMEOFDAY);
                // The diving culling mask uses the same time-of-day key as the overview culling
                // set in scene index 2.
                GOTools.SetCameraCullingMaskForDivingMode(STR_TIMEOFDAY);
            }

            if (Debug.isDebugBuild)
                Debug.Log("Overview.cs::InitInternal(): Invoking Enable() in 100 ms");
            // Unity's Invoke runs Enable a tenth of a second later rather than within this call.
            // SetEnabled and the onLoadedOverview event therefore happen after InitInternal
            // returns.
            Invoke("Enable", 0.1f);

            // SetDepthPlane negates its argument, so -1000 puts the depth plane at y = 1000.
            SetDepthPlane(-1000f);

            // Hotspot markers are found by a name substring, and each one needs a BoxCollider. The
            // collider center is raised by 0.5 in local space. This runs once per init, so markers
            // created later through AddHotspot are not adjusted here.
            MarkerObject[] allObjects = FindObjectsOfType<MarkerObject>();
            foreach (MarkerObject marker in allObjects)
            {
                if (marker.name.Contains("MARKER_HOTSPOT"))
                {
                    BoxCollider boxcol = marker.GetComponent<BoxCollider>();
                    Vector3 boxcenter = boxcol.center;
                    boxcenter.y += 0.5f;
                    boxcol.center = boxcenter;
                }
            }

            // Set only at the end. If an earlier step throws, the next Init call retries the whole
            // sequence.
            mInit = true;
        }
        else
        {
            if (Debug.isDebugBuild)
                Debug.LogError("No overview object found!");
        }

        if (Debug.isDebugBuild)
            Debug.Log("Overview Init processing time: " + (Time.time - startTime));
    }

    /// <summary>
    /// First assigns ReefDepthShader to the reef's matching meshes. It then sets the ramp texture,
    /// maximum depth and intensity on the shared material of every descendant renderer. Names
    /// containing "block" or "mhl", and children of objects named with "props", are excluded.
    /// Because sharedMaterial is written, every renderer using that material sees the values.
    /// </summary>
    public static void SetReefRampShader(GameObject reef, float max_depth, float intensity)
    {
        SetReefShader(reef, string.Empty, ReefShaderMode.Depth);
        List<GameObject> childs = new List<GameObject>();
        GetAllChilds(reef, ref childs);
        foreach(GameObject child in childs)
        {
            if (child.renderer != null 
                && !child.name.ToLower().Contains(STR_REEF_BLOCK)
                && !child.name.ToLower().Contains("mhl")
                && !child.transform.parent.name.ToLower().Contains("props") 
                )
            {
                child.renderer.sharedMaterial.SetTexture("_RampTex", mInst.RampTexture);

                child.renderer.sharedMaterial.SetFloat("_MaxDepth", max_depth);
                child.renderer.sharedMaterial.SetFloat("_Intensity", intensity);
            }
        }
    }

    /// <summary>
    /// A non-empty strShader swaps only the shader on each matching mesh's shared material. An
    /// empty one picks a whole material by shaderMode and assigns it as the shared material. A null
    /// reef does nothing. Meshes come from five name patterns (hr, hc, mr, mo and mc followed by
    /// three digits).
    /// </summary>
    public static void SetReefShader(GameObject reef, string strShader, ReefShaderMode shaderMode)
    {
        if (reef != null)
        {
            Shader shader = null;
            Material material = null;
            if (strShader.Length > 0)
            {
                // Shader.Find returns null for an unknown name, which leaves every mesh untouched.
                shader = Shader.Find(strShader);
            }
            else
            {
                switch (shaderMode)
                {
                    case ReefShaderMode.OverviewTexture:
                        // On the first OverviewTexture call, the reef's own material is cached.
                        // Its textures are copied into the override, greyscale and depth
                        // materials, so Greyscale and Depth modes later show the same reef
                        // textures. Later calls reuse the cache without copying again.
                        if (mInst.ReefOverviewShader == null)
                        {
                            GameObject go = GOTools.FindFirstMatchingChild(reef, @"mr\d{3}");
                            if (go != null)
                            {
                                mInst.ReefOverviewShader = go.renderer.sharedMaterial;
                                Texture bumpTex;
                                // Each texture is read from the first property name when the reef
                                // material has it, otherwise from the alternative name. Both
                                // naming schemes thus map onto the _BumpMap, _BumpDetail and
                                // _SplatDetail0-3 slots of the target materials.
                                if (mInst.ReefOverviewShader.HasProperty("_BumpTex"))
                                {
                                    bumpTex = mInst.ReefOverviewShader.GetTexture("_BumpTex");
                                }
                                else
                                {
                                    bumpTex = mInst.ReefOverviewShader.GetTexture("_BumpMap");
                                }
                                Texture bumpTiledTex;

                                if (mInst.ReefOverviewShader.HasProperty("_BumpTiledTex"))
                                {
                                    bumpTiledTex = mInst.ReefOverviewShader.GetTexture("_BumpTiledTex");
                                }
                                else
                                {
                                    bumpTiledTex = mInst.ReefOverviewShader.GetTexture("_BumpDetail");
                                }

                                Texture mainTex1;

                                if (mInst.ReefOverviewShader.HasProperty("_MainTex1"))
                                {
                                    mainTex1 = mInst.ReefOverviewShader.GetTexture("_MainTex1");
                                }
                                else
                                {
                                    mainTex1 = mInst.ReefOverviewShader.GetTexture("_SplatDetail0");
                                }

                                Texture mainTex2;
                                if (mInst.ReefOverviewShader.HasProperty("_MainTex2"))
                                {
                                    mainTex2 = mInst.ReefOverviewShader.GetTexture("_MainTex2");
                                }
                                else
                                {
                                    mainTex2 = mInst.ReefOverviewShader.GetTexture("_SplatDetail1");
                                }

                                Texture mainTex3;
                                if (mInst.ReefOverviewShader.HasProperty("_MainTex3"))
                                {
                                    mainTex3 = mInst.ReefOverviewShader.GetTexture("_MainTex3");
                                }
                                else
                                {
                                    mainTex3 = mInst.ReefOverviewShader.GetTexture("_SplatDetail2");
                                }

                                Texture mainTex4;
                                if (mInst.ReefOverviewShader.HasProperty("_MainTex4"))
                                {
                                    mainTex4 = mInst.ReefOverviewShader.GetTexture("_MainTex4");
                                }
                                else
                                {
                                    mainTex4 = mInst.ReefOverviewShader.GetTexture("_SplatDetail3");
                                }

                                mInst.m_OverrideReefDefaultOverviewMaterial.SetTexture("_MainTex", mInst.ReefOverviewShader.GetTexture("_MainTex"));
                                mInst.m_OverrideReefDefaultOverviewMaterial.SetTexture("_BumpMap", bumpTex);
                                mInst.m_OverrideReefDefaultOverviewMaterial.SetTexture("_BumpDetail", bumpTiledTex);
                                mInst.m_OverrideReefDefaultOverviewMaterial.SetTexture("_SplatTex", mInst.ReefOverviewShader.GetTexture("_SplatTex"));
                                mInst.m_OverrideReefDefaultOverviewMaterial.SetTexture("_SplatDetail0", mainTex1);
                                mInst.m_OverrideReefDefaultOverviewMaterial.SetTexture("_SplatDetail1", mainTex2);
                                mInst.m_OverrideReefDefaultOverviewMaterial.SetTexture("_SplatDetail2", mainTex3);
                                mInst.m_OverrideReefDefaultOverviewMaterial.SetTexture("_SplatDetail3", mainTex4);
                                
                                mInst.ReefGreyscaleShader.SetTexture("_MainTex", mInst.ReefOverviewShader.GetTexture("_MainTex"));
                                mInst.ReefGreyscaleShader.SetTexture("_BumpMap", bumpTex);
                                mInst.ReefGreyscaleShader.SetTexture("_BumpDetail", bumpTiledTex);
                                mInst.ReefGreyscaleShader.SetTexture("_SplatTex", mInst.ReefOverviewShader.GetTexture("_SplatTex"));
                                mInst.ReefGreyscaleShader.SetTexture("_SplatDetail0", mainTex1);
                                mInst.ReefGreyscaleShader.SetTexture("_SplatDetail1", mainTex2);
                                mInst.ReefGreyscaleShader.SetTexture("_SplatDetail2", mainTex3);
                                mInst.ReefGreyscaleShader.SetTexture("_SplatDetail3", mainTex4);
                                
                                mInst.ReefDepthShader.SetTexture("_MainTex", mInst.ReefOverviewShader.GetTexture("_MainTex"));
                                mInst.ReefDepthShader.SetTexture("_BumpMap", bumpTex);
                                mInst.ReefDepthShader.SetTexture("_BumpDetail", bumpTiledTex);
                                mInst.ReefDepthShader.SetTexture("_SplatTex", mInst.ReefOverviewShader.GetTexture("_SplatTex"));
                                mInst.ReefDepthShader.SetTexture("_SplatDetail0", mainTex1);
                                mInst.ReefDepthShader.SetTexture("_SplatDetail1", mainTex2);
                                mInst.ReefDepthShader.SetTexture("_SplatDetail2", mainTex3);
                                mInst.ReefDepthShader.SetTexture("_SplatDetail3", mainTex4);
                            }
                        }
                        material = mInst.m_OverrideReefDefaultOverviewMaterial;
                        break;
                    case ReefShaderMode.DiveModeTexture:
                        // The dive material is picked only once ReefOverviewShader has been
                        // cached. Before that, this branch only stores the first hr### mesh's
                        // material in ReefDiveModeShader and leaves material null, so no mesh
                        // changes on this call.
                        if (mInst.ReefOverviewShader == null)
                        {
                            GameObject go = GOTools.FindFirstMatchingChild(reef, @"hr\d{3}");
                            if (go != null)
                            {
                                mInst.ReefDiveModeShader = go.renderer.sharedMaterial;
                            }
                        }
                        else
                        {
                            material = mInst.ReefDiveModeShader;
                        }
                        break;
                    case ReefShaderMode.Greyscale:
                        material = mInst.ReefGreyscaleShader;
                        break;
                    case ReefShaderMode.Depth:
                        material = mInst.ReefDepthShader;
                        break;
                    case ReefShaderMode.MaxDepth:
                        material = mInst.ReefMaxDepthShader;
                        break;
                }
            }

            List<GameObject> subMeshes = new List<GameObject>();
            GOTools.parseMatchingChildrenToList(reef, @"hr\d{3}", ref subMeshes);
            GOTools.parseMatchingChildrenToList(reef, @"hc\d{3}", ref subMeshes);
            GOTools.parseMatchingChildrenToList(reef, @"mr\d{3}", ref subMeshes);
            GOTools.parseMatchingChildrenToList(reef, @"mo\d{3}", ref subMeshes);
            GOTools.parseMatchingChildrenToList(reef, @"mc\d{3}", ref subMeshes);

            foreach (GameObject mesh in subMeshes)
            {
                //set material for renderer if rendering and found material (not found = null)
                if (mesh.renderer != null
                    && (shader != null || material != null)
                    )
                {
                    
                    // A shader swap takes precedence over a material. Because it edits the shared
                    // material, every renderer sharing that material changes as well.
                    if (shader != null)
                    {
                        mesh.renderer.sharedMaterial.shader = shader;
                    }
                    else if (material != null)
                    {
                        mesh.renderer.sharedMaterial = material;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the plane to y = -depth at x = z = 0, so a depth of 30 puts it at y = -30. Does
    /// nothing without an instance or a plane.
    /// </summary>
    public static void SetDepthPlane(float depth)
    {
        if (mInst && mInst.DepthPlane)
        {
            mInst.DepthPlane.transform.position = new Vector3(0, -depth, 0);
        }
    }

    /// <summary>
    /// Sets or clears bit 16, which is layer index 4, of the diving camera's culling mask using OR
    /// and AND-NOT. All other layers stay as they were, and repeating either call has no further
    /// effect.
    /// </summary>
    public void EnableWater(bool enable)
    {
        if (enable)
        {
            WbDivingController.mCamera.cullingMask = WbDivingController.mCamera.cullingMask | 16;
        }
        else
        {
            WbDivingController.mCamera.cullingMask = WbDivingController.mCamera.cullingMask & ~16;
        }
    }

    public static void Enable3DMovements(bool value)
    {
        WbDivingController.getMovementController().EnableMovements(value);
    }

    /// <summary>
    /// Stores the object type at once, but runs StartNewTourInternal 0.01 s later through Invoke,
    /// after the current call chain has finished.
    /// </summary>
    public static void StartNewTour(TourObject_type object_type)
    {
        mInst.mTourObjectType = object_type;
        mInst.Invoke("StartNewTourInternal", 0.01f);
    }

    public void StartNewTourInternal()
    {
        // Acts only from SELECT. It resets the guiding tours with true and clears the culling bit
        // through EnableWater(false) while the new tour is built.
        if (mTourEditState == Touredit_type.Touredit_SELECT)
        {
            if (Debug.isDebugBuild)
                Debug.Log("StartNewTour");
            mTourEditState = Touredit_type.Touredit_NEW;

            GuidingTour.ResetTours(true);
            EnableWater(false);
        }
    }

    /// <summary>
    /// Updates the open tour, attaches the marker objects, saves it as a user tour, then closes and
    /// reopens it. When called from CloseEditTour, the state is still EDIT, so the close and reopen
    /// steps do no work and only OpenTour's day-time step applies.
    /// </summary>
    public static void SaveCurrentTour()
    {
        ReefConfig.Tour tour = GuidingTour.GetCurrentTour();
        if (tour != null)
        {
            GuidingTour.UpdateTour(ref tour);
            mInst.mTransformMarker.AddObjectsToTour(ref tour);

            GameObject go = GameObject.Find("App Config");
            ReefBundle bundle = (ReefBundle)go.GetComponent<ReefBundle>();
            bundle.SaveReefUserTour(tour);

            CloseCurrentTour();
            OpenTour(tour);
        }
    }


    /// <summary>
    /// Acts only in NEW: fills the tour fields, attaches the marker objects and saves the tour.
    /// CloseCurrentTour then resets tours and calls SelectObjects, which sets SELECT, so the
    /// following OpenTour does open the new tour.
    /// </summary>
    public static void SaveTour(ReefConfig.Tour tour, string nameAuthor, string nameTour, string reefAlias, string description, int challenge, int divetime, string entry )
    {
        if (mInst.mTourEditState == Touredit_type.Touredit_NEW)
        {
            GuidingTour.CreateTour(ref tour, nameAuthor, nameTour, reefAlias, description, challenge, divetime, entry);
            mInst.mTransformMarker.AddObjectsToTour(ref tour);

            GameObject go = GameObject.Find("App Config");
            ReefBundle bundle = (ReefBundle)go.GetComponent<ReefBundle>();
            bundle.SaveReefUserTour(tour);

            CloseCurrentTour();
            OpenTour(tour);
        }
    }

    /// <summary>
    /// Acts only in NEW: fills and saves the hotspot and creates its marker through AddHotspot.
    /// CloseCurrentTour then returns the editor to SELECT.
    /// </summary>
    public static void SaveHotspot(ReefConfig.Hotspot hotspot, string nameAuthor, string nameHS, string reefAlias, string description, string title)
    {
        if (mInst.mTourEditState == Touredit_type.Touredit_NEW)
        {
            if (Debug.isDebugBuild)
                Debug.Log("SaveHotspot");

            GuidingTour.CreateHotspot(ref hotspot, nameAuthor, nameHS, reefAlias, description, title);


            GameObject go = GameObject.Find("App Config");
            ReefBundle bundle = (ReefBundle)go.GetComponent<ReefBundle>();
            bundle.SaveReefUserHotspot(hotspot);

            AddHotspot(hotspot);
            CloseCurrentTour();
        }
    }

    public static void AddHotspot(ReefConfig.Hotspot hotspot)
    {
        ReefObjectInitializer objIni = new ReefObjectInitializer();
        // The marker name uses the "MARKER_HOTSPOT_" prefix, the same fragment InitInternal
        // searches for when it raises hotspot colliders.
        objIni.AddHotspot(hotspot.position.AsVector3(), "MARKER_HOTSPOT_" + hotspot.id, -1, hotspot.id);
    }

    /// <summary>
    /// Opening needs an instance and the SELECT state. The day-time switch runs in every case, even
    /// without an instance.
    /// </summary>
    public static void OpenTour(ReefConfig.Tour tour, bool flyToTour = true)
    {
        if (mInst != null)
            mInst.OpenTourInternal(tour, flyToTour);
        SetDayTimeForTour(tour);
    }

    /// <summary>
    /// Picks a day time from the title of the tour's "de" language content. The "nachmittag" test
    /// must stay before the "mittag" test, because the first word contains the second and would
    /// otherwise select noon. A title matching none of them, or a missing TimeToggle object, leaves
    /// the day time unchanged.
    /// </summary>
    public static void SetDayTimeForTour(ReefConfig.Tour tour)
    {
        if (ReefConfig.GetLanguageContent(tour.languages,"de").title.ToLower().Contains("morgen"))
        {
            GameObject go = GameObject.Find("TimeToggle");
            if(go != null)
            {
                go.GetComponent<TimeToggle>().SetDayTime(TimeToggle.TimeOfDay.morning);
            }
        }
        else if (ReefConfig.GetLanguageContent(tour.languages, "de").title.ToLower().Contains("nachmittag"))
        {
            GameObject go = GameObject.Find("TimeToggle");
            if (go != null)
            {
                go.GetComponent<TimeToggle>().SetDayTime(TimeToggle.TimeOfDay.afternoon);
            }
        }
        else if (ReefConfig.GetLanguageContent(tour.languages, "de").title.ToLower().Contains("mittag"))
        {
            GameObject go = GameObject.Find("TimeToggle");
            if (go != null)
            {
                go.GetComponent<TimeToggle>().SetDayTime(TimeToggle.TimeOfDay.noon);
            }
        }

    }

    public static void GetTourValues(ReefConfig.Tour tour, out int tour_length, out int tour_time_minutes)
    {
        // Both outputs are zeroed before GuidingTour fills them. As out parameters, they must be
        // assigned on every path anyway.
        tour_length = 0;
        tour_time_minutes = 0;
        GuidingTour.GetTourValues(tour, out tour_length, out tour_time_minutes);
    }

    /// <summary>
    /// Only opens in selection mode. Outside the guidance tool the camera jumps to the tour; in it
    /// the overview rig focuses on the first track point, if the track has one.
    /// </summary>
    public void OpenTourInternal(ReefConfig.Tour tour, bool flyToTour)
    {
        // Order matters here. The markers are cleared, the tour is opened and the camera moves.
        // Then selection mode is restored and the tour's objects are loaded into the markers.
        if (mTourEditState == Touredit_type.Touredit_SELECT)
        {
            if (Debug.isDebugBuild)
                Debug.Log("open tour internal");
            if (mTransformMarker != null)
                mTransformMarker.ClearMarkerList();

            GuidingTour.OpenTour(tour);
            // Needs a resolved appController. When it is null, the camera does not jump at all,
            // even with flyToTour true.
            if (flyToTour && appController != null && appController.appState != AppController.AppState.GuidanceTool)
                JumpToTour(tour);

            SelectObjects();
            mTransformMarker.SetObjectsFromTour(tour);



            if (appController != null && appController.appState == AppController.AppState.GuidanceTool)
            {
                OverviewCameraRig ocr = GameObject.FindObjectOfType<OverviewCameraRig>();
                if (ocr && tour.track != null && tour.track.Count > 0)
                {
                    Vector3 pos = tour.track[0].GetPos();
                    ocr.TacticalFocus(pos);
                }
            }

            EnableWater(true);
        }
    }

    /// <summary>
    /// Acts only in SELECT. The camera jump is optional, and the water layer is shown afterwards.
    /// </summary>
    public static void OpenHotspot(ReefConfig.Hotspot hotspot, bool jumpToHotspot = true)
    {
        if (mInst.mTourEditState == Touredit_type.Touredit_SELECT)
        {
            if (jumpToHotspot)
                mInst.JumpToHotspot(hotspot);
            GuidingTour.OpenHotspot(hotspot);
            mInst.EnableWater(true);
        }
    }

    /// <summary>
    /// From NEW it resets tours, returns to SELECT and shows the water layer. From SELECT it only
    /// resets tours. In NONE or EDIT it does nothing.
    /// </summary>
    public static void CloseCurrentTour()
    {
        if (mInst.mTourEditState == Touredit_type.Touredit_NEW)
        {
            GuidingTour.ResetTours(false);
            SelectObjects();
            mInst.EnableWater(true);
        }
        if (mInst.mTourEditState == Touredit_type.Touredit_SELECT)
        {
            GuidingTour.ResetTours(false);
        }
    }

    public static void DeleteTour()
    {

    }

    /// <summary>
    /// In the guidance tool state it focuses the overview rig on pos and ignores target. Otherwise
    /// it uses the diving camera controller with a direction from target toward pos, tilted
    /// slightly down. With pos (3,0,4) and target at the origin, the direction is (0.6, 0, 0.8)
    /// before the tilt.
    /// </summary>
    void CameraFlyToPosition(Vector3 pos, Vector3 target)
    {
        if (appController == null)
        {
            GameObject go = GameObject.Find("App Controller");
            if (go != null)
            {
                appController = go.GetComponent<AppController>();
            }
        }

        if (appController != null && appController.appState == AppController.AppState.GuidanceTool)
        {
            if(Debug.isDebugBuild)
                Debug.Log("in GUidance state");
            
            OverviewCameraRig ocr = GameObject.FindObjectOfType<OverviewCameraRig>();
            if (ocr)
            {
                ocr.TacticalFocus(pos);
            }
        }
        else
        {
            if (Debug.isDebugBuild)
                Debug.Log("in diving state");
            if (WbDivingController.CamController() != null)
            {
                WbDivingController.CamController().FocusTourSpot();

                // Subtracting 0.03 of Vector3.up before normalising adds a small downward
                // component. When target equals pos, dir3 is zero and the result becomes straight
                // down, (0,-1,0).
                Vector3 dir3 = -(target - pos).normalized;
                Vector3 orthDir = (dir3 - Vector3.up * 0.03f).normalized;
                WbDivingController.CamController().SetFocus(pos, orthDir, false);


            }
        }
    }

    /// <summary>
    /// Sets the diving camera's minimum zoom to 0.1 when the tour cannot start from the boat, and
    /// resets the zoom otherwise. It then flies to the first track point with the direction
    /// pointing from the origin toward that point. A tour without track points only changes the
    /// zoom.
    /// </summary>
    void JumpToTour(ReefConfig.Tour tour )
    {
        if (!IsShipAvailable(tour))
        {
            WbDivingController.CamController().CAM_MIN_ZOOM = 0.1f;
        }
        else
        {
            WbDivingController.CamController().ResetZoom();
        }
        
        if (tour.track != null && tour.track.Count > 0)
        {
          
            Vector3 pos = tour.track[0].AsVector3();
            CameraFlyToPosition(pos, Vector3.zero);
        }
    }

    /// <summary>
    /// Moves the diving camera straight to the first track point. It keeps the camera's rotation
    /// and does not go through the camera controller.
    /// </summary>
    void JumpDirectlyToTour(ReefConfig.Tour tour)
    {
        if (tour.track != null && tour.track.Count > 0)
        {
            Vector3 pos = tour.track[0].AsVector3();
            WbDivingController.mCamera.transform.position = pos;

        }
    }

    /// <summary>
    /// Flies to the hotspot's position with the origin as target. A hotspot without a position
    /// leaves the camera alone.
    /// </summary>
    void JumpToHotspot(ReefConfig.Hotspot hotspot )
    {
        if (hotspot.position != null)
        {
            Vector3 pos = hotspot.position.AsVector3();
            CameraFlyToPosition(pos, Vector3.zero);
        }
    }

    /// <summary>
    /// Acts only from SELECT: enters EDIT, starts the marker editor and hides the water layer.
    /// </summary>
    public static void EditTour()
    {
        if (mInst.mTourEditState == Touredit_type.Touredit_SELECT)
        {
            mInst.mTourEditState = Touredit_type.Touredit_EDIT;
            mInst.mTransformMarker.StartEditor();
            mInst.EnableWater(false);
        }
    }
	
    /// <summary>
    /// Ends the editor and restarts the selector while the state is still EDIT, then saves.
    /// SelectObjects at the end is what moves the state back to SELECT.
    /// </summary>
    public static void CloseEditTour()
    {
        if (mInst.mTourEditState == Touredit_type.Touredit_EDIT)
        {
            mInst.mTransformMarker.EndEditor();
            mInst.mTransformMarker.StartSelector();
            mInst.EnableWater(true);
            SaveCurrentTour();
            SelectObjects();
        }
    }

    /// <summary>
    /// The only way into SELECT, which most tour methods require. It restarts the marker selector
    /// on each call, and SetEnabled calls it in both modes.
    /// </summary>
    public static void SelectObjects()
    {
        mInst.mTransformMarker.StartSelector();
        mInst.mTourEditState = Touredit_type.Touredit_SELECT;
        if (Debug.isDebugBuild)
            Debug.Log("SelectObjects!!!");
    }


    /// <summary>
    /// Reads the live state through mInst, so it needs Start to have run first.
    /// </summary>
    public static Touredit_type GetTourState()
    {
        return mInst.mTourEditState;
    }

    public static TourObject_type GetTourEditObjectType()
    {
        return mInst.mTourObjectType;
    }

    /// <summary>
    /// Listeners are forwarded to TransformMarker only in the overview scene. Elsewhere they are
    /// dropped without notice. The tour and hotspot variants below behave the same way.
    /// </summary>
    public static void AddClickShipListener(TransformMarker.OnClickObjectListener listener)
    {
        if (mInst.mIsOverview)
        {
            mInst.mTransformMarker.AddClickShipListener(listener);
        }
    }

    public static void AddClickTourListener(TransformMarker.OnClickObjectListener listener)
    {
        if (mInst.mIsOverview)
        {
            mInst.mTransformMarker.AddClickTourListener(listener);
        }
    }

    public static void AddClickHotspotListener(TransformMarker.OnClickObjectListener listener)
    {
        if (mInst.mIsOverview)
        {
            mInst.mTransformMarker.AddClickHotspotListener(listener);
        }
    }

    /// <summary>
    /// Invoked by name from InitInternal, so renaming this method breaks that call. It applies the
    /// mode chosen by mIsOverview, then fires onLoadedOverview.
    /// </summary>
    public void Enable()
    {
        if (Debug.isDebugBuild)
            Debug.Log("Overview.cs::Enable() Running. Setting enable flag to mIsOverview = " + mIsOverview);
        SetEnabled(mIsOverview);
		EventManager.instance.fire("onLoadedOverview");
    }

    /// <summary>
    /// Switches between overview (true) and diving (false) presentation. It informs
    /// WbDivingController, pauses diving while in overview, returns the editor to SELECT and
    /// assigns the reef materials. Nothing happens while _MediumResObject is null, even when
    /// switching to diving.
    /// </summary>
    public static void SetEnabled(bool enable)
    {
        if (Debug.isDebugBuild)
            Debug.Log("Overview.cs:: SetEnabled(): SET OVERVIEW ENABLE: " + enable + " - Frame=" + Time.frameCount);
        if (mInst._MediumResObject != null)
        {
            WbDivingController.setOverviewEnabled(enable);
            WbDivingController.divingPaused = enable;

            if (enable)
            {
                // Gray is used for the camera background and, in scene index 3, for the fog
                // colour. Distant geometry therefore fades into the background between 1500 and
                // 2000 units.
                Color c = Color.gray;
                WbDivingController.mCamera.backgroundColor = c;

                // Swaps the shader on the water's shared material, so every renderer using that
                // material changes with it.
                if (WaterMobile.mInst != null)
                {
                    WaterMobile.mInst.renderer.sharedMaterial.shader = Shader.Find("MobileMelvelin/WaterOverview");
                }

                if (Application.loadedLevel == 3)
                {
                    RenderSettings.fog = true;
                    RenderSettings.fogColor = c;
                    RenderSettings.fogEndDistance = 2000;
                    RenderSettings.fogStartDistance = 1500;
                }

                SelectObjects();

                if (Debug.isDebugBuild)
                    Debug.Log("---set medres shader---");

                // On its first call, OverviewTexture mode also caches the reef material and copies
                // its textures into the greyscale and depth materials.
                SetReefShader(mInst._MediumResObject, string.Empty, ReefShaderMode.OverviewTexture);

                mInst.mStartupAnimTime = 0;
            }
            else
            {
                // In this branch !enable is always true, so the clusters are made visible when
                // leaving overview.
                CreateRiffStaticObjects.SetClustersVisible(!enable);

                if (Application.loadedLevel == 3)
                {
                    // Only the fog start is reset here. Fog stays on, with the colour and end
                    // distance it had before.
                    RenderSettings.fogStartDistance = 0;
                }

                SelectObjects();

                if (Debug.isDebugBuild)
                    Debug.Log("---set highres shader--- (everything except sand and block)");

                // Dive mode materials come from _HighResObject, which only InitInternal assigns,
                // in scene index 3. SetReefShader does nothing with a null root.
                SetReefShader(mInst._HighResObject, string.Empty, ReefShaderMode.DiveModeTexture);
            }
        }
    }
}
