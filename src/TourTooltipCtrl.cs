/*
 * Drives a tooltip widget that follows a tour object on screen and shows its title, dive time,
 * challenge level, type icon and thumbnail. SetTourGO fills the labels and sets the followed
 * object. Update then moves the widget each frame from that object's screen position, and OnEnable
 * parks it far off screen until the first position is computed. SetEntry and the Challenge
 * property toggle which icons and sprites are active.
 */
using UnityEngine;
using System.Collections.Generic;

using NJG;

public class TourTooltipCtrl : MonoBehaviour 
{
	protected GameObject mTourGO;
	protected Vector3 mOffset;
	
	public UILabel lbl_tourName;
	public UILabel lbl_duration;
	public UIWidget IcoLand;
	public UIWidget IcoZodiak;
	public UIWidget IcoSafariBoat;
	
	public GameObject sidebarObject;
	public GameObject sidebarExtensionObject;
	
	public UITexture thumbnail;
	private UITexture _thumbnailTexture = null;
	
    public GameObject appConfigObject;
	public GameObject mediaViewerObject;
	
	private int challenge;
	public List<UISprite> IconsChallenge = new List<UISprite>(); 
	
	// Use this for initialization
	void Awake () 
	{
		appConfigObject = GameObject.Find("App Config");
	}
	
	void OnEnable()
	{
		UIWidget widget = this.gameObject.GetComponent<UIWidget>();
		// The offset shifts the tooltip right by 43% of the widget width and down by 1.5% of its
		// height, e.g. a 200×100 widget gets (86, -1.5).
		mOffset = new Vector3(widget.width * 0.43f, widget.height * -0.015f, 0);
			
		// hide far away from camera
		transform.position = new Vector3(0, 1000000000, 0);
	}
	
	void Update()
	{
		// update position
		if (mTourGO != null)
		{
			// convert 3D to 2D
			Vector3 positionOn2DScreen = WbDivingController.mCamera.WorldToScreenPoint(mTourGO.transform.position);
			
			// apply scaling
			Vector3 parentScale		= transform.lossyScale;
			Vector3 porpertyScale	= transform.localScale;
			
			// calc position in 2d space and apply scaling
			float x	= (positionOn2DScreen.x - (Screen.width / 2) + mOffset.x) * parentScale.x/porpertyScale.x;
			float y	= (positionOn2DScreen.y - (Screen.height / 2) + mOffset.y) * parentScale.y/porpertyScale.y;

            transform.position = new Vector3(x, y, 0);
		}
	}

	/// <summary>
	/// With three sprites, setting 5 stores 3 and shows sprite index 2, while setting 0 stores 1
	/// and shows index 0.
	/// </summary>
	public int Challenge
	{
		get { return this.challenge; }
		set	
		{
			this.challenge = value;
			
			// Clamped to 1..Count; only the sprite of the clamped value (index value-1) is
			// shown.
			if(this.challenge < 1)				this.challenge					= 1;
			else if(this.challenge >IconsChallenge.Count)	this.challenge					= IconsChallenge.Count;
						
			// toggle visible flag of all sprites
			for(int i = 0; i < IconsChallenge.Count; i++) IconsChallenge[i].gameObject.SetActive(i==this.challenge-1);
		}
	}
	
	// '_FindChildByName' 
	protected GameObject _FindChildByName(GameObject parentObject, string childName)
	{		
		// Checks direct children only and returns the first exact name match, or null.
		foreach (Transform childTransform in parentObject.transform) {
			if(childTransform.name == childName) {
				return childTransform.gameObject;
			}
		}
	
		return null;
	}
	
	// 'SetEntry'
	public void SetEntry(string entry)
	{
		// Only the first '/'-separated field is used, as the tour type number; int.Parse throws if
		// it is not an integer.
		string[] parts	= entry.Split('/');
		
		int t			= int.Parse(parts[0]);
		
		// Only the icon of a matching type is shown; an unknown type shows none.
		this.IcoLand.gameObject.SetActive(t==(int)ReefConfig.kType.Walk);
		this.IcoSafariBoat.gameObject.SetActive(t==(int)ReefConfig.kType.Safari);
		this.IcoZodiak.gameObject.SetActive(t==(int)ReefConfig.kType.Zodiac);
	}
	
	// 'SetTourGO'
	public void SetTourGO(GameObject tourGO, ReefConfig.Tour tour)
	{
		mTourGO	= tourGO;
		// Without the config object or a tour, only the followed object changes and the labels
		// keep their old text.
		if (appConfigObject != null && tour != null)
		{
			ReefConfig.LanguageContent lc = ReefConfig.GetLanguageContent(tour.languages, GUIConfig.LangID);
			lbl_tourName.text = lc.title.ToUpper();
			lbl_duration.text	 = (tour.divetime).ToString();
			this.Challenge = tour.challenge;
            ReefBundle reefBundle = appConfigObject.GetComponent<ReefBundle>();
			// Each picture's texture is loaded in turn and assigned, so the last picture in the
			// list ends up as the thumbnail; with no pictures the previous thumbnail stays.
			foreach(ReefConfig.ReefPicture picture in tour.pictures)
			{
                Texture2D newThumbnail = reefBundle.LoadReefTourTexture(tour, picture.link, false);
                thumbnail.mainTexture = newThumbnail;
			}
		}
	}
}
