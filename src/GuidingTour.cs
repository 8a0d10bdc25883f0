/*
 * Builds a dive route from markers the user places and estimates how far the diver's air lasts
 * along it. Markers are clones of TourMarker. Once there are three or more, a SplineController on
 * the first clone smooths them. UpdateTourLine then samples the spline, runs the air model in
 * calcTourKeyDepths, and places cones, an end marker and two line renderers that split where the
 * air reaches reserve. Static wrappers reach the single instance through mInst, and the Create and
 * Update methods copy marker positions into config tours and hotspots.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuidingTour : MonoBehaviour 
{
	/// <summary>
	/// Shader colour property that createCone sets on each cone's material.
	/// </summary>
	private const string STR_CONE_COLOR_TAG = "_TintColor";
	
	public GameObject ConeMarker = null;
	public GameObject EndMarker  = null;
	public GameObject TourMarker = null;
	
	/// <summary>
	/// First clone in mMarkerGOList. The SplineController is attached to it, so it must follow the
	/// list's first entry.
	/// </summary>
	private GameObject FirstMarker = null;

	public float SizeMarkerLarge = 0.8f;
	public float SizeMarkerSmall = 0.35f;
	public float TourSplineWidth = 0.3f;

	public Color colorGreen = new Color (0.039215688f, 0.9019608f, 0f, 1f);
	public Color colorRed = new Color (0.9019608f, 0.039215688f, 0f, 1f);

	/// <summary>
	/// Compares as null until three markers exist. CreateTourSpline destroys it when the count
	/// drops below three, and it then compares as null again.
	/// </summary>
	private SplineController mSpline;

	public GameObject LineAir = null;
	public GameObject LineRest = null;

	/// <summary>
	/// Components added to LineAir and LineRest by UpdateTourLine and destroyed by clearLine before
	/// each redraw.
	/// </summary>
	private LineRenderer mLineRendererAir = null;
	private LineRenderer mLineRendererRest = null;

	private List<GameObject> mMarkerGOList = new List<GameObject>();
	/// <summary>
	/// Cones and the end marker from the last UpdateTourLine; clearLine destroys them.
	/// </summary>
	private List<GameObject> mConeGOList = new List<GameObject>();

	/// <summary>
	/// Tour whose track is loaded. OpenTour compares against it to skip reloading the same tour,
	/// and ResetTour clears it.
	/// </summary>
	private ReefConfig.Tour mCurrentTour = null;
	private ReefConfig.Hotspot mCurrentHotspot = null;

	private int mTourLength = 0;
	private int mTourTimeInMinutes = 0;
	
	/// <summary>
	/// Set in Start. Every static wrapper except SetAirValues dereferences it, so those wrappers
	/// need Start to have run.
	/// </summary>
	public static GuidingTour mInst = null;
	/// <summary>
	/// Read by the static air model and set only through SetAirValues.
	/// </summary>
	public static float mAirPerMinute;
	public static float mBottleLiters;
	
	private static Dictionary<string, int> im;
	private AppController m_appController = null;

	/// <summary>
	/// One segment between two consecutive route points: its length and its depth, which is the
	/// negated mean height of its two ends.
	/// </summary>
	public struct depth_point_t
	{
		public float length;
		public float depth;
		public depth_point_t(float l, float d) { length = l;depth = d; }
	}

	/// <summary>
	/// Registers for profile changes and reads the current values once, so the air model has
	/// numbers before the first tour is drawn. A missing ProfileInfoScreen object leaves the values
	/// as they were.
	/// </summary>
	void Start () 
	{
		m_appController = FindObjectOfType<AppController>();
		mInst = this;

		SetMarkerEnabled(false);

		ProfileInfoScreen.AddOnNewProfileValuesListener(OnNewProfileValuesListener);

		GameObject profile = GameObject.Find("ProfileInfoScreen");
		if(profile != null)
		{
			ProfileInfoScreen pis = profile.GetComponent<ProfileInfoScreen>();
			if(pis != null)
			{
				int amv;
				int tbv;
				pis.GetCurrentAMVandTank(out amv, out tbv);
				SetAirValues(amv, tbv);
			}
		}
	}

	/// <summary>
	/// Unregisters the static listener so the profile screen stops calling into this destroyed
	/// component.
	/// </summary>
	void OnDestroy()
	{
		ProfileInfoScreen.RemoveOnNewProfileValuesListener(OnNewProfileValuesListener);
	}

	/// <summary>
	/// The tank name is mapped to a bottle size through TANK_VALUES. An unknown name is ignored and
	/// the previous values stay.
	/// </summary>
	private void OnNewProfileValuesListener(string username, int amv, string tank, string abbr) 
	{
		if(ProfileInfoScreen.TANK_VALUES.ContainsKey(tank))
		{
			int tv = ProfileInfoScreen.TANK_VALUES[tank];
			SetAirValues((float)amv, (float)tv); 
		}
	}
	
	/// <summary>
	/// Gives each route line a fresh material whose shader depends on the app state, colours it
	/// from start to end and sets its width to TourSplineWidth. Its render queue, 3001, is the same
	/// as the cones'.
	/// </summary>
	private void setLineRenererMaterial(ref LineRenderer lr, Color colStart, Color colEnd)
	{
		if(m_appController.appState == AppController.AppState.GuidanceTool)
			lr.material = new Material(Shader.Find("RageSpline/Basic (Double)"));
		else
			lr.material = new Material(Shader.Find("Particles/Additive"));

		lr.renderer.castShadows = false;
		lr.renderer.receiveShadows = false;
		lr.renderer.sharedMaterial.renderQueue = 3001;
		lr.SetColors(colStart, colEnd);
		lr.SetWidth(TourSplineWidth, TourSplineWidth);
	}

	/// <summary>
	/// Clones src at pos, turns it to face tgt, parents it under parent and tints it with color.
	/// With textOnly, the cone's own renderer is hidden and its first child is left as it is;
	/// otherwise that child, if any, is deactivated.
	/// </summary>
	private GameObject createCone(string str, GameObject src, Transform parent, Vector3 pos, Vector3 tgt, Color color, bool textOnly)
	{
		GameObject cone = (GameObject)Instantiate(src, pos, Quaternion.identity);
		cone.name = "TourCone_" + str;
		cone.renderer.enabled = true;
		cone.transform.localScale = new Vector3(SizeMarkerLarge, SizeMarkerLarge, SizeMarkerLarge); 
		cone.transform.LookAt(tgt, Vector3.up);
		cone.transform.parent = parent;
		cone.renderer.castShadows = false;
		cone.renderer.receiveShadows = false;
		cone.renderer.sharedMaterial.renderQueue = 3001;

		if(m_appController.appState == AppController.AppState.GuidanceTool)
			cone.renderer.material = new Material(Shader.Find("Particles/Alpha Blended"));

		cone.renderer.material.SetColor(GuidingTour.STR_CONE_COLOR_TAG, color);

		Transform ttt = cone.transform.childCount > 0 ? cone.transform.GetChild(0) : null;
		
		if(textOnly)
			cone.renderer.enabled = false;
		else if(ttt != null)
			ttt.gameObject.SetActive(false);

		return cone;
	}
	
	/// <summary>
	/// Stores the values for all instances and, when an instance exists, redraws the line so the
	/// cone colours and the reserve split follow the new air settings.
	/// </summary>
	public static void SetAirValues(float air_per_minute, float bottle_liters)
	{
		Debug.Log("SetAirValues: apm("+air_per_minute+") bottle_liters("+bottle_liters+")");

		mAirPerMinute = air_per_minute;
		mBottleLiters = bottle_liters;
		
		if(mInst != null)
			mInst.UpdateTourLine();
	}
	
	/// <summary>
	/// Works on the tour's raw track points rather than on spline samples. A track with fewer than
	/// three points yields zero for both outputs.
	/// </summary>
	public static void GetTourValues(ReefConfig.Tour tour, out int tour_length, out int tour_time_minutes)
	{
		tour_length = 0;
		tour_time_minutes = 0;
		float residuum = 0;

		List<Vector3> tourPoints = new List<Vector3>();
		
		if(tour.track != null && tour.track.Count > 2)
		{
			for(int i=0;i<tour.track.Count;i++)
			{
				Vector3 v = tour.track[i].GetPos();
				tourPoints.Add(v);
			}
			
			calcTourKeyDepths(tourPoints.ToArray(), out residuum, out tour_length, out tour_time_minutes);
		}
	}
	
	public static void ResetTours(bool enableMarker)
	{
		mInst.ResetTour(enableMarker);
	}

	public static void OpenHotspot(ReefConfig.Hotspot hotspot)
	{
		mInst.mCurrentHotspot = hotspot;
	}
	
	/// <summary>
	/// Rebuilds markers and spline only when a different tour is passed, and ResetTour(false) also
	/// hides the editing marker. A track with fewer than three points adds no markers, so
	/// CreateTourSpline then only clears the line.
	/// </summary>
	public static void OpenTour(ReefConfig.Tour tour)
	{
		
		if(mInst.mCurrentTour != tour)
		{
			mInst.ResetTour(false);
			
			if(tour.track != null && tour.track.Count > 2)
			{
				for(int i=0;i<tour.track.Count;i++)
				{
					Vector3 v = tour.track[i].GetPos();
					mInst.AddMarkerInternal(v);
				}
			}
			mInst.CreateTourSpline();
			
			mInst.mCurrentTour = tour;
		}
	}
	
	/// <summary>
	/// Destroys all placed markers and the drawn route, and shows or hides the editing marker
	/// according to enableMarker. mSpline and FirstMarker are not reset here; the next
	/// AddMarkerInternal makes the new first clone FirstMarker.
	/// </summary>
	public void ResetTour(bool enableMarker)
	{
		for(int i=0;i<mMarkerGOList.Count;i++)
		{
			GameObject go = mMarkerGOList[i];
			GameObject.Destroy(go);
		}
		mMarkerGOList.Clear ();
		
		clearLine();
		
		TourMarker.renderer.enabled = enableMarker;
		mCurrentTour = null;
	}
	
	public static ReefConfig.Tour GetCurrentTour()
	{
		return mInst.mCurrentTour;
	}

	public static ReefConfig.Hotspot GetCurrentHotspot()
	{
		return mInst.mCurrentHotspot;
	}

	public static void SetMarkerEnabled(bool value)
	{
		mInst.TourMarker.renderer.enabled = value;
	}
	
	/// <summary>
	/// In edit state, the spline is rebuilt on every move of the editing marker.
	/// </summary>
	public static void SetMarkerPosition(Vector3 pos)
	{
		mInst.TourMarker.transform.position = pos;

		if (Overview.GetTourState () == Overview.Touredit_type.Touredit_EDIT) {
			GuidingTour.UpdateCurve();
		}
	}
	
	public static void AddMarker()
	{
		mInst.AddMarkerInternal();
		UpdateCurve();
	}
	
	public static void DeleteMarker(GameObject marker)
	{
		mInst.DeleteMarkerInternal(marker);
		UpdateCurve();
	}
	
	/// <summary>
	/// Returns the live list, so any change a caller makes alters the route directly.
	/// </summary>
	public static List<GameObject> GetMarkers()
	{
		return mInst.mMarkerGOList;
	}
	
	public static void UpdateCurve()
	{
		mInst.CreateTourSpline();
	}
	
	#region

	/// <summary>
	/// Positions come in list order, which is the route order that the spline and the saved tracks
	/// use.
	/// </summary>
	public Vector3[] getKeyTransforms()
	{
		Vector3[] points = new Vector3[mMarkerGOList.Count];
		
		for (int i = 0; i < mMarkerGOList.Count; i++)
		{
			GameObject mymarker = mMarkerGOList[i];
			points[i] = mymarker.transform.position;
		}

		return points;
	}

	private void setKeyObjEnabled(bool enable)
	{
		for (int i = 0; i < mMarkerGOList.Count; i++)
		{
			GameObject mymarker = mMarkerGOList[i];
			mymarker.SetActive(enable);
		}
	}

	/// <summary>
	/// Walks the segments with a starting air budget of mBottleLiters × 200 and stops when the air
	/// left falls to the reserve of mBottleLiters × 50, a quarter of the start. Each segment takes
	/// length ÷ (1300/60) minutes and uses mAirPerMinute × (1 + 0.1 × depth) per minute. Returns
	/// the index of the segment where the reserve is hit, or the last point index if it never is.
	/// </summary>
	private static int calcTourKeyDepths(Vector3[] points, out float airResiduum, out int tour_length, out int tour_time_minutes)
	{
		int breakIndex = points.Length-1;
		List<depth_point_t> depthDif = new List<depth_point_t>();
		float length = 0;
		float depth = 0;

		for (int i = 0; i < points.Length-1; i++) 
		{
			Vector3 v1 = points[i];
			Vector3 v2 = points[i+1];
			float l = (v2 - v1).magnitude;
			length += l;
			float d = ((v1 + v2)).y * -0.5f;
			depth += d;
			depth_point_t dp = new depth_point_t(l, d);
			depthDif.Add(dp);
		}

		float liters = mBottleLiters * 200;
		float lc = liters;
		float rr = mBottleLiters * 50;
		const float speed = 1300.0f / 60.0f;
		float time = 0.0f;
		
		for(int i=0;i<depthDif.Count;i++)
		{
			depth_point_t dp = depthDif[i];
			
			// Example: a bottle of 12 gives 2400 to start and a reserve of 600. A segment 21.67
			// long at depth 10, with air 20 per minute, takes 1 minute at factor 2, uses 40 and
			// leaves 2360.
			float id = 1 + (0.1f * dp.depth);
			float ac = (float)mAirPerMinute * id;
			float t = (float)dp.length / speed;
			
			float c = ac * t;
			
			time += t;
			lc -= c;

			if(lc <= rr)
			{
				breakIndex = i;
				break;
			}
		}

		// Both values round up, so 12.1 becomes 13. Length covers the whole path, but time stops
		// at the break. airResiduum is the fraction of the starting air left: 1 for an unused
		// bottle, and a quarter or less once the reserve is hit with a positive bottle size.
		tour_length = Mathf.CeilToInt(length);
		tour_time_minutes = Mathf.CeilToInt(time);
		airResiduum = lc / liters;

		return breakIndex;
	}
	
	/// <summary>
	/// Rebuilds the spline from scratch on FirstMarker, passing 100 to init, using the current
	/// marker positions, and then redraws the route.
	/// </summary>
	public void CreateTourSpline ()
	{
		if(mMarkerGOList.Count > 2)
		{
			if(mSpline != null)
			{
				DestroyImmediate(mSpline); 
			}
			Vector3[] initTransforms = getKeyTransforms();
			
			mSpline = FirstMarker.AddComponent<SplineController>();
			mSpline.init("GuidedTourSpline", FirstMarker, Color.green, 100);
			mSpline.addTransforms(initTransforms);
			mSpline.AutoStart = false;
			mSpline.AutoClose = false;
			
			UpdateTourLine();
		}
		else
		{
			// Fewer than three markers make no spline, so a route built before loses its line.
			clearLine();
			if(mSpline != null)
				DestroyImmediate(mSpline);
		}
	}
	
	/// <summary>
	/// Samples the spline, runs the air model on the samples and redraws everything. A cone sits on
	/// every fourth sample and points at the next sample. Cones before the break index fade from
	/// green to end_col; the rest are red.
	/// </summary>
	public void UpdateTourLine()
	{
		if(mSpline!=null)
		{
			clearLine();
			
			Vector3[] splineArray;
			mSpline.getSplinePositions(out splineArray);
			float tour_depth = 1.0f;

			int tour_length = 0;
			int tour_time_minutes = 0;
			int breakIndex = calcTourKeyDepths(splineArray, out tour_depth, out tour_length, out tour_time_minutes);
			
			Transform parent = GameObject.Find(Overview.STR_MAIN_INFOS).transform;
			
			if(splineArray != null)
			{
				// Color.Lerp clamps its factor. A residuum of 0.6 gives a colour 60% of the way
				// from red to green, so the end colour shows how much air is left.
				Color end_col = Color.Lerp(colorRed, colorGreen, tour_depth);
				
				//######### MARKERS
				float col_step = 4.0f / breakIndex;
				float col_interpolation = 0.0f;
				for (int i = 0; i < splineArray.Length-4; i+=4)
				{
					Vector3 pos = splineArray[i];
					Vector3 tgt = splineArray[i + 1];

					Color color = colorRed;
					if(i < breakIndex)
					{
						color = Color.Lerp(colorGreen, end_col, col_interpolation);
						col_interpolation += col_step;
					}

					GameObject go = createCone(""+i, ConeMarker, parent, pos, tgt, color, i % 8 == 0);
					mConeGOList.Add(go);
				}

				// End marker at the last sample, turned toward the one before it. It needs at
				// least two samples.
				GameObject endm = createCone("END", EndMarker, parent, splineArray[splineArray.Length - 1], splineArray[splineArray.Length - 2], colorRed, false);
				mConeGOList.Add(endm);
				
				//######### LINE AIR
				if(breakIndex > 0 && breakIndex < splineArray.Length)
				{
					LineRenderer lr = LineAir.AddComponent<LineRenderer>();
					setLineRenererMaterial(ref lr, colorGreen, end_col);
					lr.SetVertexCount(breakIndex+1);
					for (int i = 0; i <= breakIndex; i++)
					{
						lr.SetPosition(i, splineArray[i]);
					}
					
					mLineRendererAir = lr;
				}
				
				//######### LINE REST
				if(breakIndex < splineArray.Length-1)
				{
					LineRenderer lr = LineRest.AddComponent<LineRenderer>();
					setLineRenererMaterial(ref lr, colorRed, colorRed);
					lr.SetVertexCount(splineArray.Length-breakIndex);
					for (int i = breakIndex; i < splineArray.Length; i++)
					{
						lr.SetPosition(i-breakIndex, splineArray[i]);
					}

					mLineRendererRest = lr;
				}
			}
		}
	}
	
	/// <summary>
	/// Called before each redraw and when the route drops below three markers.
	/// </summary>
	private void clearLine()
	{
		if(mLineRendererAir != null)
			DestroyImmediate(mLineRendererAir);
			
		if(mLineRendererRest != null)
			DestroyImmediate(mLineRendererRest);

		for(int i=0;i<mConeGOList.Count;i++)
		{
			GameObject go = mConeGOList[i];
			GameObject.Destroy(go);
		}

		mConeGOList.Clear();
	}
	
	public void AddMarkerInternal()
	{
		AddMarkerInternal(mInst.TourMarker.transform.position);
	}

	/// <summary>
	/// A hotspot has a single position, so in hotspot mode the previous first marker is destroyed
	/// and the list emptied before adding. The clone is invisible and goes under the main-info
	/// object when that object exists.
	/// </summary>
	private void AddMarkerInternal(Vector3 pos)
	{
		if (Overview.GetTourEditObjectType () == Overview.TourObject_type.TourObject_HOTSPOT) 
		{
			if (FirstMarker != null) 
			{
				Destroy (FirstMarker);
				FirstMarker = null;
			}
			mMarkerGOList.Clear ();
		}
		
		GameObject markerGO = (GameObject)Instantiate(TourMarker, pos, Quaternion.identity);
		markerGO.renderer.enabled = false;
		
		if(GameObject.Find(Overview.STR_MAIN_INFOS))
		{
			markerGO.transform.parent = GameObject.Find(Overview.STR_MAIN_INFOS).transform;
		}
		
		int count = mMarkerGOList.Count;
		if(count == 0)
			FirstMarker = markerGO;
		
		mMarkerGOList.Add (markerGO);
	}
	
	public void DeleteMarkerInternal(GameObject marker)
	{
		// Only a tour of three or more markers loses one, so at least two remain.
		if(mMarkerGOList.Count > 2)
		{
			if(mMarkerGOList.Contains(marker))
			{
				bool removed = mMarkerGOList.Remove (marker);
				Debug.Log("DeleteMarkerInternal: "+marker+" removed: "+removed);
				GameObject.Destroy(marker);
				
				// The deleted marker may have been the first one, so FirstMarker is read again
				// before the spline that lives on it is rebuilt.
				FirstMarker = mMarkerGOList[0];
				CreateTourSpline ();
			}
		}
	}
	#endregion

	#region HotspotAndTourRelatedStuff

	/// <summary>
	/// Overwrites the tour's track with the current marker positions in order.
	/// </summary>
	public static void UpdateTour(ref ReefConfig.Tour tour)
	{
		Vector3[] path = mInst.getKeyTransforms();
		List<ReefConfig.Point> myPoints = new List<ReefConfig.Point> ();
		for (int i=0; i<path.Length; i++) 
		{
			myPoints.Add(new ReefConfig.Point(path[i]));
		}
		tour.track = myPoints;
	}

	/// <summary>
	/// Acts only when exactly one marker exists; otherwise the hotspot, even a null one, is left
	/// unchanged. A null hotspot is replaced by a new one with a "user_" id. Its languages are
	/// replaced by one default entry in the current GUI language.
	/// </summary>
	public static void CreateHotspot(ref ReefConfig.Hotspot hotspot, string nameAuthor, string nameHS, string reefAlias, string description, string title)
	{
		Vector3[] path = mInst.getKeyTransforms ();
		if (path.Length == 1) 
		{
			if (hotspot == null) 
			{
				hotspot = new ReefConfig.Hotspot();
				hotspot.id = "user_"+ReefConfig.GetGuid();
			}

			ReefConfig.LanguageContent lc = new ReefConfig.LanguageContent ();
			lc.code = GUIConfig.LangID;
			lc.isdefault = true;
			lc.title = title;
			lc.description = description;
			
			hotspot.reefAlias = reefAlias;
			hotspot.authorId = nameAuthor;
			hotspot.name = nameHS;
			hotspot.languages = new List<ReefConfig.LanguageContent>();
			hotspot.languages.Add(lc);
			hotspot.position = new ReefConfig.Point(path[0]);
		}
	}
	

	/// <summary>
	/// When the tour is null, a new one with a "user_" id is created. The tour name becomes the
	/// title of the language entry. Entry codes "1", "2" and "3" set the beach, day boat or safari
	/// boat flag; any other code sets none, and flags that are already true are never cleared.
	/// </summary>
	public static void CreateTour(ref ReefConfig.Tour tour, string nameAuthor, string nameTour, string reefAlias, string description, int challenge, int divetime, string entry)
	{
		Vector3[] path = mInst.getKeyTransforms ();

		if (tour == null) {
			tour = new ReefConfig.Tour();
			tour.id = "user_"+ReefConfig.GetGuid();
		}
		
		ReefConfig.LanguageContent lc = new ReefConfig.LanguageContent ();
		lc.code = GUIConfig.LangID;
		lc.isdefault = true;
		lc.title = nameTour;
		lc.description = description;
		
		tour.reefAlias = reefAlias;
		tour.authorId = nameAuthor;
		tour.languages = new List<ReefConfig.LanguageContent>();
		tour.languages.Add (lc);
		tour.challenge = challenge;
		tour.divetime = divetime;
		switch (entry) {
		case "1":
			tour.entryBeach = true;
			break;
		case "2":
			tour.entryDayBoat = true;
			break;
		case "3":
			tour.entrySafariBoat = true;
			break;
		}
		
		List<ReefConfig.Point> myPoints = new List<ReefConfig.Point> ();
		for (int i=0; i<path.Length; i++) 
		{
			myPoints.Add(new ReefConfig.Point(path[i]));
		}
		tour.track = myPoints;
	}

	#endregion
}
