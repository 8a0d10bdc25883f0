/*
 * Suggests reef and location titles in an NGUI search box as the user types, and moves the map
 * camera to the one picked. Start fills two lookup tables from the RegionBundle on the object
 * named "App Config", keyed by lower-cased localized titles, and subscribes to global clicks.
 * OnTextUpdated rebuilds the suggestion rows after each edit and stacks them under the input
 * label. Clicking a row, or pressing enter, calls SearchResultClicked, which tries the reef table
 * and then the location table, fills the input with the title, focuses the matching map marker and
 * clears the rows. A click anywhere other than the input or a row also clears them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AutoCompleteSearch : MonoBehaviour {

    public GameObject searchResult;
    /// <summary>
    /// Upper bound on rows per update. Location matches are added before reef matches, so locations
    /// can take every slot.
    /// </summary>
    public int maxEntries;
    /// <summary>
    /// Height of one suggestion row in UI units. Each new row is offset by this much per row
    /// already shown.
    /// </summary>
    public int listItemSize;
    public GameObject backgroundSprite;

    private List<string> words;

    /// <summary>
    /// Keys are lower-cased localized reef titles. A reef whose title is already taken is keyed by
    /// title plus sub-region id, or by title plus reef id when it has no sub-region.
    /// </summary>
    private Dictionary<string, ReefConfig.Reef> reefDictionary;
	/// <summary>
	/// Keys are lower-cased localized location titles. A later location whose title is already
	/// taken is not stored.
	/// </summary>
	private Dictionary<string, ReefConfig.Location> locationDictionary;

    /// <summary>
    /// Rows currently shown, in display order. Their count sets where CreateResult places the next
    /// row.
    /// </summary>
    private List<GameObject> resultsList;

    /// <summary>
    /// Captured once in Start, so markers tagged later are never searched.
    /// </summary>
    private GameObject[] mapMarkers;

	bool noRealSubmit = false;

  
    void Start () 
    {
        // The collections must exist before InitSearchWords fills them.
        words = new List<string>();
        reefDictionary = new Dictionary<string, ReefConfig.Reef>();
		locationDictionary = new Dictionary<string, ReefConfig.Location>();
        resultsList = new List<GameObject>();

        mapMarkers = GameObject.FindGameObjectsWithTag("MapMarker");

        InitSearchWords();

        UICamera.onClick += ClickEvent;
    }

    /// <summary>
    /// Clears the rows on any click whose target is not named exactly like the input or a row. A
    /// null target leaves them shown.
    /// </summary>
    public void ClickEvent(GameObject g)
    {
        if(g!= null && !g.name.Equals("AutoCompleteSearchInput")&& !g.name.Equals("(Clone)SearchResultPrefab"))
        {
            CleanUpSearchResults();
        }
        else
        {

        }
    }

    /// <summary>
    /// If the config object, its RegionBundle or either array is missing, the matching table stays
    /// empty and searches find nothing in it.
    /// </summary>
    private void InitSearchWords()
    {
        RegionBundle regionBundle = null;

        GameObject appConfig = GameObject.Find("App Config");

        if (appConfig != null)
        {
            regionBundle = appConfig.GetComponent<RegionBundle>();
        }

        ReefConfig.Reef[] regionReefs = null;
        ReefConfig.Location[] regionLocations = null;


        if (regionBundle != null)
        {
            regionReefs = regionBundle.GetRegionReefs();
            regionLocations = regionBundle.GetRegionLocations();
        }


        if (regionReefs != null)
        {
            for (int i = 0; i < regionReefs.GetLength(0); ++i)
            {
                // Titles come from the entry for GUIConfig.LangID at the time this runs, so keys
                // stay in that language.
                ReefConfig.LanguageContent lc = ReefConfig.GetLanguageContent(regionReefs[i].languages, GUIConfig.LangID);

                if(!reefDictionary.ContainsKey(lc.title.ToLowerInvariant()))
                {

                    reefDictionary.Add(lc.title.ToLowerInvariant(), regionReefs[i]);

                }
                else
                {
                    // Collision example: a second reef titled "Reef A" with subRegionId "North" is
                    // stored as "reef anorth". If that key exists too, the reef is left out and
                    // can't be found.
                    string newKey=string.Empty ;
                    if(regionReefs[i].subRegionId!=null)
                    {
                        newKey = lc.title.ToLowerInvariant() + regionReefs[i].subRegionId.ToLowerInvariant();
                
                    }
                    else
                    {
                        newKey = lc.title.ToLowerInvariant() + regionReefs[i].id.ToLowerInvariant();
                    }
                    if(!reefDictionary.ContainsKey(newKey))
                    {
                        reefDictionary.Add(newKey, regionReefs[i]);

                    }

                }
            }
        }


        if(regionLocations!=null)
        {
            foreach(ReefConfig.Location loc in regionLocations)
            {
                ReefConfig.LanguageContent lc = ReefConfig.GetLanguageContent(loc.languages, GUIConfig.LangID);

                if(!locationDictionary.ContainsKey(lc.title.ToLowerInvariant()))
                {
                    locationDictionary.Add(lc.title.ToLowerInvariant(), loc);

                }

            }
            
        }
    }

    /// <summary>
    /// Spawns one row under this object, anchored to the input label. The row shows the title but
    /// passes the dictionary key to SearchResultClicked when clicked.
    /// </summary>
    private void CreateResult(string name, string searchKey, UILabel label)
    {
        GameObject searchResultPrefab = (GameObject)Instantiate(searchResult);

        searchResultPrefab.transform.parent = transform;

        searchResultPrefab.transform.localScale = new Vector3(1.0f,1.0f,1.0f);

        searchResultPrefab.GetComponent<UILabel>().text = name;
        
        searchResultPrefab.GetComponent<UIWidget>().SetAnchor(label.gameObject);

        searchResultPrefab.GetComponent<UIWidget>().leftAnchor.absolute = 0;
        // Top is offset from the label's top and bottom from its bottom. With a 30-high label,
        // listItemSize 20 and two rows already shown, top is -75 and bottom is -65, which is 95
        // below the top. The row therefore spans 20 units, right under the previous one.
        searchResultPrefab.GetComponent<UIWidget>().topAnchor.absolute = -(label.GetComponent<UIWidget>().height) - (5) + (-listItemSize * resultsList.Count);
        searchResultPrefab.GetComponent<UIWidget>().bottomAnchor.absolute = -5 - (listItemSize) - (listItemSize * resultsList.Count);


        // The callback is found by method name, so renaming SearchResultClicked breaks every row.
        EventDelegate del = new EventDelegate(this, "SearchResultClicked"); //callback to return to after button press ends  
        EventDelegate.Parameter param = new EventDelegate.Parameter(searchKey); // parameters for callback
        del.parameters.SetValue(param, 0); //set parameters

        searchResultPrefab.GetComponent<UIEventTrigger>().onClick.Add(del); //add callback

        resultsList.Add(searchResultPrefab);
    }

    /// <summary>
    /// Destroys each row, skipping entries Unity reports as null (already destroyed), then empties
    /// the list so the next row starts at the top.
    /// </summary>
    private void CleanUpSearchResults()
    {
        foreach(GameObject g in resultsList)
        {
            if(g!=null)
            {
                Destroy(g);
            }
        }
        resultsList.Clear();
    }

	private int frameCount;
	private string textSaver = string.Empty;

	/// <summary>
	/// Rebuilds the rows from scratch on each change. Empty text shows none, one or two characters
	/// match keys starting with the text, and three or more match keys containing it anywhere. For
	/// example, "re" offers "reef a" but not "coral reef", while "ree" offers both.
	/// </summary>
	public void OnTextUpdated(UILabel label)
    {
		frameCount = Time.frameCount;

		if (label.text != string.Empty)
		{
			textSaver = label.text;

		}

        CleanUpSearchResults();

		if(label.text.Length > 0)
        {
            foreach(KeyValuePair<string, ReefConfig.Location> pair in locationDictionary)
            {
                // Once maxEntries rows exist the loop stops. The reef loop then stops on its first
                // entry as well.
                if (resultsList.Count < maxEntries)
                {
                    if(label.text.Length>=3)
                    {
                        if (pair.Key.Contains(label.text.ToLowerInvariant()))
                        {
                            ReefConfig.LanguageContent ls = ReefConfig.GetLanguageContent(pair.Value.languages, GUIConfig.LangID);
                            // The row shows the localized title but keeps the key, so
                            // disambiguated reef keys such as "reef anorth" still resolve.
                            CreateResult(ls.title, pair.Key, label);

                        }
                    }
                    else
                    {
                        if (pair.Key.StartsWith(label.text.ToLowerInvariant()))
                        {
                            ReefConfig.LanguageContent ls = ReefConfig.GetLanguageContent(pair.Value.languages, GUIConfig.LangID);
                            CreateResult(ls.title, pair.Key, label);

						}
                    }
                }
                else
                {
                    break;
                }
            }

            foreach (KeyValuePair<string, ReefConfig.Reef> pair in reefDictionary)
            {
                if (resultsList.Count < maxEntries)
                {
                    if(label.text.Length >=3)
                    {
                        if (pair.Key.Contains(label.text.ToLowerInvariant()))
                        {
                            ReefConfig.LanguageContent ls = ReefConfig.GetLanguageContent(pair.Value.languages, GUIConfig.LangID);
                            CreateResult(ls.title, pair.Key, label);

						}
                    }else
                    {
                        if (pair.Key.StartsWith(label.text.ToLowerInvariant()))
                        {
                            ReefConfig.LanguageContent ls = ReefConfig.GetLanguageContent(pair.Value.languages, GUIConfig.LangID);
                            CreateResult(ls.title, pair.Key, label);

						}
                    }
                   
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Linear search by markerId that returns the first match, or null. Each object tagged
    /// MapMarker must carry a MapMarker component, since the lookup dereferences it.
    /// </summary>
    public MapMarker FindMarker(string id)
    {
        foreach(GameObject g in mapMarkers)
        {
            if(g.GetComponent<MapMarker>().markerId.Equals(id))
            {
                return g.GetComponent<MapMarker>();
            }
        }
        return null;
    }

    /// <summary>
    /// The lookup ignores case because the title is lower-cased first. On a miss, TryGetValue sets
    /// the out value to null, so the object created beforehand is discarded and callers get null.
    /// </summary>
    public ReefConfig.Reef GetReefByTitle(string title)
    {
        title = title.ToLowerInvariant();
        ReefConfig.Reef ret = new ReefConfig.Reef();
        reefDictionary.TryGetValue(title, out ret);

        return ret;
    }

	/// <summary>
	/// Same lookup for the location table, which also returns null when the name is absent.
	/// </summary>
	public ReefConfig.Location GetLocationByName(string name)
	{
		name = name.ToLowerInvariant();
		ReefConfig.Location ret = new ReefConfig.Location();
		locationDictionary.TryGetValue(name, out ret);
		
		return ret;
	}

    /// <summary>
    /// Acts only while the input has focus. Text that matches a reef key selects that reef;
    /// otherwise the first row is chosen by its shown title rather than the key it carries. Focus
    /// is dropped afterwards either way.
    /// </summary>
    public void OnEnter(UILabel label)
    {
		if (GetComponent<UIInput> ().isSelected) 
		{
			if (GetReefByTitle (label.text) != null) 
			{
				SearchResultClicked (label.text);
			} 
			else if (resultsList.Count > 0) 
			{
				SearchResultClicked (resultsList.First ().GetComponent<UILabel> ().text);
			}
		}
		GetComponent<UIInput>().isSelected = false;
    }

    /// <summary>
    /// On focus, highlights the background, clears the typed text, and re-enables the UIInput if it
    /// was found disabled.
    /// </summary>
    public void OnSelected(UILabel label)
    {
		if (Debug.isDebugBuild) 
		{
			Debug.Log (this.GetType ().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod ());
		}

		backgroundSprite.GetComponent<UISprite>().color = GUIConfig.GetColourValue("inputBackgroundActive");

		GetComponent<UIInput>().value = string.Empty;

        if (!this.GetComponent<UIInput>().enabled)
        {
			if(Debug.isDebugBuild)
			{
				Debug.Log ("AUTOCOMPLETE BUG HAPPENED, FIXED, BUT FIND OUT WHY???"); 
			}

            GetComponent<UIInput>().enabled = true;

        }
    }

    public void OnDeSelected(UILabel label)
    {
        if (UnityEngine.Debug.isDebugBuild)
		{
			Debug.Log("OnDeselect search");
		}

		backgroundSprite.GetComponent<UISprite>().color = GUIConfig.GetColourValue("inputBackgroundDeActive");
    }

    /// <summary>
    /// Takes a key or a title. When no reef matches or the reef id is empty, it falls back to the
    /// location table. The marker is looked up by the reef or location id, and only reefs are also
    /// selected on the object named "Region Map".
    /// </summary>
    public void SearchResultClicked(string s)
    {
		if (Debug.isDebugBuild) 
		{
			Debug.Log (this.GetType ().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod ());
		}

        bool isReef = true;

		ReefConfig.Reef reef = GetReefByTitle (s);

		string searchKey = reef != null ? reef.id : string.Empty;

		if (searchKey == null || searchKey.Equals(string.Empty)) 
		{
			ReefConfig.Location loc = GetLocationByName(s);
			ReefConfig.LanguageContent lc = ReefConfig.GetLanguageContent(loc.languages, GUIConfig.LangID);
			GetComponent<UIInput>().value = lc.title;
			searchKey = loc.id;

			isReef = false;
		} 
		else 
		{
			ReefConfig.LanguageContent lc = ReefConfig.GetLanguageContent(reef.languages, GUIConfig.LangID);
			GetComponent<UIInput>().value = lc.title;
		}

		GetComponent<UIInput>().selectionStart = 0;
		GetComponent<UIInput>().selectionEnd = GetComponent<UIInput>().label.text.Length - 1;
		// With select-all on focus, the next focus on the input selects the whole title, so typing
		// replaces it.
		GetComponent<UIInput>().selectAllTextOnFocus = true;

        MapMarker foundMarker = FindMarker(searchKey);

        if (foundMarker != null)
        {
            Camera.main.GetComponent<CameraController>().FocusOnMapMarker(foundMarker, 0.1f, true);
        }
        
        if(isReef)
        {
            GameObject regionMapS = GameObject.Find("Region Map");
            RegionMap regionMap = null;
            if (regionMapS != null)
            {
                regionMap = regionMapS.GetComponent<RegionMap>();
            }

            if(regionMap!= null)
            {
                // foundMarker may be null here when no marker carries the reef id.
                regionMap.SelectMarker(foundMarker);
            }
        }

        // The rows are removed last, after this callback has run.
        CleanUpSearchResults();


    }
}
