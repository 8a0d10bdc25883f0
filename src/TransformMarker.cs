/*
 * Lets the user pick scene markers (ships, hotspots and tour markers) with the mouse and, in edit
 * mode, move, rotate or delete them through a ring menu, keeping one instance reachable through
 * the static mInst. Each frame an outside caller passes the mouse ray to MovementControl, which
 * dispatches on mTransformMarkerState: Select and Crossfade find the nearest marker on screen, a
 * click on its centre opens the ring menu, and a click on the ring picks an action from mActions
 * by angle and switches to RingSelected, where dragging applies it. Start must run before the
 * static helpers, and SetupInputController must be called before StartEditor, StartSelector or any
 * frame handling, because they use the input controller. InitTourTransformMarkers rebuilds the
 * marker list that every search reads. AddObjectsToTour and SetObjectsFromTour copy ship and
 * hotspot poses into and out of a ReefConfig.Tour.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TransformMarker : MonoBehaviour
{

  /// <summary>
  /// Receives the clicked marker's GameObject and the mID of its MarkerObject; it is raised only in
  /// select-only mode.
  /// </summary>
  public  delegate void OnClickObjectListener(GameObject go, string id);

  /// <summary>
  /// Both circle limits are ratios of the mouse ray's perpendicular distance from a marker to the
  /// camera-to-marker distance, so they do not change with zoom: below 0.11 is the ring's centre,
  /// and between 0.11 and 0.18 is the ring itself.
  /// </summary>
  const float MAX_DIST_CIRCLE = 0.18f;
  const float MIN_DIST_CIRCLE = 0.11f;
  /// <summary>
  /// Seconds that separate a click from a held drag in HandleTransforms; SetPlaneTex also uses it
  /// as a scale factor.
  /// </summary>
  const float TRANS_MIN_TIME = 0.25f;
  const float MAX_TOOLTIP_DIST = 0.18f;

  public Transform IconChooser;
  public Transform IconPlaneXZ;
	public Transform IconPlaneY;
  public Transform SceneCollider;
  public Texture CrossFade;
  public Texture Highlight;
  public Texture CursorDelete;
  public Texture CursorRotate;
	public Texture CursorRotate3D;
  public Texture CursorTranslate;
	public Texture CursorUpDown;
  public Texture PfeileRotate;
  public Texture PfeileTranslate;
	public Texture PfeileUpDown;
  /// <summary>
  /// Indexed by action_type (0 for the ring menu, 2 or 3 for a chosen action), so each array needs
  /// at least four entries; hotspots and tours both read TourenCircle.
  /// </summary>
  public Texture[] ShipCircle;    
  public Texture[] StromCircle;
  public Texture[] TourenCircle;

  public GameObject mTourToolTip;
  public GameObject mHotspotToolTip;
  public GameObject mEditTour;


  /// <summary>
  /// Set in Start; the static helpers dereference it without checking, except MovementControl.
  /// </summary>
  public static TransformMarker mInst;

  InputController m_ipController;

  /// <summary>
  /// Markers farther than this from the camera are never offered for selection.
  /// </summary>
  public float MIN_DIST_Z = 500;

  /// <summary>
  /// Cleared and refilled by InitTourTransformMarkers; searches, lookups and tour export all
  /// iterate it.
  /// </summary>
  private List<marker_t> mMarkerGOList = new List<marker_t>();

  TransformMarkerState mTransformMarkerState;
  TransformAction mTransformAction;
  /// <summary>
  /// Time.time when an action was chosen or the button was last pressed in RingSelected;
  /// HandleTransforms measures the click-or-drag window from it.
  /// </summary>
  float mStateTranPressTime;

  marker_t mCurrentObject;
  marker_t mLastObject;

  InputDeviceState mInputDeviceState;

  public enum EditorMode
  {
    Edit,
    SelectOnly
  }

  public enum GO_type
  {
    GO_none,
    GO_Ship,
    GO_Hotspot,
    GO_Arrow,
    GO_Tour
  }

  /// <summary>
  /// One selectable marker: size scales the XZ icon plane, and cnt is the marker's index within the
  /// guiding tour (0 for ships and hotspots).
  /// </summary>
  public struct marker_t
  {
      public GO_type go_type;
      public GameObject go;
      public float size;
      public int cnt;

      public marker_t(GO_type type, GameObject o, float r, int c)
      {
          go_type = type;
          go = o;
          size = r;
          cnt = c;
      }

      /// <summary>
      /// Produces the same type strings that MarkerObject.mType and ReefConfig objects use, so
      /// lookups by type match; arrows map to "current", and unset types map to "none".
      /// </summary>
      public string TypeString()
      {
          string s = "none";

          switch (go_type)
          {
              case GO_type.GO_Ship:
                  s = "ship";
                  break;
              case GO_type.GO_Hotspot:
                  s = "hotspot";
                  break;
              case GO_type.GO_Tour:
                  s = "tour";
                  break;
              case GO_type.GO_Arrow:
                  s = "current";
                  break;
          }

          return s;
      }
  }

  public enum TransformAction
  {
    None,
    MoveXZ,
    MoveY,
    RotateY,
    RotateAll,
    Delete
  }
  
  public enum TransformMarkerState
  {
    None,
    StartSelect,
    Select,
    Crossfade,
    RingMenu,
    RingSelected,
  }

  /// <summary>
  /// One ring-menu sector: alpha0 and alpha1 bound an open angle range in degrees, measured as in
  /// HandleRingMenu, and action_type chooses the icon index and the plane texture.
  /// </summary>
  public struct action_t
  {

      public action_t(string n, GO_type gt, TransformAction act, float a0, float a1, int t)
    {
      name = n;
      go_type = gt;
      action = act;
      alpha0 = a0;
      alpha1 = a1;
      action_type = t;
    }

    public string name;
    public GO_type go_type;
    public TransformAction action;
    public float alpha0, alpha1;
    public int action_type;
  }
  
  /// <summary>
  /// Per marker type, angles from -60 to 60 (the upper sector) choose the first action and angles
  /// from -180 to -60 (lower left) the second; angles from 60 to 180 match nothing. The upper
  /// sector for arrows selects MoveY.
  /// </summary>
  action_t[] mActions = 
    {
      new action_t( "MoveXZ", GO_type.GO_Ship, TransformAction.MoveXZ, -60f, 60f, 2 ),
      new action_t( "RotateY", GO_type.GO_Ship, TransformAction.RotateY, -180f, -60f, 3 ),

      new action_t( "MoveXZ", GO_type.GO_Hotspot, TransformAction.MoveXZ, -60f, 60f, 2 ),
      new action_t( "MoveY", GO_type.GO_Hotspot, TransformAction.MoveY, -180f, -60f, 3 ),

      new action_t( "MoveXZ", GO_type.GO_Tour, TransformAction.MoveXZ, -60f, 60f, 2 ),
      new action_t( "MoveY", GO_type.GO_Tour, TransformAction.MoveY, -180f, -60f, 3 ),

      new action_t( "MoveXZ", GO_type.GO_Arrow, TransformAction.MoveY, -60f, 60f, 2 ),
      new action_t( "RotateAll", GO_type.GO_Arrow, TransformAction.RotateAll, -180f, -60f, 3 ),
    };
  
  /// <summary>
  /// Sentinel for "nothing selected"; its null go is what the handlers test before acting.
  /// </summary>
  marker_t mZeroObject = new marker_t( GO_type.GO_none, null, 0.0f, 0 );

  bool mSelectOnly;
  bool mAllowCloseTooltipHotspot;

    // callbacks
  public OnClickObjectListener _onToggleClickShip = null;
  public OnClickObjectListener _onToggleClickTour = null;
  public OnClickObjectListener _onToggleClickHotspot = null;

  public void AddClickShipListener(OnClickObjectListener listener)
  {
      _onToggleClickShip += listener;
  }

  public void AddClickTourListener(OnClickObjectListener listener)
  {
      _onToggleClickTour += listener;
  }

  public void AddClickHotspotListener(OnClickObjectListener listener)
  {
      _onToggleClickHotspot += listener;
  }


  /// <summary>
  /// Select-only mode: clicking a marker raises the listeners instead of opening the ring menu, and
  /// ships and arrows are excluded from the search.
  /// </summary>
  public void StartSelector()
  {
    mSelectOnly = true;
    SetStateInternal( TransformMarkerState.StartSelect );
    InitTourTransformMarkers();    
  }

  /// <summary>
  /// Edit mode: enabledActions is set to ~2, which clears only the bit with value 2, and the marker
  /// list is rebuilt. StartSelect is stored as Select without showing the chooser.
  /// </summary>
  public void StartEditor()
  {
    mSelectOnly = false;
    SetStateInternal( TransformMarkerState.StartSelect );

        // disable right-mouse
    m_ipController.enabledActions = ~2;
    InitTourTransformMarkers();    
  }

  /// <summary>
  /// Hides all icons and sets enabledActions back to ~0, which sets every bit.
  /// </summary>
  public void EndEditor()
  {
    SetStateInternal( TransformMarkerState.None );
        // enable all inputs
    m_ipController.enabledActions = ~0;
  }

  /// <summary>
  /// Returns true only while the ring menu or a transform is active; it returns false when no
  /// instance exists.
  /// </summary>
  public static bool MovementControl( Ray ray, float curSpeed )
  {
    if (mInst != null) 
    {
       return mInst.MovementControlInternal( ray, curSpeed );
    }
    return false;
  }

  void Start()
  {
    mInst = this;
    SetStateInternal( TransformMarkerState.None );
    mCurrentObject = mZeroObject;
    mInputDeviceState = gameObject.GetComponent<InputDeviceState>();

    mAllowCloseTooltipHotspot = true;
  }

  /// <summary>
  /// Requires Start to have run, since mInst is dereferenced directly.
  /// </summary>
  static public void SetupInputController( InputController ip )
  {
    mInst.SetupInputControllerInst(ip);
  }

  public void SetupInputControllerInst( InputController ip )
  {
    m_ipController = ip;
  }

  public void InitTourTransformObjects()
  {
    ReefObjectInitializer reefObjectInitializer = new ReefObjectInitializer();
    reefObjectInitializer.Init();
  }

  public void ClearMarkerList()
  {
    mMarkerGOList.Clear();
  }

  /// <summary>
  /// Gathers ship markers under the boats node, hotspot markers under the hotspots node, and then
  /// the guiding tour's markers, in that order.
  /// </summary>
  public void InitTourTransformMarkers()
  {
    if (UnityEngine.Debug.isDebugBuild)
    {
      UnityEngine.Debug.Log("InitTourTransformMarkers!!! - Frame=" + Time.frameCount);
    }
    ClearMarkerList(); 

    GameObject go = GameObject.Find( Overview.STR_MAIN_INFOS );

    if (go != null)
    {
      List<GameObject> objList = new List<GameObject>();

      Overview.GetAllChilds(go, ref objList);

      foreach (GameObject obj in objList)
      {
        Transform pi = obj.transform;
        if (pi.parent.name == Overview.STR_INFO_BOATS && pi.name.Contains( "MARKER_SHIP_" ))
        {
          GameObject newgo = pi.gameObject;
          // The size comes from the renderer's bounding extents. For example, extents of (5, 2,
          // 10) have a magnitude of about 11.36, which gives 0.91; without a renderer the size is
          // 0.1.
          float fSize = (newgo.renderer != null) ? newgo.renderer.bounds.extents.magnitude * 0.08f : 0.1f;
                   

          if (UnityEngine.Debug.isDebugBuild)
          {
            UnityEngine.Debug.Log("Marker Boot found: " + pi.name + "   " + fSize);
          }
          mMarkerGOList.Add(new marker_t(GO_type.GO_Ship, pi.gameObject, fSize, 0));
        }
        if (pi.parent.name == Overview.STR_INFO_HOTSPOTS && pi.name.Contains( "MARKER_HOTSPOT_" ))
        {
          float fSize2 = 0.3f;
          mMarkerGOList.Add(new marker_t(GO_type.GO_Hotspot, pi.gameObject, fSize2, 0));          
        }
      }
    } 

    // Only the first tour marker gets a size and a MarkerObject carrying the tour id; later ones
    // keep size 0 and are told apart by their index in cnt.
    ReefConfig.Tour tour = GuidingTour.GetCurrentTour();
    int num = 0;
    List<GameObject> listMarker = GuidingTour.GetMarkers();

    foreach (GameObject markerGO in listMarker)
    {
      float fSize3 = 0f;
      if (num == 0)        
      {
        if (markerGO.renderer != null) 
        {
          fSize3 = markerGO.renderer.bounds.extents.magnitude * 0.5f;
        } 
        MarkerObject mo = markerGO.AddComponent<MarkerObject>();        
        mo.SetTypeID( "tour", "tour", tour.id, num );        
      }      
      mMarkerGOList.Add(new marker_t(GO_type.GO_Tour, markerGO, fSize3,num));
      num++;
    }    
  }

  /// <summary>
  /// Replaces tour.objects with the current world position and rotation of each ship and hotspot
  /// marker; tour markers are not included. Each ship and hotspot is expected to carry a
  /// MarkerObject.
  /// </summary>
  public void AddObjectsToTour( ref ReefConfig.Tour tour )
  {
    List<ReefConfig.ReefObject> objList = new List<ReefConfig.ReefObject>();

    foreach (marker_t m in mMarkerGOList)
    {
      if (m.go_type == GO_type.GO_Ship ||
          m.go_type == GO_type.GO_Hotspot)
      {
        MarkerObject mo = m.go.GetComponent<MarkerObject>();

        ReefConfig.ReefObject ro = new ReefConfig.ReefObject();
        ro.type     = m.TypeString();
        ro.id       = mo.mID;
        ro.model    = mo.mModel;
        ro.position = new ReefConfig.Point( m.go.transform.position );
        ro.rotation = new ReefConfig.Rotation( m.go.transform.rotation );

        objList.Add( ro );
      }
    }

    tour.objects = objList;  
  }

  /// <summary>
  /// Does the reverse of AddObjectsToTour: each stored object is matched by type and id, and
  /// entries with no matching marker are skipped. Ships also reset their ShipWobbleScript after the
  /// pose is applied.
  /// </summary>
  public void SetObjectsFromTour( ReefConfig.Tour tour )
  {
    if (tour.objects != null)
    {
      foreach (ReefConfig.ReefObject o in tour.objects)
      {
        marker_t m = GetObjectByTypeID( o.type, o.id );
        if (m.go != null)
        {
          m.go.transform.position = o.position.AsVector3();
          m.go.transform.rotation = o.rotation.AsQuaternion();
          if (o.type.Equals("ship"))
          {
              ShipWobbleScript script = m.go.GetComponent<ShipWobbleScript>();
              if (script != null)
              {
                  script.Reset();
              }
          }
        }
      }
    }
  }

  /// <summary>
  /// Returns Vector3.zero when no ship with id "001" is registered.
  /// </summary>
  public Vector3 GetFirstShipPos()
  {
    Vector3 pos = Vector3.zero;
    marker_t m = GetObjectByTypeID( "ship", "001" );
    if (m.go != null)
    {
      pos = m.go.transform.position;
    }
    return pos;
  }

  /// <summary>
  /// The squared perpendicular distance from the point to the ray's line. This is correct because
  /// Unity's Ray normalises its direction. For example, an origin at 0, a direction of (0,0,1) and
  /// the point (3,4,10) give a cross product of (-4,3,0), so the result is 25, a distance of 5.
  /// </summary>
  float distanceToLineSqr( Ray ray, Vector3 point )
  {
    return Vector3.Cross(ray.direction, point - ray.origin).sqrMagnitude;
  }

  static public InputDeviceState GetInputDeviceState()
  {
    return mInst.mInputDeviceState;
  }
    
  /// <summary>
  /// distZ is the camera-to-marker distance, and dist is the perpendicular miss divided by it. For
  /// example, a marker 20 units away missed by 2 units gives 0.1 (the centre), 3 units gives 0.15
  /// (the ring), and 4 units gives 0.2 (outside).
  /// </summary>
  void getMouseDist( Ray mouse_ray, out float distZ, out float dist )
  {
    float d = Mathf.Sqrt( distanceToLineSqr( mouse_ray, mCurrentObject.go.transform.position ) );    
    distZ = (WbDivingController.mCamera.transform.position - mCurrentObject.go.transform.position).magnitude;
    dist = d / distZ;
  }

  /// <summary>
  /// Runs after SearchNearestObject in the Crossfade state. A left click inside the centre disc
  /// either raises the type's listener (select-only mode) or opens the ring menu (edit mode).
  /// </summary>
  void HandleCrossfadeHighlight( Ray mouse_ray )
  {
    if (mCurrentObject.go  != null)
    {
      float distZ, dist;
      getMouseDist( mouse_ray, out distZ, out dist );

      // distZ is zero only when the camera sits on the marker; in that case dist is not a usable
      // number, so the click is ignored.
      if (distZ > 0)
      {
        if (m_ipController.GetClickDown( MouseButton.LEFT_MOUSE ))
        {
          if (dist <= MIN_DIST_CIRCLE)
          {
            if (mSelectOnly)
            {
              if (mCurrentObject.go != null)
              {
                MarkerObject mo = mCurrentObject.go.GetComponent<MarkerObject>();
                Vector3 pos = Camera.main.WorldToScreenPoint( mCurrentObject.go.transform.position );

                if (mo != null)
                {
                    switch (mCurrentObject.go_type)
                    {
                        case GO_type.GO_Ship:
                                      if (_onToggleClickShip != null)
                                      {
                                          _onToggleClickShip(mCurrentObject.go, mo.mID);
                                      }
                                      break;
                        case GO_type.GO_Hotspot:
                                      if (_onToggleClickHotspot != null)
                                      {
                                          _onToggleClickHotspot(mCurrentObject.go, mo.mID);
                                      }
                                      break;
                        case GO_type.GO_Tour:
                                      if (_onToggleClickTour != null)
                                      {
                                          _onToggleClickTour(mCurrentObject.go, mo.mID);

                                          ReefConfig.Tour tour =  GuidingTour.GetCurrentTour();
                                          EditTourCtrl et = mEditTour.GetComponent<EditTourCtrl>();
                                      }
                                      break;
                        default:
                                      if (UnityEngine.Debug.isDebugBuild)
                                      {
                                          UnityEngine.Debug.Log("Object selected and clicked, but no listener available!");
                                      }
                                      break;

                    }
                }
              }
            }
            else
            {
              SetStateInternal( TransformMarkerState.RingMenu );
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Handles one left click against the ring. In the first block, a click in the centre or outside
  /// the ring with no action chosen falls back to Crossfade; in the second, a click on the ring
  /// picks a sector. A dist exactly equal to either limit matches neither block.
  /// </summary>
  void HandleRingMenu( Ray mouse_ray )
  {
    if (mCurrentObject.go != null)
    {
      float distZ, dist;
      getMouseDist( mouse_ray, out distZ, out dist );
    
      if (distZ > 0)
      {
        if (m_ipController.GetClickDown(MouseButton.LEFT_MOUSE ))
        {
          // select none transform function but leave the ring and stay for transformations
          if (dist > MAX_DIST_CIRCLE || dist < MIN_DIST_CIRCLE)
          {
            if (mTransformAction == TransformAction.None)
            {
              mTransformAction = TransformAction.None;
              SetStateInternal( TransformMarkerState.Crossfade );
            }
          }    
        } 

          if (m_ipController.GetClickDown(MouseButton.LEFT_MOUSE ))
          {
            if (dist < MAX_DIST_CIRCLE && dist > MIN_DIST_CIRCLE)
            {
              // Intersects the mouse ray with a plane through the marker that faces the camera, so
              // the angle is measured in screen orientation.
              Plane pl = new Plane( -WbDivingController.mCamera.transform.forward, mCurrentObject.go.transform.position );
              float dis;
              if (pl.Raycast( mouse_ray, out dis ))
              {
                Vector3 p = mouse_ray.GetPoint( dis );

                Vector3 dir = p - mCurrentObject.go.transform.position;

                // The unsigned angle from camera-up is signed by the side of camera-right it falls
                // on: 0 is straight up, 45 is up-right, -135 is lower-left, and 90 is straight
                // right, which matches no sector.
                float angl = Vector3.Angle( WbDivingController.mCamera.transform.up, dir ) * Mathf.Sign(Vector3.Dot(WbDivingController.mCamera.transform.right, dir));

                foreach (action_t action in mActions)
                {
                  if (action.go_type == mCurrentObject.go_type)
                  {
                    if (action.alpha0 < angl && angl < action.alpha1 )
                    {
                      // Clicking the sector of the action already chosen changes nothing.
                      // mTransformAction must be set before SetPlaneTex, because case 3 reads it.
                      if (action.action != mTransformAction)
                      {                    
                        mTransformAction = action.action;
                        SetIcon( action.action_type );
                        SetPlaneTex( action.action_type );
                        SetStateInternal( TransformMarkerState.RingSelected );
                        mStateTranPressTime = Time.time;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }    
  }

  /// <summary>
  /// Clamps a vertical move. A downward ray cast from height 0 on layers 8 and 21 keeps the marker
  /// from going below the first surface hit, other than SceneCollider. For example, ground at -12
  /// turns a y of -15 into -12, and any positive y becomes 0.
  /// </summary>
  void checkCollisionY( ref Vector3 pos )
  {
    Vector3 p = new Vector3( pos.x, 0, pos.z );
    Ray r = new Ray( p, Vector3.down );
    RaycastHit hitInfo;
    
    if (Physics.Raycast( r, out hitInfo, Mathf.Infinity, (1 << 8) | (1 << 21) ))
    {    
      if (hitInfo.collider != TransformMarker.mInst.SceneCollider)
      {
        Vector3 d = hitInfo.point;
        if (pos.y < d.y)
        {
          pos.y = d.y;
        }
      }      
    }

    if (pos.y > 0)
    {
      pos.y = 0;
    }
  }

  /// <summary>
  /// Stops an XZ drag in front of obstacles: if the mouse ray hits something other than
  /// SceneCollider or the dragged object before reaching the target point, the point snaps to the
  /// hit.
  /// </summary>
  void checkCollision( Ray ray, ref Vector3 pos )
  {
    RaycastHit hitInfo;

    if (Physics.Raycast( ray, out hitInfo, Mathf.Infinity, (1 << 8) | (1 << 21) ))
    {   
      if (hitInfo.collider != TransformMarker.mInst.SceneCollider &&
          hitInfo.collider.gameObject != mCurrentObject.go)
      {
        Vector3 p = hitInfo.point;
         
        float d1 = (pos - ray.origin).sqrMagnitude;
        float d2 = (p - ray.origin).sqrMagnitude;
        
        if (d2 < d1)
        {
          pos = p;
          if (UnityEngine.Debug.isDebugBuild)
          {
            UnityEngine.Debug.Log ("COLLISION!!! " + d2 + "<" + d1);
          }
        }
      } 
      
    }
  }

  /// <summary>
  /// In the RingSelected state, a release within TRANS_MIN_TIME of the last press is a click, while
  /// holding longer drags with the chosen action every frame.
  /// </summary>
  void HandleTransforms( Ray mouse_ray )
  {
    if (mCurrentObject.go != null)
    {
      float distZ, dist;
      getMouseDist( mouse_ray, out distZ, out dist );
    
      if (distZ > 0)
      {
        float transTime = Time.time - mStateTranPressTime;
        if (m_ipController.GetClickUp( MouseButton.LEFT_MOUSE ))
        {
          if (transTime < TRANS_MIN_TIME)
          {
            // A quick click back on the centre leaves the chosen action and returns to the ring
            // menu with the index-0 icon.
            if (dist < MIN_DIST_CIRCLE)
            {
              mTransformAction = TransformAction.None;
              SetStateInternal( TransformMarkerState.RingMenu );
              SetIcon( 0 );
              SetPlaneTex( 0 );
              return;
            }

            // For tour markers, the marker is detached, dropped from the list (List.Remove
            // compares the struct's fields) and cleared as the selection before GuidingTour
            // deletes it; the handler then returns to Select.
            if (mTransformAction == TransformAction.Delete)
            {
                if (mCurrentObject.go_type == GO_type.GO_Tour)
                {
                    mCurrentObject.go.transform.parent = null;
                    GameObject go = mCurrentObject.go;
                    mMarkerGOList.Remove(mCurrentObject);
                    mCurrentObject = mZeroObject;
                    GuidingTour.DeleteMarker(go);
                }
                enableIconChooserPlanes( false, false, false );
                SetStateInternal( TransformMarkerState.Select );
            }
          }
        }
        // Every press after the window restarts the timer, so a new drag starts only after the
        // button has been held for TRANS_MIN_TIME again.
        if (m_ipController.GetClickDown( MouseButton.LEFT_MOUSE ))
        {
          if (transTime > TRANS_MIN_TIME)
          {
            // While editing a tour marker, pressing near a different marker moves the selection to
            // it without changing state. Returning here skips the timer reset, so dragging can
            // continue on later frames.
            if (mCurrentObject.go_type == GO_type.GO_Tour)
            {
              marker_t m = SearchNearestObject( mouse_ray, false );
              if (m.go_type != GO_type.GO_none)
              {
                if (m.go != mCurrentObject.go)
                {
                  mCurrentObject = m;
                  return;
                }
              }
            }

            mStateTranPressTime = Time.time;
          }
        }

        if (m_ipController.GetClick( MouseButton.LEFT_MOUSE ) && mTransformAction != TransformAction.None)
        {
          if (transTime > TRANS_MIN_TIME)
          {
            if (mTransformAction == TransformAction.MoveY)
            {
              // Cross(camera right, up) is the camera's forward direction flattened onto the
              // horizontal, so this is a vertical plane facing the camera; only the hit's height
              // is taken.
              Vector3 norm = Vector3.Cross( WbDivingController.mCamera.transform.right,Vector3.up );
              Plane pl = new Plane( -norm, mCurrentObject.go.transform.position );
              float dis;
              if (pl.Raycast( mouse_ray, out dis ))
              {
                Vector3 p = mCurrentObject.go.transform.position;             
                
                p.y = mouse_ray.GetPoint( dis ).y;

                checkCollisionY( ref p );

                mCurrentObject.go.transform.position = p;
                // The marker's own visuals follow the dragged object; tour markers also make
                // GuidingTour rebuild its curve.
                transform.position = p;
                if (mCurrentObject.go_type == GO_type.GO_Tour)
                {
                  GuidingTour.UpdateCurve();
                }
              }
            }
            if (mTransformAction == TransformAction.MoveXZ)
            {
              // A horizontal plane at the object's current height. Raycast fails when the ray is
              // parallel to it or points away, and then the object stays where it is.
              Plane pl = new Plane(Vector3.up, mCurrentObject.go.transform.position );
              float dis;
              if (pl.Raycast( mouse_ray, out dis ))
              {
	        Vector3 p = mouse_ray.GetPoint( dis );	  
                checkCollision( mouse_ray, ref p );

                mCurrentObject.go.transform.position = p;
                transform.position = p;
                if (mCurrentObject.go_type == GO_type.GO_Tour)
                {
                  GuidingTour.UpdateCurve();
                }
              }
            }
            if (mTransformAction == TransformAction.RotateY)
            {
              // Each frame adds -10 degrees per unit of the mouse X axis around world up; for
              // example, an axis value of 0.5 turns the object by -5 degrees.
              float rot = m_ipController.GetAxis( "Mouse X" ) * -10.0f;
              mCurrentObject.go.transform.RotateAround( mCurrentObject.go.transform.position, Vector3.up, rot );
            }
             if (mTransformAction == TransformAction.RotateAll)
            {
              float rot = m_ipController.GetAxis( "Mouse X" ) * -10.0f;
              float rot0 = m_ipController.GetAxis( "Mouse Y" ) * -10.0f;
              // Mouse Y tilts the object around world right first, and then mouse X turns it
              // around world up.
              mCurrentObject.go.transform.RotateAround( mCurrentObject.go.transform.position, Vector3.right, rot0 );
              mCurrentObject.go.transform.RotateAround( mCurrentObject.go.transform.position, Vector3.up, rot );
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// A linear search that returns the first marker whose MarkerObject matches both type and id;
  /// markers without a MarkerObject are skipped. If nothing matches, the result has GO_none and a
  /// null go.
  /// </summary>
  public marker_t GetObjectByTypeID( string type, string id )
  {
    marker_t m = new marker_t( GO_type.GO_none, null, 0.0f, 0 );
    foreach (marker_t new_m in mMarkerGOList)
    {
      MarkerObject mo = new_m.go.GetComponent<MarkerObject>();
      if (mo != null &&
          mo.mType.Equals( type ) &&
          mo.mID.Equals( id ))
      {
        m = new_m;
        break;
      }
    }
    return m;
  }

  /// <summary>
  /// Picks the marker with the smallest normalised miss below MAX_DIST_CIRCLE. For example, markers
  /// at 0.15 and 0.05 give the second, and markers at 0.2 give none. With setStates, it also drives
  /// Select and Crossfade and updates the current selection.
  /// </summary>
  public marker_t SearchNearestObject( Ray mouse_ray, bool setStates )
  {
    marker_t currentObject = new marker_t( GO_type.GO_none, null, 0.0f, 0 );

    float dist = MAX_DIST_CIRCLE;
    foreach (marker_t m in mMarkerGOList)
    {
      bool test = true;
      // Select-only mode offers only non-ship, non-arrow markers with cnt 0, which means hotspots
      // and the first tour marker.
      if (mSelectOnly)
      {
        test = m.go_type != GO_type.GO_Ship &&
               m.go_type != GO_type.GO_Arrow &&
               m.cnt == 0;
      }

      if (test)
      {
        GameObject go = m.go;          
        float distZ = (WbDivingController.mCamera.transform.position - go.transform.position).magnitude;
        
        Ray ray = new Ray(WbDivingController.mCamera.transform.position, go.transform.position - WbDivingController.mCamera.transform.position);
        RaycastHit hitInfo;
        // A marker hidden behind geometry on the above-sea-level layer, as seen along the line
        // from the camera, is skipped.
        LayerMask aboveSeaLevelLayer = 1<<LayerMask.NameToLayer( Overview.STR_LAYER_ABOVE_SEA_LEVEL_LAYER );
        if (Physics.Raycast( ray, out hitInfo, (go.transform.position - WbDivingController.mCamera.transform.position).magnitude, aboveSeaLevelLayer))
        {
            continue;
        }

        if (distZ < MIN_DIST_Z)
        {
          float d = Mathf.Sqrt( distanceToLineSqr( mouse_ray, go.transform.position ) );
          float l = d / distZ;

          if (l < dist)
          {
            dist = l;
            currentObject = m;
          }
        }
      }
    }
    // The marker's own transform and the XZ icon size follow the candidate even when setStates is
    // false.
    if (currentObject.go != null)
    {    
      transform.position = currentObject.go.transform.position;
      IconPlane iconPlane = IconPlaneXZ.GetComponent<IconPlane>();
      iconPlane.SetSize(currentObject.size);
      if (setStates )
      {
    // The state changes before mCurrentObject is updated, so when the state actually changes,
    // SetPlaneTex(0) inside it still sees the previous selection.
    SetStateInternal( TransformMarkerState.Crossfade );      
        mLastObject = mCurrentObject;      
        mCurrentObject = currentObject;

    if (mSelectOnly)
    {
        SetTooltipForCurrentObject();
    }
      }
    } 
    else if (setStates)
    {
        // No marker is near the mouse, so hovering falls back from Crossfade to Select.
        SetStateInternal( TransformMarkerState.Select ); 
    }

    return currentObject;
  }

  /// <summary>
  /// Requires a current object. Tooltips appear only when the object has a MarkerObject and the
  /// edit-tour panel is hidden.
  /// </summary>
  public void SetTooltipForCurrentObject()
  {
    MarkerObject mo = mCurrentObject.go.GetComponent<MarkerObject>();
    EditTourCtrl et = mEditTour.GetComponent<EditTourCtrl>();

    if (mo != null && !et.IsVisible())
    {      
      switch (mCurrentObject.go_type)
      {
        case GO_type.GO_Tour:   
                          if (!mTourToolTip.activeSelf)
                          {
                            ReefConfig.Tour tour = GuidingTour.GetCurrentTour();
                            TourTooltipCtrl tt = mTourToolTip.GetComponent< TourTooltipCtrl >();
                            mTourToolTip.SetActive( true );
                            tt.SetTourGO( mCurrentObject.go, tour );
                            
                            // The tour tooltip closes itself three seconds after it is shown.
                            Invoke("CloseToolTipTour", 3.0f);
                          }
                          break;
        case GO_type.GO_Hotspot:  
                          if (!mHotspotToolTip.activeSelf)
                          {
                          }
                          break;
      }
    }
  }

  /// <summary>
  /// Binds GuidingTour's current hotspot to the currently selected object before showing the
  /// tooltip.
  /// </summary>
  public void OpenToolTipHotspot()
  {
    ReefConfig.Hotspot hotspot = GuidingTour.GetCurrentHotspot();
    HotspotTooltipCtrl ht = mHotspotToolTip.GetComponent< HotspotTooltipCtrl >();
    ht.SetHotspotGO( mCurrentObject.go, hotspot );
    mHotspotToolTip.SetActive( true );
  }

  public void HideEditTour()
  {
    EditTourCtrl et = mEditTour.GetComponent<EditTourCtrl>();
    et.SetVisible(false);
  }

  public void CloseEditTour()
  {
    mEditTour.SetActive( false );
  }

  public void CloseToolTipTour()
  {
    mTourToolTip.SetActive( false );
  }

  /// <summary>
  /// Does nothing while PreventCloseTooltipHotspot's block is in effect.
  /// </summary>
  public void CloseToolTipHotspot()
  {
    if (mAllowCloseTooltipHotspot)
    {
      mHotspotToolTip.SetActive( false );
    }  
  }

  /// <summary>
  /// Each call schedules its own re-enable, so the earliest one to fire ends the block. For
  /// example, Prevent(5) followed by Prevent(1) allows closing again after 1 second.
  /// </summary>
  public void PreventCloseTooltipHotspot( float time )
  {
    mAllowCloseTooltipHotspot = false;
    Invoke("AllowCloseTooltipHotspot", time);
  }

  public void AllowCloseTooltipHotspot()
  {
    mAllowCloseTooltipHotspot = true;
  }

  /// <summary>
  /// Only Select and Crossfade search for a hover target. Crossfade searches before the click check
  /// so that the target stays current. None, and any state not listed, returns false.
  /// </summary>
  public bool MovementControlInternal( Ray ray, float curSpeed )
  {
    switch (mTransformMarkerState)
    {
      case TransformMarkerState.Select:
        {
          SearchNearestObject( ray, true );
          return false;
        }
      case TransformMarkerState.Crossfade:
        {         
          SearchNearestObject( ray, true );
          HandleCrossfadeHighlight( ray );
          return false;
        }
      case TransformMarkerState.RingMenu:
        {
          HandleRingMenu( ray );
          return true;
        }
      case TransformMarkerState.RingSelected:
        {
          HandleTransforms( ray );
          return true;
        }
      default:
        return false;
    }
  }

  /// <summary>
  /// Writes to the shared material, so every renderer using that material shows the new texture.
  /// </summary>
  void SetIcon( int type )
  {
    Texture tex = getIconTex( type );
		IconChooser.renderer.sharedMaterial.SetTexture("_MainTex", tex);
  }

  void setCursorTex( Texture texCursor )
  {
  }

  /// <summary>
  /// Case 0 resets the cursor and, in select-only mode, shows the highlight plane scaled by size
  /// times TRANS_MIN_TIME (a size of 0.3 gives 0.075). Case 2 shows translate arrows, and case 3
  /// picks its plane from mTransformAction.
  /// </summary>
  void SetPlaneTex( int type )
  {
    switch (type)
    {
      case 0:     
		if (mSelectOnly)
	  	{
		  setIconPlane( IconPlaneXZ, Highlight );
		  float f = 1f;
		  if (mCurrentObject.go != null)
		  {
		    f = mCurrentObject.size;
		  }
		  IconPlaneXZ.transform.localScale = Vector3.one * f * TRANS_MIN_TIME;
		}      
        Cursor.SetCursor( null, Vector2.zero, CursorMode.Auto );

        break;
      case 1:   
        setCursorTex( CursorDelete );    
        break;
      case 2:
        setIconPlane( IconPlaneXZ, PfeileTranslate );
        setCursorTex( CursorTranslate );
        break;  
      case 3:
        if (mTransformAction == TransformAction.RotateY)
        {
          setIconPlane( IconPlaneXZ, PfeileRotate );
          setCursorTex( CursorRotate );
        }
        if (mTransformAction == TransformAction.RotateAll)
        {
          setIconPlane( IconPlaneXZ, PfeileRotate );
          setCursorTex( CursorRotate3D );
        }
        if (mTransformAction == TransformAction.MoveY)
        {
          setIconPlane( IconPlaneY, PfeileUpDown );
          setCursorTex( CursorUpDown );
        }
        break;  
      default:
        Cursor.SetCursor( null, Vector2.zero, CursorMode.Auto );
        break;    
    }    
  }

  /// <summary>
  /// Hides the chooser as well as both planes, so once an action is chosen only the action's plane
  /// stays visible; a null texture leaves everything hidden.
  /// </summary>
  void setIconPlane( Transform plane, Texture texPlane )
  {
    enableIconChooserPlanes( false, false, false );
    if (texPlane != null)
    {
      plane.renderer.sharedMaterial.SetTexture("_MainTex", texPlane);
      plane.gameObject.SetActive( true );
    }          
  }

  /// <summary>
  /// Index -1 means the crossfade icon. Any other index selects from the current type's circle
  /// array, and GO_none yields null.
  /// </summary>
  Texture getIconTex( int type )
  {
    if (type == -1)
    {
      return CrossFade;
    }

    Texture tex = null;
          
    switch (mCurrentObject.go_type)
    {
      case GO_type.GO_Ship:
        tex = ShipCircle[type];
        break;
      case GO_type.GO_Hotspot:
        tex = TourenCircle[type];
        break;
      case GO_type.GO_Arrow:
        tex = StromCircle[type];
        break;
      case GO_type.GO_Tour:
        tex = TourenCircle[type];
        break;
    }
    return tex;
  }

  void enableIconChooserPlanes( bool bc, bool bxz, bool by )
  {
    IconChooser.gameObject.SetActive( bc );
    IconPlaneXZ.gameObject.SetActive( bxz );
    IconPlaneY.gameObject.SetActive( by );
  }

  /// <summary>
  /// Applies visuals only when the state changes. RingSelected has no visual case, so its callers
  /// set icons and planes beforehand.
  /// </summary>
  public void SetStateInternal( TransformMarkerState state )
  {
    if (mTransformMarkerState != state)
    {  
      switch (state)
      {
        case TransformMarkerState.None:
          enableIconChooserPlanes( false, false, false );     
          SetIcon( -1  );
          SetPlaneTex( 0 );
          break;
        case TransformMarkerState.StartSelect:
          enableIconChooserPlanes( false, false, false );     
          SetIcon( -1  );
          SetPlaneTex( 0 );
          // StartSelect is never stored: it resets visuals with the chooser hidden and then
          // becomes Select, which keeps the chooser hidden until Crossfade shows it.
          state = TransformMarkerState.Select;
          break;
        case TransformMarkerState.Select:
          enableIconChooserPlanes( true, false, false );     
          SetIcon( -1  );
          SetPlaneTex( 0 );
          break;
        case TransformMarkerState.Crossfade:
          enableIconChooserPlanes( true, false, false );     
          SetIcon( -1  );
          SetPlaneTex( 0 );
          break;
        case TransformMarkerState.RingMenu:
          enableIconChooserPlanes( true, false, false );     
          SetIcon( 0  );
          break;
      }
      mTransformMarkerState = state;
    }
  } 
}
