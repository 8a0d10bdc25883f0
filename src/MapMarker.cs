/*
 * Drives one map marker, mainly of type "Reef": a big point mesh whose material colour, icon
 * texture and "_Cutoff" reflect a purchase or download State, plus a small point, a line between
 * them and a label plate. Awake finds children by index (0 plate, 1 big hit box, 2 small point, 3
 * big point) and subscribes to cancel and delete events. Start reads colours from GUIConfig, wires
 * an InputButton to FocusCamera and starts SetupPlate to size the label. Each frame the marker
 * eases toward a target offset and, when selected, rescales and moves depending on the parent
 * RegionMap's distanceFactor, with 0.3 as the zoom threshold. Download callbacks of several
 * signatures all funnel into private handlers that match the item id against markerId and set
 * MarkerState.
 */
using UnityEngine;
using System.Collections;

public class MapMarker : MonoBehaviour {
	
	#region PUBLIC FIELDS
	
	/// <summary>
	/// Rate multiplied by Time.deltaTime for the offset lerp in UpdatePosition; ResetPosition
	/// doubles it.
	/// </summary>
	public const float	OFFSET_LERP			= 10.0f;
	/// <summary>
	/// Base distance between marker and label used by GetLabelPosition.
	/// </summary>
	public const float	OFFSET_DEFAULT		= 0.75f;
	/// <summary>
	/// Base line width, scaled in enableLR as (1 + scaleXY * 160) * this value; for scaleXY 0.01
	/// the width is 2.6 * 1.25e-3 = 3.25e-3.
	/// </summary>
	public const float	LINE_REND_DEFAULT_WIDTH = 1.25e-3f;
	
	#endregion
	
	#region PROTECTED FIELDS
	#region PROTECTED FIELDS : CONSTANTS
	
	#endregion
	#region PROTECTED FIELDS : STATIC FIELDS
	#endregion
	#region PROTECTED FIELDS : EDITOR FIELDS
	
	public Color COLORCODE_BUYABLE;
	public Color COLORCODE_ToDOWNLOAD;
	public Color COLORCODE_DOWNLOADED;
	public Color COLORCODE_DOWNLOADING;
	public Color COLORCODE_NonBUYABLE;
	
	public Color COLORCODE_TEXT;
	public Color COLORCODE_TEXT_SELECT;
	public Color COLORCODE_ICON;
	public Color COLORCODE_DOWNLOAD_BAR;
	public Color COLORCODE_SELECT_MARKER;
	public Color COLORCODE_INACTIVE;
	
	/// <summary>
	/// The texture used when the Reef is locked (Buyable or NonBuyable)
	/// </summary>
	public Texture2D 	texLocked; 
	/// <summary>
	/// The texture used when the Reef is have to be downloaded
	/// </summary>
	public Texture2D 	texDownload;
	/// <summary>
	/// The transparent texture that is used to... yeah a transparent texture
	/// </summary>
	public Texture2D 	texTransparent;
	/// <summary>
	/// Icon shown for the DOWNLOADED state.
	/// </summary>
	[SerializeField]
	private Texture2D m_diveIconTexture;
	
	/// <summary>
	/// INVALID paints the marker magenta with a transparent icon in ChangeState.
	/// </summary>
	public enum State{INVALID=-1, BUYABLE, ToDOWNLOAD, DOWNLOADED, DOWNLOADING, NonBUYABLE}
	public string type ;
	public string markerId ;
	public string title ;
	/// <summary>
	/// Awake resets this to INVALID, for which GetLabelPosition returns zero, so it must be
	/// assigned after Awake to place the label.
	/// </summary>
	public LabelOffset labelOffsetType ;
	public Vector3 labelOffset ;
	/// <summary>
	/// Saved from the transform's x scale on selection and written back on deselection; it also
	/// sets the line width.
	/// </summary>
	public float scaleXY ;
	/// <summary>
	/// The amount of incrementation that will be applied when selected
	/// </summary>
	public float selectScaleInc ;
	
	#endregion 
	#region PROTECTED FIELDS : INSTANCE FIELDS
	
	/// <summary>
	/// First RegionMap found from this object upward; its distanceFactor is read each frame and
	/// compared with 0.3.
	/// </summary>
	private RegionMap 		m_rm;
	
	private State 			_state ;
	private MeshRenderer 	_mr;
	private MeshRenderer 	iconPointMR; 

	/// <summary>
	/// Eased toward _targetOffset each frame in UpdatePosition; the marker sits at _origPos plus
	/// this value.
	/// </summary>
	private Vector3 		_currOffset;
	private Vector3 		_targetOffset;
	
	/// <summary>
	/// World position captured in Start, after Awake has run.
	/// </summary>
	private Vector3 		_origPos; 
	private Vector3			_origLocalPos;
	/// <summary>
	/// Allows only one ResetPosition step per frame; LateUpdate clears it.
	/// </summary>
	private bool 			_isResetting;
	
	/// <summary>
	/// World point that a selected reef marker is pushed toward when zoomed out.
	/// </summary>
	public	readonly Vector3	OFFSET_TARGET_POINT	= new Vector3(10.0f, 0, 0);
	
	private bool 	_plateVis;
	
	private bool 	_isSelected;
	private LineRenderer  	_lr;
	private bool 	_isActive;
	private CameraController _camController;
	
	/// <summary>
	/// Child 1 collider; PlateVisibility deactivates it while the plate is shown.
	/// </summary>
	private BoxCollider _bigHB;
	/// <summary>
	/// Applied once in Awake to the big point's scale.
	/// </summary>
	private float m_bigPointInitScale = 1.6f;
	/// <summary>
	/// Extra big point scale while selected, also used as the marker radius when placing the label.
	/// </summary>
	private float m_bigPointSelectedIncrementalScale = 1.25f;
	private Vector3 m_bigPointDefaultScale;
	private float m_initializedSelectScaleInc = 1;
	/// <summary>
	/// Set only by initRelativePlatePosition; unselected markers put their plate back here every
	/// frame.
	/// </summary>
	private Vector3 m_relativePlatePosition;
	private Vector3 m_initialPosition;
	/// <summary>
	/// Enabled only while the marker is selected.
	/// </summary>
	private BoxCollider m_bigPointClickCollider;

	#endregion 
	#endregion
	#region EVENTS
	#region EVENTS : UNITY
	/// <summary>
	/// Child order is fixed: the lookups below and in Start and SetupPlate use child indices, and
	/// type must already be set when Awake runs.
	/// </summary>
	private void Awake() 
	{
		m_initialPosition = transform.position;
		isInit 		= false;
		plate 		= transform.GetChild(0).gameObject;
		origPlatePos = plate.transform.localPosition;
		
		labelOffsetType = LabelOffset.INVALID;
		labelOffset = Vector3.zero;
		backgroundCollider = null;
		
		_camController = GameObject.Find("Region Camera").GetComponent<CameraController>();
		
		if(type == "Reef")
		{
			if(smallPoint == null)
				smallPoint = transform.GetChild(2).gameObject;
			
			if(bigPoint == null)
			{
				bigPoint = transform.GetChild(3).gameObject;
				m_bigPointClickCollider = bigPoint.GetComponent<BoxCollider>();

				// The big point is enlarged by 1.6, and that enlarged scale becomes the default
				// that other code resets to; the main collider is matched to it in x and y.
				bigPoint.transform.localScale *= m_bigPointInitScale;
				m_bigPointDefaultScale = bigPoint.transform.localScale;
				
				BoxCollider mainCollider = transform.GetComponent<BoxCollider>();
				mainCollider.size = new Vector3(m_bigPointDefaultScale.x, m_bigPointDefaultScale.y, mainCollider.size.z);
			}
			
			iconPointMR = smallPoint.GetComponent<MeshRenderer>();
			_mr = bigPoint.GetComponent<MeshRenderer>();
			// A cutoff of 1 hides the download fill; OnDownloadProgressing lowers it as progress
			// grows.
			_mr.materials[0].SetFloat("_Cutoff",1);
		}
		
		// For reefs this paints the INVALID look until Start reapplies _state.
		MarkerState		= State.INVALID;
		selectScaleInc	= m_initializedSelectScaleInc;
		
		// OnDestroy removes both of these listeners.
		ReefDownloadList.AddOnDownloadCancelListener(OnCancelDownloadClicked);
		ReefConfig.AddOnDeleteBundleListener(OnDeleteBundle);
	}
	
	private void OnDestroy()
	{
		ReefDownloadList.RemoveOnDownloadCancelListener(OnCancelDownloadClicked);
		ReefConfig.RemoveOnDeleteBundleListener(OnDeleteBundle);
		
		// App Config is looked up by name, and its listeners are removed only if both the object
		// and its AppConfig component are found.
		GameObject go = GameObject.Find("App Config");
		
        if (go != null)
        {
            AppConfig config = go.GetComponent<AppConfig>();
            if (config != null)
            {
                config.RemoveDownloadStartListener(OnStartDownload);
                config.RemoveDownloadProgressListener(OnDownloadProgress);
                config.RemoveDownloadErrorListener(OnCancelDownload);
                config.RemoveDownloadCompleteListener(OnFinishedDownload);
                config.RemoveBuyReefLicenseSuccessListener(OnBought);
            }
        }
	}
	
	private void Start() 
	{
		isHovered 	= false;
		_isSelected = false;
		_isResetting = false;
		//Get the region map (the one that handles few display)

		m_rm = this.transform.GetComponentsInParent<RegionMap>()[0];
		
		//Retrieve the colour codes from the GUI config
		COLORCODE_BUYABLE = GUIConfig.GetColourValue("mapMarkerLocked");
		COLORCODE_ToDOWNLOAD = GUIConfig.GetColourValue("mapMarkerR2Download");
		COLORCODE_DOWNLOADED = GUIConfig.GetColourValue("mapMarkerReady");
		COLORCODE_DOWNLOADING = GUIConfig.GetColourValue("mapMarkerR2Download");
		COLORCODE_NonBUYABLE = Color.grey;
		
		COLORCODE_TEXT = GUIConfig.GetColourValue("mapMarkerText");
		COLORCODE_TEXT_SELECT = GUIConfig.GetColourValue("mapMarkerTextSelect");
		COLORCODE_ICON = GUIConfig.GetColourValue("mapMarkerIcon");
		COLORCODE_DOWNLOAD_BAR = GUIConfig.GetColourValue("mapMarkerDownloading");
		COLORCODE_SELECT_MARKER = GUIConfig.GetColourValue("mapMarkerSelect");
		COLORCODE_INACTIVE = GUIConfig.GetColourValue("mapMarkerInActive");
		
		_isActive = true;
		
		//Set the initial state and manage the colour and the texture
		MarkerState	= _state ;
		
		//If we are using the reef, then we install the InputButton
		InputButton ib;
		
		if (type == "Reef")
		{
			// Reefs get a new InputButton; other types must already carry one.
			ib = gameObject.AddComponent<InputButton>();
			
			_mr.materials[0].SetColor("_IconColor", COLORCODE_ICON);
			_mr.materials[0].SetColor("_DownBarColor", COLORCODE_DOWNLOAD_BAR);
			_mr.materials[0].SetColor("_SelectColor", COLORCODE_SELECT_MARKER);
		} else {
			ib = this.GetComponent<InputButton>();
		}
		
		if (type == "Reef")
		{
			_bigHB = this.transform.GetChild(1).GetComponent<BoxCollider>();
			ib.BCs.Add(_bigHB);
			ib.BCs.Add(transform.GetChild(0).GetComponent<BoxCollider>());
			
			// The click is bound by method name, so FocusCamera is called with zoomVal 0.08 and
			// allowZoom true.
			ib.onClick.target = this;
			ib.onClick.methodName = "FocusCamera";
			ib.onClick.parameters[0].value = 0.08f;
			ib.onClick.parameters[1].value = true;
		}
		
		_origPos = transform.position;
		_origLocalPos = transform.localPosition;
		
		// Set before IsSelected is assigned below, because the setter does nothing while isInit is
		// false.
		isInit = true;
		
		//Set unitinit values
		if (type == "Reef")
		{
			_lr = plate.GetComponent<LineRenderer>();
			_lr.SetPosition(0, transform.position);
			IsSelected = false;
			
			// Started by name, so the coroutine can also be stopped by that name.
			StartCoroutine("SetupPlate");
		}
	}
	
	private void Update() 
	{
		// Visuals first, then the eased offset, then the selected-marker push; OffsetTowards
		// overwrites the position UpdatePosition set.
		UpdateVisuals();
		
		UpdatePosition();
		
		if (type == "Reef")
		{
			// Moves a selected reef at most 1.25 units toward OFFSET_TARGET_POINT.
			OffsetTowards(OFFSET_TARGET_POINT, 1.25f);
		}
	}
	
	private void LateUpdate() 
	{
		// Re-arms ResetPosition for the next frame.
		_isResetting = false;
		//Bring the selected marker slightly to the front to avoid two labels overlapping
		if(IsSelected)
			transform.position = new Vector3(transform.position.x, transform.position.y, _origPos.z - 0.01f);
		else
			transform.position = new Vector3(transform.position.x, transform.position.y, _origPos.z);
		
		if(type == "Reef" && !IsSelected)
		{
			// Unselected reefs grow with zoom: at distanceFactor 1 the big point gains 0.15 in x
			// and y over its default.
			float t = m_rm.distanceFactor;
			
			bigPoint.transform.localScale = new Vector3(m_bigPointDefaultScale.x + t*0.15f, m_bigPointDefaultScale.y + t*0.15f, m_bigPointDefaultScale.z);
		}	
	}
	#endregion 
	#region EVENTS : CALLBACKS
	/// <summary>
	/// Only records the hover flag; the early return skips repeat calls with the same value.
	/// </summary>
	private void ManageHover(UIXWidget widget, bool hovered) 
	{
		//Note: We are using the same input button from the marker and from the text
		//If is the same then return.
		if(isHovered == hovered)
			return;
		
		isHovered 	= hovered;
	}
	#endregion 
	#region EVENTS : INPUT
	#endregion 
	#region EVENTS : DELEGATE MANAGEMENT
	#endregion 
	#endregion
	#region METHODS
	#region METHODS : PUBLIC
	/// <summary>
	/// The setter stores the state and repaints only for reefs.
	/// </summary>
	public State MarkerState
	{
		get {	return _state;	}
		set
		{
			_state = value;
			
			if(type == "Reef")
			{
				ChangeState(value);
			}
		}
	}
	
	public bool isInit
	{
		get;
		private set;
	}
	
	public bool isHovered
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Ignored before Start finishes. Deselecting restores the original position and default scales
	/// and sets the text alpha to 0.8; selecting uses alpha 1.
	/// </summary>
	public bool IsSelected
	{
		get 
		{	return _isSelected;	}
		set
		{
			if(!isInit)
				return;
			
			Color baseColor = _mr.materials[0].GetColor("_MainColor");
			Color cmt		= COLORCODE_TEXT_SELECT;
			Color lineColor	= COLORCODE_TEXT_SELECT;
				
			if(value)
			{
				cmt = COLORCODE_TEXT_SELECT;
				cmt.a = 1.0f;
			}
			else
			{
				cmt = COLORCODE_TEXT;
				
				//Reset the position
				this.transform.position = _origPos;
				smallPoint.transform.localPosition = Vector3.zero;
				
				//And reduce the scale
				bigPoint.transform.localScale = m_bigPointDefaultScale;
				smallPoint.transform.localScale = new Vector3(1,1,1);
				cmt.a = 0.8f;
				
				this.transform.GetChild(0).localScale = new Vector3(1,1,1);
			}
			
			_mr.materials[0].SetColor("_MainColor",  baseColor);
			_lr.SetColors(lineColor, lineColor);
			_lr.materials[0].color = lineColor;
			
			// The line shows only while selected and zoomed out (distanceFactor at least 0.3).
			this.enableLR = m_rm.distanceFactor >= 0.3f && value;
			
			// Plate child 1 is the label text (see SetupPlate), so this tints the text.
			MeshRenderer bgMR = this.plate.transform.GetChild(1).renderer as MeshRenderer;
			bgMR.materials[0].color = cmt;
			
			if(!value)
			{
				this.transform.localScale = new Vector3(scaleXY, scaleXY, 1);
				// After deselection the plate stays visible only when zoomed in.
				this.PlateVisibility = (m_rm.distanceFactor < 0.3f);
				
				_mr.materials[0].SetFloat("_Selected", 0);
			} else {
				// Saves the current scale so deselection can restore it.
				scaleXY = this.transform.localScale.x;
				_mr.materials[0].SetFloat("_Selected", 1);
			}
			
			if (value)
			{
				this.m_bigPointClickCollider.enabled = true;
			} else {
				this.m_bigPointClickCollider.enabled = false;
			}
			
			_isSelected = value;
		}
	}
	
	/// <summary>
	/// Acts only on a real change. The big hit box is active only while the plate is hidden. A
	/// hidden plate gets a transparent icon; a shown plate gets the icon for its state, and INVALID
	/// leaves the texture as it is.
	/// </summary>
	public bool PlateVisibility
	{
		get {	return _plateVis;	}
		set
		{
			if(value != _plateVis)
			{
				plate.SetActive(value);
				_plateVis = value;
				
				if (type == "Reef")
				{
					if (_bigHB != null)
						_bigHB.gameObject.SetActive(!value);
					
					if(!value)
					{
						//We are managing the texture in another ways
						_mr.materials[0].SetTexture("_IconTex", texTransparent);
					}
					else
					{
						switch (MarkerState)
						{
							case (State.BUYABLE):
							case (State.NonBUYABLE):
								_mr.materials[0].SetTexture("_IconTex", texLocked);
								break;
							case (State.ToDOWNLOAD):
							case (State.DOWNLOADING):
								_mr.materials[0].SetTexture("_IconTex", texDownload);
								break;
							case (State.DOWNLOADED):
								_mr.materials[0].SetTexture("_IconTex", m_diveIconTexture);
								break;
						}
					}
				}
			}
		}
	}
	
	public Vector3 Offset
	{
		get {	return _targetOffset;	}
		set { _targetOffset = value;	}
	}
	
	public Vector3 OrigPos
	{
		get {	return _origPos;	}
		set { _origPos = value;	}
	}
	
	public BoxCollider backgroundCollider
	{
		get;
		private set;
	}
	
	public Vector3 origPlatePos
	{
		get;
		private set;
	}
	
	public GameObject plate
	{
		get;
		private set;
	}
	
	public GameObject smallPoint
	{
		get;
		private set;
	}
	
	public GameObject bigPoint
	{
		get;
		private set;
	}
	
	/// <summary>
	/// The dive icon appears only when the marker is selected and downloaded; in every other case
	/// the icon is transparent.
	/// </summary>
	public void setIconTexture()
	{
		if (IsSelected && MarkerState == State.DOWNLOADED)
		{
			_mr.materials[0].SetTexture("_IconTex", m_diveIconTexture);
		} else {
			_mr.materials[0].SetTexture("_IconTex", texTransparent);
		}
	}
	
	#endregion 
	#region METHODS : PRIVATE
	/// <summary>
	/// When enabled, the line runs from the big point to the small point, pushed 1.5e-3 in z; when
	/// disabled, it collapses to zero width at the big point.
	/// </summary>
	private bool enableLR
	{
		get {	return this._lr.enabled; }
		set {
			//Nasty way but required to keep the LR the right size
			if(value)
			{
				float t = 1.5e-3f;
				_lr.SetPosition(0, new Vector3(bigPoint.transform.position.x, bigPoint.transform.position.y,bigPoint.transform.position.z + t) );
				_lr.SetPosition(1, new Vector3(smallPoint.transform.position.x, smallPoint.transform.position.y, smallPoint.transform.position.z + t) );
																						 
				float w = (1 + scaleXY * 160) * LINE_REND_DEFAULT_WIDTH;
				_lr.SetWidth(w, w);
			} else {
				_lr.SetPosition(0, bigPoint.transform.position);
				_lr.SetPosition(1, bigPoint.transform.position );
				_lr.SetWidth(0, 0 );
			}
		}
	}
	
	/// <summary>
	/// Must be called after the plate has been positioned, since OffsetTowards restores this value
	/// for unselected markers.
	/// </summary>
	public void initRelativePlatePosition()
	{
		m_relativePlatePosition = plate.transform.localPosition;
	}
	
    public void OnBought(string userId, float credits, string reefId)
    {
        if (reefId == this.markerId)
		{
			this.MarkerState = State.ToDOWNLOAD;
		}
    }
			
	/// <summary>
	/// Repaints only when the flag changes; an inactive marker uses COLORCODE_INACTIVE for every
	/// valid state.
	/// </summary>
	public void SetActive(bool active)
	{
		if (_isActive != active)
		{
			_isActive = active;
			SetColors(this.MarkerState);
		}
	}
	
	/// <summary>
	/// Same colour choice as ChangeState but leaves the icon texture and cutoff untouched.
	/// </summary>
	public void SetColors(State state)
	{
		switch (state)
		{
			case (State.BUYABLE):
				if (_isActive)
				{
				_mr.materials[0].SetColor("_MainColor", COLORCODE_BUYABLE);
				} else {
					_mr.materials[0].SetColor("_MainColor", COLORCODE_INACTIVE);
				}
				break;
			case (State.DOWNLOADING):
				if (_isActive)
				{
					_mr.materials[0].SetColor("_MainColor", COLORCODE_DOWNLOADING);
				} 
				else 
				{
					_mr.materials[0].SetColor("_MainColor", COLORCODE_INACTIVE);
				}
				break;
			case (State.DOWNLOADED):
				if (_isActive)
				{
					_mr.materials[0].SetColor("_MainColor", COLORCODE_DOWNLOADED);
				} else {
					_mr.materials[0].SetColor("_MainColor", COLORCODE_INACTIVE);
				}
				break;
			case (State.ToDOWNLOAD):
				if (_isActive)
				{
					_mr.materials[0].SetColor("_MainColor", COLORCODE_ToDOWNLOAD);
				} else {
					_mr.materials[0].SetColor("_MainColor", COLORCODE_INACTIVE);
				}
				break;
			case(State.NonBUYABLE):
				if (_isActive)
				{
					_mr.materials[0].SetColor("_MainColor", COLORCODE_NonBUYABLE);
				} else {
					_mr.materials[0].SetColor("_MainColor", COLORCODE_INACTIVE);
				}
				break;
			case (State.INVALID):
			default:
				_mr.materials[0].SetColor("_MainColor",  new Color(1,0,1,1));
				break;
		}
	}
	
	/// <summary>
	/// These overloads let different event sources share one handler, which ignores the extra
	/// arguments.
	/// </summary>
	public void OnStartDownload(string itemId)
    {
        this.OnStartedDownload(itemId);
    }
	
    public void OnStartDownload(string itemType, string itemId)
    {
        this.OnStartedDownload(itemId);
    }

    public void OnStartDownload(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId)
    {
        this.OnStartedDownload(itemId);
    }

    private void OnStartedDownload(string itemId)
    {
        // The guard avoids repainting a marker that is already downloading.
        if (itemId == this.markerId && this.MarkerState != State.DOWNLOADING)
		{
			this.MarkerState 	= State.DOWNLOADING;
		}
    }
	
	public void OnDownloadProgress(string itemId, float progress)
    {
        this.OnDownloadProgressing(itemId, progress);
    }

    public void OnDownloadProgress(string itemType, string itemId, float progress)
    {
        this.OnDownloadProgressing(itemId, progress);
    }

    public void OnDownloadProgress(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, float progress)
    {
        this.OnDownloadProgressing(itemId, progress);
    }

    private void OnDownloadProgressing(string itemId, float progress)
    {
        if (itemId == this.markerId)
        {
			if (this.MarkerState != State.DOWNLOADING)
			{
                this.MarkerState = State.DOWNLOADING;
			}
			// The fill follows progress: 0.25 gives a cutoff of 0.75, and 1 gives the floor of
			// 0.0025, so the cutoff never reaches 0.
			_mr.materials[0].SetFloat("_Cutoff", Mathf.Max(1 - progress, 0.0025f));
        }
    }
		
	public void OnFinishedDownload(ReefConfig.Reef reef)
    {
        this.OnFinishingDownload(reef.id);
    }

    public void OnFinishedDownload(string itemType, string itemId, WWW itemDownload)
    {
        this.OnFinishingDownload(itemId);
    }

    public void OnFinishedDownload(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, WWW itemDownload)
    {
		this.OnFinishingDownload(itemId);
    }
	
	/// <summary>
	/// A finished download of this marker's reef sets DOWNLOADED, which also resets the cutoff to
	/// 1.
	/// </summary>
	public void OnFinishingDownload(string itemId)
    {
        if (itemId == this.markerId)
        {
			this.MarkerState 	= State.DOWNLOADED;
        }
    }
	
	public void OnCancelDownload(string itemId, string reefBundleUrl, string error)
    {
        this.OnCancelingDownload(itemId);
    }

    public void OnCancelDownloadClicked(string itemId)
    {
        this.OnCancelingDownload(itemId);
    }

    public void OnCancelDownload(string itemType, string itemId, string itemUrl, string error)
    {
        this.OnCancelingDownload(itemId);
    }

    public void OnCancelDownload(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, string itemUrl, string error)
    {
        this.OnCancelingDownload(itemId);
    }
	
	private void OnCancelingDownload(string itemId)
	{
		if (itemId == this.markerId)
        {
			this.MarkerState 	= State.ToDOWNLOAD;
        }
	}
		
	public void OnDeleteBundle(string reefId)
    {
        // Unlike the == checks elsewhere, a null reefId throws here.
        if (reefId.Equals(this.markerId))
        {
			this.MarkerState = State.ToDOWNLOAD;
        }
    }
	
	/// <summary>
	/// One damped step toward zero per frame: at deltaTime 0.016 the factor is 0.32, so the target
	/// loses 32% of its length.
	/// </summary>
	public void ResetPosition()
	{
		if (!_isResetting)
		{
			_isResetting = true;
			
			_targetOffset = Vector3.Lerp(_targetOffset, Vector3.zero, Time.deltaTime * OFFSET_LERP * 2.0f);
		}
	}
	
	/// <summary>
	/// Returns the label's local offset. For DOWN with radius 1.25 and width 3, x = 1.25 - 1.5 =
	/// -0.25 and y = -0.75; RIGHT_UP gives (0.75, 0.375); INVALID gives zero.
	/// </summary>
	public Vector3 GetLabelPosition(LabelOffset offset, float markerRadius, float backgroundScaleX) 
	{		
		Vector3 ret      = Vector3.zero;
		float   distance = OFFSET_DEFAULT;

		switch (offset)
		{
			case LabelOffset.DOWN:
				ret.x = markerRadius - backgroundScaleX / 2;
				ret.y = -distance;
				break;
			case LabelOffset.UP:
				ret.x = markerRadius - backgroundScaleX / 2;
				ret.y = distance;
				break;
			case LabelOffset.LEFT:
				ret.x = markerRadius - backgroundScaleX;
				break;
			case LabelOffset.LEFT_DOWN:
				ret.x = markerRadius - backgroundScaleX;
				ret.y = -0.5f * distance;
				break;
			case LabelOffset.LEFT_UP:
				ret.x = markerRadius - backgroundScaleX;
				ret.y = 0.5f * distance;
				break;
			case LabelOffset.RIGHT:
				ret.x = distance;
				break;
			case LabelOffset.RIGHT_DOWN:
				ret.x = distance;
				ret.y = -0.5f * distance;
				break;
			case LabelOffset.RIGHT_UP:
				ret.x = distance;
				ret.y = 0.5f * distance;
				break;
		}
		
		return ret;
	}
	
	public void OnHover()
	{
		ManageHover(null, true);
	}	
	
	/// <summary>
	/// Clears hover and selection, then tells the InputButton so its own selection state matches.
	/// </summary>
	public void OnDeselect()
	{
		ManageHover(null, false);
		IsSelected = false;
		gameObject.GetComponent<InputButton>().ForceSelection(false);
	}
	
	private void OnHoverExit()
	{
		ManageHover(null, false);
	}
	
	/// <summary>
	/// Clears the hover flag so a disabled marker does not stay hovered.
	/// </summary>
	private void OnDisable() 
	{
		if (isHovered)
		{
			OnHoverExit();
		}
	}

	public float initializedSelectScaleInc
	{
		get { return m_initializedSelectScaleInc; }
	}
	#endregion 
	#region METHODS : STATIC
	#endregion 
	#region METHODS : OTHER
	/// <summary>
	/// Waits one frame if the text has no height yet, then sizes the background to the text width
	/// in local units plus 0.5. Its centre sits at (width - 0.5) / 2, so the left edge stays at
	/// -0.25: text 2 world units wide at scale 0.5 gives width 4.5 and centre 2.0. The collider is
	/// matched to it.
	/// </summary>
	private IEnumerator SetupPlate() 
	{
		Transform  plate 		= this.transform.GetChild(0);
		Transform  background 	= plate.GetChild(0);
		Transform  text 		= plate.GetChild(1);
		
		BoxCollider 	bc = plate.GetComponent<BoxCollider>();
		backgroundCollider = bc;
		
		TextMesh label = text.GetComponent<TextMesh>();
		
		if (label.renderer.bounds.size.y < 0.1)
		{
			yield return new WaitForEndOfFrame();
		}
		
		label.text = title;
		
		background.localScale          = new Vector3(label.renderer.bounds.size.x * (1/this.transform.lossyScale.x) + 0.5f, 1, 1);
		background.localPosition       = new Vector3((background.localScale.x - 0.5f) * 0.5f, 0, 0);
		bc.center = background.localPosition;
		bc.size   = new Vector3(background.localScale.x, 1, bc.size.z);
		
		// Setting the field directly makes the PlateVisibility assignment below count as a change,
		// so the plate is really hidden.
		this._plateVis = true;
		
		if(!this.IsSelected)
		{
			this.PlateVisibility = false;
		}
	}
	
	/// <summary>
	/// Unity's Vector3 != is approximate, so easing stops once the offsets are very close.
	/// </summary>
	private void UpdatePosition()
	{
		if (_currOffset != _targetOffset)
		{
			Vector3 v = Vector3.Lerp(_currOffset, _targetOffset, Time.deltaTime * OFFSET_LERP);
			_currOffset = v;
			
			transform.position = _origPos + v;
		}
	}
	
	/// <summary>
	/// While selected with selectScaleInc 1, the big point is 1.25 times its default, the small
	/// point scale is 1.25 and the plate scale is max(1, 1.2) = 1.2.
	/// </summary>
	private void UpdateVisuals()
	{
		if(type == "Reef")
		{
			this.iconPointMR.enabled = m_rm.distanceFactor >= 0.3f && IsSelected;
			
			if(IsSelected)
			{
				float t = Mathf.Max(selectScaleInc, 1.2f);
				float ts = (selectScaleInc) * 1.25f;
				
				bigPoint.transform.localScale = new Vector3(m_bigPointDefaultScale.x * selectScaleInc * m_bigPointSelectedIncrementalScale, m_bigPointDefaultScale.y * selectScaleInc * m_bigPointSelectedIncrementalScale, m_bigPointDefaultScale.z);
				smallPoint.transform.localScale = new Vector3(ts, ts, 1);
				
				this.enableLR = m_rm.distanceFactor >= 0.3f;
				
				this.transform.GetChild(0).localScale = new Vector3(t, t, 1);
			}
		}
	}
	
	/// <summary>
	/// When zoomed in, it selects through the RegionMap and focuses without zooming.
	/// </summary>
	public void FocusCamera(float zoomVal = 0.05f, bool allowZoom = true)
	{
		if (m_rm.distanceFactor < 0.3f)
        {
			m_rm.SelectMarker(this);
			allowZoom = false;
        }
		
		_camController.FocusOnMapMarker(this, zoomVal, allowZoom);
	}
	
	/// <summary>
	/// A second click on a selected marker goes to OnMarkerClick; otherwise the marker is selected.
	/// </summary>
	private void Select()
	{
		if (IsSelected)
		{
			m_rm.OnMarkerClick(this);
		}
		else
		{
			m_rm.SelectMarker(this);
		}
	}
	
	/// <summary>
	/// Zoomed out, the push factor is clamp((distanceFactor - 0.3) * 0.5, 0, 1): at 0.7 it is 0.2,
	/// so the marker moves 0.2 * 1.25 = 0.25 units toward p while the small point stays at the
	/// origin and the line joins them.
	/// </summary>
	private void OffsetTowards(Vector3 p, float maxLength)
	{
		if(!IsSelected)
		{
			plate.transform.localPosition = m_relativePlatePosition; 
			return;
		}

		float distance = (m_rm.distanceFactor - 0.3f)*0.5f;
		distance = Mathf.Clamp(distance, 0, 1);
		
		// The label offset uses 1.25 as the radius and the collider width, then is scaled by the
		// plate scale, by 1.25 and by 1.2.
		Vector3 plateOff = GetLabelPosition(this.labelOffsetType, m_bigPointSelectedIncrementalScale, backgroundCollider.size.x) * plate.transform.localScale.x * m_bigPointSelectedIncrementalScale;
		plate.transform.localPosition = plateOff * 1.2f;
		
		if (m_rm.distanceFactor < 0.3f)
        {
			// Zoomed in, the marker keeps its eased local offset and the small point returns to
			// the centre.
			this.transform.localPosition = _origLocalPos + _currOffset;
		   	smallPoint.transform.localPosition = Vector3.zero;
        }
		else
		{
		Vector3 z = Vector3.zero;
		Vector3 diff = p - _origPos;
		Vector3 dir = Vector3.zero;
		
		// Drops z so the push stays in the map plane.
		diff.z = 0.0f;

		dir = diff;
		dir.Normalize();

		z = Vector3.Lerp(_origPos, _origPos + (dir*maxLength), distance);
					
		this.transform.position = z;
		this.smallPoint.transform.position = _origPos;
		}
	}
	
	
	private void ChangeState(State s) 
	{	
		switch (s)
		{
		case (State.BUYABLE):
			if (_isActive)
			{
				_mr.materials[0].SetColor("_MainColor", COLORCODE_BUYABLE);
			} else {
				_mr.materials[0].SetColor("_MainColor", COLORCODE_INACTIVE);
			}
			_mr.materials[0].SetTexture("_IconTex", texLocked);
			break;
		case (State.DOWNLOADING):
			if (_isActive)
			{
				_mr.materials[0].SetColor("_MainColor", COLORCODE_DOWNLOADING);
			} else {
				_mr.materials[0].SetColor("_MainColor", COLORCODE_INACTIVE);
			}
				_mr.materials[0].SetTexture("_IconTex", texDownload);
			break;
		case (State.DOWNLOADED):
			if (_isActive)
			{
				_mr.materials[0].SetColor("_MainColor", COLORCODE_DOWNLOADED);
			} else {
				_mr.materials[0].SetColor("_MainColor", COLORCODE_INACTIVE);
			}
			_mr.materials[0].SetTexture("_IconTex", m_diveIconTexture);
			_mr.materials[0].SetFloat("_Cutoff",1);
			break;
		case (State.ToDOWNLOAD):
			if (_isActive)
			{
				_mr.materials[0].SetColor("_MainColor", COLORCODE_ToDOWNLOAD);
			} else {
				_mr.materials[0].SetColor("_MainColor", COLORCODE_INACTIVE);
			}
			_mr.materials[0].SetTexture("_IconTex", texDownload);
			_mr.materials[0].SetFloat("_Cutoff",1);
			break;
		case(State.NonBUYABLE):
			if (_isActive)
			{
				_mr.materials[0].SetColor("_MainColor", COLORCODE_NonBUYABLE);
			} else {
				_mr.materials[0].SetColor("_MainColor", COLORCODE_INACTIVE);
			}
			_mr.materials[0].SetTexture("_IconTex", texLocked);
			break;
		case (State.INVALID):
		default:
				_mr.materials[0].SetColor("_MainColor",  new Color(1,0,1,1));
				_mr.materials[0].SetTexture("_IconTex", texTransparent);
			break;
		}
	}
	#endregion 
	#region COROUTINES
	#endregion 
	#endregion
	#region INTERFACES
	#endregion 
	#region DEPRECATED
	/// <summary>
	/// Where the label is placed relative to the marker
	/// </summary>
	public enum LabelOffset
	{
		/// <summary>
		/// INVALID is 0, so it is the enum's default value.
		/// </summary>
		INVALID = 0,
		RIGHT,
		RIGHT_DOWN,
		RIGHT_UP, 
		DOWN, 
		UP, 
		LEFT, 
		LEFT_DOWN, 
		LEFT_UP
	};
	#endregion
}
