/*
 * Turns placeholder objects under the scene's info root into live markers for ships, depth points,
 * hotspots, currents and tours. Init walks every descendant of that root and picks a branch by the
 * name of each object's direct parent. ReplaceGameObject swaps a placeholder for a clone of a
 * template object found by name in the scene. AddHotspotData tags hotspots with a marker component
 * and an icon render order. Hotspot positions and tour tracks are written back into the config
 * objects held by the ReefBundle on AppConfig, and user hotspots from that bundle are added
 * through AddHotspot. Map items, ship layers and depth spheres are added only in the Diving level.
 */
using UnityEngine;
using System.Collections.Generic;

using NJG;

public class ReefObjectInitializer
{
	
	public ReefObjectInitializer ()
	{
	}
	
	/// <summary>
	/// Clones the hotspot template at pos under the hotspots root. Both are looked up by name on
	/// every call, so both must exist in the scene. Data is added before the clone is reparented,
	/// and num_hotspot is passed through to choose the marker id.
	/// </summary>
	public void AddHotspot(Vector3 pos, string name, int num_hotspot, string id)
	{
		// HOTSPOT
		GameObject go_hotspots	= GameObject.Find(Overview.STR_INFO_HOTSPOTS);
		GameObject hotspotGO = GameObject.Find("ShipHotspot");
		
		GameObject srcGO = ReplaceGameObject(null, hotspotGO, name);
		srcGO.transform.position = pos;
		if (Debug.isDebugBuild) {
			Debug.Log("ReefObjectInitializer:: AddHotspot(): num_hotspot=" + num_hotspot.ToString()+
				 "    id=" + id);
		}
		AddHotspotData(ref srcGO, num_hotspot, id);
		srcGO.transform.parent = go_hotspots.transform;
	}
	
	private void AddHotspotData(ref GameObject hotGO, int num_hotspot, string id)
	{
		// Map markers exist only in the Diving level; other levels get just the MarkerObject
		// below.
		if (Application.loadedLevel == (int)ReefGameState.Diving) {
			NJGMapItem nItem = hotGO.AddComponent<NJGMapItem>();
			nItem.type = NJGMapItem.MapItemType.marker;
		}
		Transform icon = hotGO.transform.FindChild("Icon");
		if (icon != null && icon.renderer != null) {
			// Queue 3001 sits one above Unity's Transparent queue (3000), so the icon and its
			// picture draw after ordinary transparent geometry.
			icon.renderer.material.renderQueue = 3001;
			Transform pic = icon.FindChild("Picture");
			if (pic != null && pic.renderer != null) {
				pic.renderer.material.renderQueue = 3001;
			}
		}
		// Zero-padded to three digits, e.g. 7 gives "007". A user hotspot passes -1 and keeps its
		// own id.
		string id_inner = num_hotspot < 0 ? id : num_hotspot.ToString("000");
		MarkerObject marker = hotGO.AddComponent<MarkerObject>();        
		marker.SetTypeID("hotspot", "hotspot", id_inner, 0);		
	}
	
	/// <summary>
	/// Clones srcGO. With tr null the clone keeps the template's transform. Otherwise it takes tr's
	/// position, rotation and parent, and tr's object is destroyed, so the clone takes the
	/// placeholder's place. Destroy is deferred to the end of the frame, so tr stays readable for
	/// the rest of the caller's loop pass, and Init relies on that when it reads tr.position
	/// afterwards.
	/// </summary>
	private GameObject ReplaceGameObject(Transform tr, GameObject srcGO, string name)
	{
        GameObject newGO = (tr == null) ? 
            (GameObject)GameObject.Instantiate(srcGO) :
		    (GameObject)GameObject.Instantiate(srcGO, tr.position, tr.rotation);
		if (newGO != null)
		{
			// set name and parent
			newGO.name = name;
            if (tr != null)
			{
				newGO.transform.parent = tr.parent;
				if (tr.gameObject	!= null){
					GameObject.Destroy(tr.gameObject);
				}
			}
		}
        return newGO;
	}
	
	// init the ResourceObjects such as hotspots, how at the boat
	public void Init() 
	{

        // The bundle is optional: with none, hotspot positions, pictures, user hotspots and tour
        // tracks are skipped, but placeholders are still replaced.
        GameObject appConfigObject = AppConfig.instance.gameObject;
        ReefBundle reefBundle = null;
        if (appConfigObject != null)
        {
            reefBundle = appConfigObject.GetComponent<ReefBundle>();
        }
        else
        {
            Debug.LogError("No ReefBundle found on AppConfig (" + appConfigObject + ")");
        }

        GameObject go_info_root = GameObject.Find(Overview.STR_MAIN_INFOS);		
		
		if (go_info_root != null)
		{		
			// INFO
			GameObject boatSafariGO = GameObject.Find("ShipSafariBoot");
			GameObject boatZodiacGO = GameObject.Find("ShipZodiac");
			GameObject hotspotGO = GameObject.Find("ShipHotspot");
			GameObject depthGO = GameObject.Find("ShipDepth");
			GameObject depthMarkerGO = GameObject.Find("DepthMarkerSphere");
		
			// Running 1-based counters. numSB numbers both kinds of ship, num the hotspots,
			// numDepth the depth markers and numZD the tours, so the order of the collected list
			// decides which object gets which number.
			int numSB	= 1;
			int numZD	= 1;
			int num		= 1;
			int numDepth = 1;
				
			// scan all infos
			List<GameObject> list = new List<GameObject>();
			// Collects every descendant of the info root, so each check below filters by the name
			// of the object's direct parent.
			Overview.GetAllChilds(go_info_root, ref list);
			foreach (GameObject go_in_root in list)
			{
				Transform tr = go_in_root.transform;
				if (tr.parent.name == Overview.STR_INFOS_ENTRIES)
				{
					// Safari names are matched after ToLower, zodiac names as they stand.
					if (tr.name.ToLower().Contains(Overview.STR_BOATS_SAFARI))
					{


						Transform trans = ReplaceGameObject(tr, boatSafariGO,  
							"MARKER_SHIP_SB_" + numSB).transform;
						if (Application.loadedLevel == (int)ReefGameState.Diving)
						{
							// In Diving, every transform in the new ship, root included, moves to
							// the ships layer and gets its own wobble script.
							foreach(Transform childTrans in trans.GetComponentsInChildren<Transform>())
							{
								childTrans.gameObject.layer = LayerMask.NameToLayer(Overview.STR_LAYER_SHIPS);
								childTrans.gameObject.AddComponent<ShipWobbleScript>();
							}
						}
						MarkerObject marker = trans.gameObject.AddComponent<MarkerObject>();
						// Ids are zero-padded, so the third ship gets "003".
						marker.SetTypeID("ship", "safariboat", numSB.ToString("000"), 0);
						
						if (Application.loadedLevel == (int)ReefGameState.Diving)
						{
							NJGMapItem nItem = trans.gameObject.AddComponent<NJGMapItem>();
							nItem.type = NJGMapItem.MapItemType.boat;
						}

						numSB++;
					}
					else if (tr.name.Contains(Overview.STR_BOATS_ZODIAC))
					{					
						Transform trans = ReplaceGameObject(tr, boatZodiacGO, 
							"MARKER_SHIP_ZD_" + numSB).transform;
						if (Application.loadedLevel == (int)ReefGameState.Diving)
						{
							foreach(Transform childTrans in trans.GetComponentsInChildren<Transform>())
							{
								childTrans.gameObject.layer = LayerMask.NameToLayer(Overview.STR_LAYER_SHIPS);
								childTrans.gameObject.AddComponent<ShipWobbleScript>();
							}
						}
						MarkerObject marker = trans.gameObject.AddComponent<MarkerObject>();
						marker.SetTypeID("ship", "zodiac", numSB.ToString("000"), 0);
					
						if (Application.loadedLevel == (int)ReefGameState.Diving)
						{
							NJGMapItem nItem = trans.gameObject.AddComponent<NJGMapItem>();
							nItem.type = NJGMapItem.MapItemType.zodiak;
						}
					
						numSB++;
					}
				}
				if (tr.parent.name == Overview.STR_INFOS_DEPTHS)
				{
					Transform parentTrans = tr;
					// Every pass would replace tr itself, so only the placeholder's own pass makes
					// a marker; its descendants add none.
					foreach(Transform trans in parentTrans.GetComponentsInChildren<Transform>())
					{
						if (trans != tr) continue;
						GameObject depthInstanceGO = ReplaceGameObject(tr, depthGO, 
							"MARKER_DEPTH_" + numDepth);
						
						if (Application.loadedLevel == (int)ReefGameState.Diving)
						{
							// Draw a sphere inside every depth GO - for better recognition
							GameObject depthSphere = (GameObject)GameObject.Instantiate(depthMarkerGO, tr.position, Quaternion.identity);
							depthSphere.transform.parent = depthInstanceGO.transform.parent;
							depthSphere.layer = LayerMask.NameToLayer(Overview.STR_LAYER_HOTSPOT_LAYER);
						}
						// Only the clone's root gets this layer; the sphere sets its own.
						depthInstanceGO.layer = LayerMask.NameToLayer(Overview.STR_LAYER_HOTSPOT_LAYER);
						
						numDepth++;						
					}
				}
				
				if (tr.parent.name == Overview.STR_INFO_HOTSPOTS)
				{
					Transform hotspotTrans = tr;
					foreach(Transform trans in hotspotTrans.GetComponentsInChildren<Transform>())
					{
						// As for depths, only the placeholder itself makes a marker, so num stays
						// one per hotspot.
						if (trans != tr) continue;
						GameObject go_instance = ReplaceGameObject(tr, hotspotGO, 
							"MARKER_HOTSPOT_" + num);
						go_instance.layer = LayerMask.NameToLayer(Overview.STR_LAYER_HOTSPOT_LAYER);
						// The bundle key is STR_HOTSPOT plus the padded number (num 12 gives
						// STR_HOTSPOT + "012"), while AddHotspotData gives the marker just "012".
						string id = Overview.STR_HOTSPOT + num.ToString("000");
						AddHotspotData(ref go_instance, num, id);

						if (reefBundle != null)
						{
							ReefConfig.Hotspot hotspot = reefBundle.FindReefHotspot(id, true);
							if (hotspot != null)
							{

								// Writes the placeholder's scene position into the config hotspot,
								// so the bundle's copy follows the scene layout.
								hotspot.position = new ReefConfig.Point(tr.position);
								
								if (hotspot.pictures.Count > 0)
								{
									Transform iconTransform = go_instance.transform.FindChild("Icon");
									
									// Picks the first picture whose authorId lacks the fixed
									// author string. If every picture has it, authorIdFound stays
									// false and no thumbnail is set, although index 0 is still
									// read.
									int imageCounter = 0;
									bool authorIdFound = false;
									for (int i = 0; i < hotspot.pictures.Count; i++)
									{
										if (!hotspot.pictures[i].authorId.Contains("Alex Sample"))
										{
											imageCounter = i;
											authorIdFound = true;
											break;
										}
									}
									
									string link = hotspot.pictures[imageCounter].link;
									
									if (authorIdFound && link != null && link.Length > 0 && iconTransform != null)
									{
										Transform pictureTransform = iconTransform.transform.FindChild("Picture");
										if (pictureTransform != null)
										{
											// Thumbnails are looked up by bare file name plus
											// "_thumb", e.g. a link ending in reef01.jpg loads
											// reef01_thumb.
											link = System.IO.Path.GetFileNameWithoutExtension(link)+"_thumb";
											// Guidance loads from the medium-resolution bundle,
											// Diving from the high-resolution one.
											if (Application.loadedLevel == (int)ReefGameState.Guidance)
											{
												Texture2D tex = reefBundle.LoadReefHotspotTexture(
													ReefBundle.ReefBundleTypes.MediumResReefBundle, 
													hotspot, link, true);
												pictureTransform.renderer.material.SetTexture("_MainTex", tex);
											}
											else if (Application.loadedLevel == (int)ReefGameState.Diving)
											{
												Texture2D tex = reefBundle.LoadReefHotspotTexture(
													ReefBundle.ReefBundleTypes.HighResReefBundle, 
													hotspot, link, true);
												pictureTransform.renderer.material.SetTexture("_MainTex", tex);
											}
											else
											{
												if (Debug.isDebugBuild)
													Debug.LogWarning("Attempting to initialize hotspot images but " +
														"not in Guiidance mode or diving mode!");
											}
										}
									}
								}
							}
						}
						
						num++;									
					}

					// User hotspots are added once, with the first child found under the hotspots
					// root (the replaced placeholders stay until the end of the frame).
					if (reefBundle != null && reefBundle.userHotspots != null && tr.parent.GetChild(0) == tr)
					{
						foreach (ReefConfig.Hotspot hotspot in reefBundle.userHotspots)
						{
							AddHotspot(hotspot.position.AsVector3(), "MARKER_HOTSPOT_"+hotspot.id, 
								-1, hotspot.id);
						}
					}
				}
				
				if (tr.parent.name == Overview.STR_INFO_CURRENTS)
				{
					// Slots 1–3 hold the entries named by time of day (morning, noon, afternoon);
					// "afternoon" also contains "noon", so its noon layer is overwritten below.
					Overview.mInst.mCurrents[0] = null;
					
					if (tr.name.Contains(Overview.STR_CURRENT_MORNING))
					{							
						tr.gameObject.layer = LayerMask.NameToLayer(Overview.STR_LAYER_MORNING_LAYER);
						Overview.mInst.mCurrents[1] = tr.gameObject;
					}
					
					
					if (tr.name.Contains(Overview.STR_CURRENT_NOON))
					{							
						tr.gameObject.layer = LayerMask.NameToLayer(Overview.STR_LAYER_NOON_LAYER);
					}
					
					// A name containing both noon and afternoon goes only into slot 3, so slot 2
					// holds a plain noon entry. If several names match one slot, the last in list
					// order wins.
					if (tr.name.Contains(Overview.STR_CURRENT_NOON) && !tr.name.Contains(Overview.STR_CURRENT_AFTERNOON)) Overview.mInst.mCurrents[2] = tr.gameObject;
					
					if (tr.name.Contains(Overview.STR_CURRENT_AFTERNOON))
					{							
						tr.gameObject.layer = LayerMask.NameToLayer(Overview.STR_LAYER_AFTERNOON_LAYER);
					}
					
					
					if (tr.name.Contains(Overview.STR_CURRENT_AFTERNOON)) Overview.mInst.mCurrents[3] = tr.gameObject;
				}
				
				if (tr.parent.name == Overview.STR_INFO_TOURS)
				{
					Transform tourTransform = tr;
					List<Vector3> points = new List<Vector3>();
					
					// Tour ids come from numZD in list order, e.g. the second tour gets
					// STR_TOUR_ITEM + "002".
					string id_inner = Overview.STR_TOUR_ITEM + numZD.ToString("000");
                    string filename = "tour_" + id_inner + ".xml";
					// Every descendant of the tour placeholder, not just its direct children,
					// becomes a track point, in the order GetComponentsInChildren returns them;
					// the placeholder itself is left out.
					foreach(Transform trans in tourTransform.GetComponentsInChildren<Transform>())
					{
                        if (trans != tourTransform)
                        {
                            points.Add(trans.position);
                        }					
					}

                    if (reefBundle != null)
                    {
                        ReefConfig.Tour tour = reefBundle.FindReefTour(id_inner, true);
                        if (tour != null)
                        {
                            List<ReefConfig.Point> tourPoints = new List<ReefConfig.Point>();
                            for (int i = 0;  i < points.Count; i++)
                            {
                                tourPoints.Add(new ReefConfig.Point(points[i]));
                            }
                            // The track is replaced wholesale with the scene points, so a tour
                            // placeholder with no children gives an empty track.
                            tour.track = tourPoints;
                        }
                        else if (Debug.isDebugBuild)
                        {
                            Debug.LogWarning("No tour found in XML for the current ID: " + id_inner);
                        }
                    }
                    
					numZD++;
				}
			}
		}		
	}	
}
