/*
 * Keeps the locally installed reef bundles in step with a version list on the bundle server. After
 * each login it downloads the versions XML and saves a copy beside the downloaded bundles. It
 * flattens the file's region, subregion and reef tree into latestReefVersionInfos, then rebuilds
 * existingReefVersionInfos from the medium-res bundles on disk plus the reefs shipped in streaming
 * assets. A reef is outdated when the server has a higher version whose minimum build is no newer
 * than the running app; those ids are published in reefsToDownload and queried through
 * GetIfNewerVersionAvailable. Version strings become floats by zero-padding their parts so they
 * compare numerically.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class ReefBundleVersioning : MonoBehaviour
{
	/// <summary>
	/// Default number of decimal places GetIosBundleVersion falls back to when it is given a
	/// negative value.
	/// </summary>
	public const int iOsVersionDecimalPlaces = 3;
	
	/// <summary>
	/// Versions of reefs present on this device, rebuilt from scratch by each
	/// PopulateListsOfInvalidAndOutdatedReefs call, with bundles on disk listed before built-in
	/// reefs.
	/// </summary>
	private static List<ReefVersionInfo> existingReefVersionInfos;
	
	/// <summary>
	/// Last successfully parsed server versions file, the tree that DownloadVersionInfoComplete
	/// flattens.
	/// </summary>
	private RegionsVersionInfo latestRegionsVersionInfo;
	
	/// <summary>
	/// Every reef entry of the server file in document order, across all regions and subregions.
	/// </summary>
	public static List<ReefVersionInfo> latestReefVersionInfos;
	 
	/// <summary>
	/// Base ids of reefs with a newer usable server version; replaced only when a new versions file
	/// has been processed, not when a finished reef download triggers a recount.
	/// </summary>
	[NonSerialized]
	public static List<String> reefsToDownload;
	
	GameObject 	appConfigObject;
	AppConfig 	appConfig = null;
	
	String 		defaultServerVersionFileName = "versionsTripartite.xml";
	/// <summary>
	/// Version given to reefs embedded in streaming assets, so only a server version above 100
	/// marks one of them as outdated.
	/// </summary>
	int			defaultAvailableReefVersion = 100;
	/// <summary>
	/// Minimum build stored for embedded reefs; it is only logged, since the update test compares
	/// the server entry's minimum, not this one.
	/// </summary>
	String		defaultAvailableReefMinRequiredBuildVersion = "1.0.70";
	
	/// <summary>
	/// Ids chosen by doesReefNeedToBeUpdated; each recount assigns a fresh list.
	/// </summary>
	[NonSerialized]
	private 	List<String> outdatedReefs;
	
	/// <summary>
	/// Ids whose installed bundles and version info DeleteAllInvalidReefs removes after a versions
	/// file is processed.
	/// </summary>
	[NonSerialized]
	private 	List<String> invalidReefs;
	
	//---------------------------------------------------------------------------------------------
	
	[XmlRoot("Regions")]
	public class RegionsVersionInfo
	{
		/// <summary>
		/// XmlElement on a list makes each Region element a direct child of the Regions root, with
		/// no wrapper element.
		/// </summary>
		[XmlElement("Region")]
		public List<RegionVersionInfo> 		regions { get; set; }
	}
	
	//------------------------------------
	
	[XmlRoot("Region")]
	public class RegionVersionInfo
	{
		[XmlElement("Reference")]
		public String 						id { get; set; }

		[XmlElement("Version")]
		public int 							version { get; set; }
		
		/// <summary>
		/// Unlike regions, subregions sit inside a SubRegions wrapper element, and reefs likewise
		/// inside a Reefs wrapper.
		/// </summary>
		[XmlArray("SubRegions"), XmlArrayItem("SubRegion")]
		public List<SubRegionVersionInfo> 	subRegions { get; set; }
	}
	
	//------------------------------------
	
	[XmlRoot("SubRegion")]
	public class SubRegionVersionInfo
	{
		[XmlElement("Reference")]
		public String 						id { get; set; }
		
		[XmlArray("Reefs"), XmlArrayItem("Reef")]
		public List<ReefVersionInfo> 		reefs { get; set; }
	}
	
	//------------------------------------
	
	[XmlRoot("Reef")]
	public class ReefVersionInfo
	{	
		/// <summary>
		/// The same element names are used for entries of the server file and for the per-reef
		/// .version files, whose root element is Reef.
		/// </summary>
		[XmlElement("Reference")]
		public String 						id { get; set; }
		
		[XmlElement("Version")]
		public int 							version { get; set; }

		[XmlElement("MinimumBuildVersionNeeded")]
		public String						minimumBuildVersionNeeded { get; set; }
		

		/// <summary>
		/// XmlSerializer creates instances through this public parameterless constructor, so fields
		/// absent from the XML keep these defaults.
		/// </summary>
		public ReefVersionInfo() {
			id = "";
			version = 0;
			minimumBuildVersionNeeded = "";
		}
		
		/// <summary>
		/// Leaves minimumBuildVersionNeeded null; used for bundles on disk whose .version file is
		/// missing or unreadable.
		/// </summary>
		public ReefVersionInfo(String id_, int version_) {
			id = id_;
			version = version_;
		}
		
		public ReefVersionInfo(String id_, int version_, String minimumBuildVersionNeeded_) {
			id = id_;
			version = version_;
			minimumBuildVersionNeeded = minimumBuildVersionNeeded_;
		}
	}
	
	//---------------------------------------------------------------------------------------------
	
	void Awake()
	{
		// Kept across scene loads so the listeners registered in Start stay attached.
		DontDestroyOnLoad(gameObject);
		
		// The static lists are reassigned here, so a second instance would replace the lists the
		// first one filled.
		existingReefVersionInfos = new List<ReefVersionInfo>();
		latestRegionsVersionInfo = new RegionsVersionInfo();
		latestReefVersionInfos = new List<ReefVersionInfo>();
		reefsToDownload = new List<String>();
		
		outdatedReefs = new List<String>();
		invalidReefs = new List<String>();
	}
	
	//---------------------------------------------------------------------------------------------
	
	void Start()
	{
		// The download listener is registered only when a GameObject named "App Config" exists;
		// otherwise appConfig stays null.
		appConfigObject = GameObject.Find("App Config");
		
		if (appConfigObject)
		{
			appConfig = appConfigObject.GetComponent<AppConfig>();
			appConfig.AddDownloadCompleteListener(OnDownloadComplete);
		}
		
		//----------------------------------
		
		LoginScreen.AddOnLoginListener(OnLogin);
	}
	
	public void OnLogin() {
		// Each login starts a fresh download of the versions file.
		DownloadAndSaveLatestVersionInfoFile();
	}
	
	//---------------------------------------------------------------------------------------------
	
	void OnDestroy()
	{
		// Mirrors Start: the download listener is removed only if App Config was found.
		if (appConfig != null)
		{
			appConfig.RemoveDownloadCompleteListener(OnDownloadComplete);
		}
		
		LoginScreen.RemoveOnLoginListener(OnLogin);
	}
	
	//---------------------------------------------------------------------------------------------
	
	void OnDownloadComplete(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, WWW itemDownload)
	{
		// Only finished reef downloads trigger a recount, so a newly installed bundle's .version
		// file is read and the reef can drop out of outdatedReefs.
		if (itemType == "reef")
		{
			PopulateListsOfInvalidAndOutdatedReefs();
		}
	}
	
	//--------------------------------------------------------------------------------------------
	
	public delegate void OnDownloadVersionInfoComplete(WWW downloadedItem);
	public delegate void OnDownloadVersionInfoError(String error);
		
	public void DownloadAndSaveLatestVersionInfoFile()
	{
		// Wires the private completion and error handlers into the coroutine.
		StartCoroutine(_DownloadAndSaveLatestVersionInfoFile(new OnDownloadVersionInfoComplete(DownloadVersionInfoComplete), new OnDownloadVersionInfoError(DownloadVersionInfoError)));
	}
	
	//--------------------------------------------------------------------------------------------
	
	protected IEnumerator _DownloadAndSaveLatestVersionInfoFile(OnDownloadVersionInfoComplete DownloadVersionInfoComplete, OnDownloadVersionInfoError DownloadVersionInfoError)
	{
		// URL is the configured bundle server address plus "/versionsTripartite.xml"; it needs
		// appConfig, which Start sets only when App Config exists.
		string url = appConfig.bundleServerRandomPlattformUrl + "/" + defaultServerVersionFileName;
		WWW itemDownload = new WWW(url);

		// Suspends the coroutine until the WWW request finishes, whether it succeeded or failed.
		yield return itemDownload;

		// The try also wraps the handlers, so an exception thrown while saving or parsing is
		// logged as a warning in debug builds instead of escaping the coroutine.
		try{
            if (!string.IsNullOrEmpty(itemDownload.error))
			{
				if (Debug.isDebugBuild) { Debug.Log("Download error: " + itemDownload.error + " attempting download of " + url); };
				DownloadVersionInfoError(itemDownload.error);
			}
			else
			{
				if (Debug.isDebugBuild) { Debug.Log("Download complete: downloaded " + url); };
				DownloadVersionInfoComplete(itemDownload);
			}
		}
		catch(Exception exp)
		{
			if (Debug.isDebugBuild) { Debug.LogWarning("ReefBundleVersioning::_DownloadAndSaveLatestVersionInfoFile: WWW exception downloading " + url + " -- exception: " + exp.ToString()); };
		}
	}
	
	//--------------------------------------------------------------------------------------------
	
	private void DownloadVersionInfoComplete(WWW downloadedItem)
	{
		string pathStr = ReefConfig.GetDownloadedBundlesPath();
		// The saved copy goes into the downloaded bundles folder, which is created first if
		// missing.
		string pathFileNameStr = pathStr + Path.DirectorySeparatorChar + defaultServerVersionFileName;
			
		if (!Directory.Exists(pathStr)) {
			Directory.CreateDirectory(pathStr);
		}
		
		if (Debug.isDebugBuild) { Debug.Log("ReefBundle.cs:: OnDownloadReefBundleComplete(): Writing versionTripartite.xml to disk: " + pathStr ); }

		try{
			if (Debug.isDebugBuild) { Debug.Log("write versionTripartite to local storage.... @" + pathFileNameStr ); }
			// A failed write is only logged; parsing below works from downloadedItem.text, not
			// from this file.
			File.WriteAllBytes( pathFileNameStr , downloadedItem.bytes );
		}
		catch(Exception exp)
		{
			if (Debug.isDebugBuild) { Debug.LogWarning("Attempted File.WriteAllBytes(" + pathFileNameStr + ", downloadedItem.bytes); -- Exception: " + exp.ToString()); };
		}

		// Cleared before parsing so entries from an earlier versions file never mix with the new
		// ones.
		latestReefVersionInfos.Clear();

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof (RegionsVersionInfo));
        
            using (TextReader reader = new StringReader(downloadedItem.text))
            {
                XmlTextReader xmlReader = new XmlTextReader(reader);
                // With no resolver the reader does not fetch external DTDs or entities named by
                // the downloaded document.
                xmlReader.XmlResolver = null;
                // A parse error goes to the catch below, leaving latestRegionsVersionInfo at its
                // previous value.
                latestRegionsVersionInfo = serializer.Deserialize(xmlReader) as RegionsVersionInfo;
            }
        }
        catch (Exception exp)
        {
            if(Debug.isDebugBuild) Debug.LogWarning("Error RegionsVersionInfo: "+exp);
        }
		
        
		if (Debug.isDebugBuild) { Debug.Log("Converting deserialized versionTripartite.xml to list of reefs..." + pathFileNameStr ); }

        // Read the deserialized XML into a list for easy lookup
		if (latestRegionsVersionInfo != null)
		{	
			// A reef listed twice in the file appears twice here, and doesReefNeedToBeUpdated
			// checks every entry with a matching id.
			foreach( RegionVersionInfo rvi in latestRegionsVersionInfo.regions)
			{
				foreach( SubRegionVersionInfo srvi in rvi.subRegions)
				{
					foreach( ReefVersionInfo rfi in srvi.reefs)
					{
						latestReefVersionInfos.Add( rfi );
					}
				}
			}
		}
		
		// Now populate lists of reefs based on latest info:
        outdatedReefs.Clear();
        // Both lists are emptied, then the recount refills outdatedReefs from the new server data.
        invalidReefs.Clear();
		PopulateListsOfInvalidAndOutdatedReefs();
		
        // A copy, so later recounts that replace outdatedReefs leave this published list unchanged
        // until the next versions file.
        reefsToDownload = new List<String>(outdatedReefs); 
        
		// Deletion runs last, after the outdated list has been published.
		DeleteAllInvalidReefs();
	}

	//--------------------------------------------------------------------------------------------
	
	private void DownloadVersionInfoError(String error)
	{
		// A failed download is only logged; the lists from the previous run stay as they were.
		Debug.LogWarning("Download of versionTripartite.xml from server failed. Error: " + error);
	}
	
	//--------------------------------------------------------------------------------------------
	
	private void DeleteAllInvalidReefs()
	{
		foreach( string reefIDStr in invalidReefs)
		{
			DeleteReef(reefIDStr);
		}
	}
	
	//--------------------------------------------------------------------------------------------
	
	private void DeleteReef(string reefID)
	{
        // Removes all three bundle types for the id, then its stored version info.
        ReefConfig.DeleteInstalledReefBundle(ReefBundle.ReefBundleTypes.MediumResReefBundle, reefID);
        ReefConfig.DeleteInstalledReefBundle(ReefBundle.ReefBundleTypes.HighResReefBundle, reefID);
        ReefConfig.DeleteInstalledReefBundle(ReefBundle.ReefBundleTypes.ImageBundle, reefID);
		
		ReefConfig.DeleteInstalledReefBundleVersionInfo( reefID );
	}
	
	//--------------------------------------------------------------------------------------------
	
	public void PopulateListsOfInvalidAndOutdatedReefs()
	{
		// Refilled in a fixed order, bundles on disk first and embedded reefs second, which
		// doesReefNeedToBeUpdated relies on when an id occurs twice.
		existingReefVersionInfos.Clear();

		char reefFolderSeparator = Path.DirectorySeparatorChar;
		string reefBasePath = ReefConfig.GetDownloadedBundlesPath() + "Reefs";

		if (Directory.Exists(reefBasePath))
		{
			// Only *_MedRes.bundle files count as installed reefs; a reef folder without one is
			// not listed.
			string[] subDirectories = Directory.GetDirectories(reefBasePath);
			foreach (var testDir in subDirectories)
			{
				var medBundle = Directory.GetFiles(testDir, "*_MedRes.bundle");
				foreach(var testBundle in medBundle)
				{
                    // Takes the later of the platform separator and '/', so paths that mix both
                    // still isolate the file name.
                    int idxStart = testBundle.LastIndexOf(reefFolderSeparator);
                    int foreslash = testBundle.LastIndexOf('/');
                    if (foreslash > idxStart)
                    {
                        idxStart = foreslash;
                    }
					// Example: ".../Reefs/ABC/ABC_MedRes.bundle" gives reefId "ABC_MedRes",
					// version file ".../Reefs/ABC/ABC.version" after GetBaseReefID, and stored id
					// "ABC".
					int startReefIdIndex = idxStart >= 0 ? idxStart + 1 : 0;
					int reefIdLen = testBundle.LastIndexOf(".bundle");
                    if (reefIdLen < 0)
                    {
                        reefIdLen = testBundle.Length;
                    }
                    if (reefIdLen > startReefIdIndex)
                    {
					    string reefId = testBundle.Substring(startReefIdIndex, reefIdLen - startReefIdIndex);
					    string partPath1 = testBundle.Substring(0, reefIdLen);
					    string reefVersionInfoFile = partPath1 + ".version";
					    // GetBaseReefID strips the suffix from the whole path, so the version file
					    // is looked up without "_MedRes".
					    reefVersionInfoFile = GetBaseReefID(reefVersionInfoFile);
					    var reefInfoFromFile = LoadExistingReefVersionInfoFromFile(reefVersionInfoFile);
					    // A missing or unreadable version file counts as version 1, so any server
					    // version above 1 marks the reef outdated.
					    if (reefInfoFromFile == null)
					        reefInfoFromFile = new ReefVersionInfo(reefId, 1);
					    // Ids read from a file are stripped too, so every comparison uses base
					    // ids.
					    reefInfoFromFile.id = GetBaseReefID(reefInfoFromFile.id);
					    existingReefVersionInfos.Add(reefInfoFromFile);
                    }
				}
			}
		}
		
		// for embedded reefs load version info from the streaming asset list
		var embeddedReefs = AppConfig.instance.reefsInStreamingAssets;
		// Embedded reefs get version 100 and come after disk bundles, so for a reef present in
		// both, the downloaded copy's version is the one checked.
		for (int i = 0 ; i < embeddedReefs.Count ; i++)	
		{
			var versionForEmbeddedReef = new ReefVersionInfo(embeddedReefs[i], defaultAvailableReefVersion, defaultAvailableReefMinRequiredBuildVersion);
			existingReefVersionInfos.Add(versionForEmbeddedReef);
		}
		
		// Populate a list of all outdated reefs:
		
	    var reefsToDownloadList = new List<String>();
		
	    foreach( ReefVersionInfo rfi in existingReefVersionInfos)
	    {
	        // A reef both on disk and embedded is tested twice with the same result, so its id can
	        // be added twice.
	        if (doesReefNeedToBeUpdated(rfi.id))
            {
                reefsToDownloadList.Add(rfi.id);
                
                if (Debug.isDebugBuild) { Debug.Log("ReefBundleVersioning.cs:: GetListOfReefsThatAreOutdated(): Need to download new version of : " + rfi.id + " EXISTINGVER=" + rfi.version + " MINBUILDTORUN=" + rfi.minimumBuildVersionNeeded ); }
            }
	    }
	    
		outdatedReefs = new List<String>(reefsToDownloadList);
	}
	
	//--------------------------------------------------------------------------------------------
	
	void outputVersionListDebugInfo()
	{
		Debug.Log("------------------------------------------ existingReefVersionInfos ---------------------------------------------");
		foreach (ReefVersionInfo rfi in existingReefVersionInfos)
	    {
			Debug.Log("ID=" + rfi.id + " EXISTINGVER=" + rfi.version + " MINBUILDTORUN=" + rfi.minimumBuildVersionNeeded);
		}
		
		Debug.Log("------------------------------------------ latestReefVersionInfos ---------------------------------------------");
		foreach (ReefVersionInfo rfi in latestReefVersionInfos)
	    {
			Debug.Log("ID=" + rfi.id + " EXISTINGVER=" + rfi.version + " MINBUILDTORUN=" + rfi.minimumBuildVersionNeeded);
		}
	}
	
	//--------------------------------------------------------------------------------------------
	
	private static ReefVersionInfo LoadExistingReefVersionInfoFromFile(string path)
	{
		// Returns null on a missing file or any read or parse error; callers treat null as version
		// 1.
		ReefVersionInfo reefVersionInfo = null;
		
		try{
	        StreamReader reader = new StreamReader(path);
		
	        XmlSerializer serializer = new XmlSerializer(typeof (ReefVersionInfo));
	
	        reefVersionInfo = serializer.Deserialize(reader) as ReefVersionInfo;
			
		    reader.Close();
		}
		catch (FileNotFoundException){
			if (Debug.isDebugBuild) {Debug.Log( "No version info available: " + path );}
		}
		catch (Exception exp) {
			if (Debug.isDebugBuild) {Debug.Log("Version info could not be read:" + exp.Message);}
		}

		return reefVersionInfo;
	}
	
	//--------------------------------------------------------------------------------------------

	public static float convertBuildVersionStringToFloat(String versionString)
	{
		float versionFloat;
		
		try{
			// Non-numeric parts make this null and a single-part string leaves no index 1, so both
			// end in the catch: "" and "2" each return -1.
			int[] buildVersionInts = ReefBundleVersioning.separateBuildVersionString(versionString);
			
			String versionCleanedString;
			
			if (buildVersionInts.Length > 2){
				// With three or more parts the minor and the third part are zero-padded to three
				// digits each, so "1.0.70" becomes "1.000070" and "1.10.0" (1.010000) stays above
				// "1.9.0" (1.009000); parts beyond the third are ignored.
				versionCleanedString = "" + buildVersionInts[0] + "." + buildVersionInts[1].ToString("000") + buildVersionInts[2].ToString("000");
			}
			else{
				// Two parts: "2.5" becomes "2.005", i.e. 2.005.
				versionCleanedString = "" + buildVersionInts[0] + "." + buildVersionInts[1].ToString("000");
			}
			
			// Invariant culture keeps '.' as the decimal point whatever the device locale.
			versionFloat = float.Parse(versionCleanedString, CultureInfo.InvariantCulture);
		}
		catch (Exception exp)
		{
			Debug.LogError("ReefBundleVersioning::convertBuildVersionStringToFloat - Cannot parse " + versionString + ": " + exp.Message);
			return -1.0f;
		}
		
		return versionFloat;
	}
	//--------------------------------------------------
    public static string GetIosBundleVersion(string versionString, int decimalPlaces = -1)
    {
		//iOS formats version numbers differently, decimal representing only last 3 digits of true build version number. Format is ex: "212.056" as opposed to android 210.05.4000/4500
        if(decimalPlaces < 0)
        {
            decimalPlaces = iOsVersionDecimalPlaces;
        }
        // Only three-part strings convert: the second part is kept as written and the third is
        // left-padded to two digits, so "2.1.5" becomes "2.105"; anything else returns "0.000".
        var versionStringArray = versionString.Split('.');
        if (versionStringArray.Length == 3)
        {
			return versionStringArray[0] + "." + versionStringArray[1] + versionStringArray[2].PadLeft(2, '0');
        }
        else
        {
			return "0.000";
		}
    }
    
	/// <summary>
	/// Removes only the second dot and parses the rest, so "1.0.70" becomes "1.070", i.e. 1.07;
	/// with fewer than two dots Substring throws and -1 is returned.
	/// </summary>
	public static float convertBuildVersionStringToInt(String versionString){
	    String iosVersion;

        try
        {
            // "x.xx.y[u]" -> "x.xxyu"
            var idx01 = versionString.IndexOf(".", 0);
            var idx02 = versionString.IndexOf(".", idx01 + 1);
            iosVersion = versionString.Substring(0, idx02) + versionString.Substring(idx02 + 1);
        }
        catch(Exception)
        {
            return -1;  
        }
        
		try{
			var versionInt = float.Parse(iosVersion, CultureInfo.InvariantCulture);
			return versionInt;
		}
		catch (Exception exp)	{
			Debug.LogError("ReefBundleVersioning::convertBuildVersionStringToInt - Cannot parse " + iosVersion + ": " + exp.Message);
			return -1.0f;
		}
	}
	
	/// <summary>
	/// Split runs outside the try, so a null string throws to the caller; any token that is not an
	/// integer, including the empty one in "1..2", makes the result null.
	/// </summary>
	public static int[] separateBuildVersionString(String versionString){
		String[] tokens = versionString.Split(new char[] { '.' });

		try
		{
			int[] versions = new int[tokens.Length];
			for (int i = 0; i < tokens.Length; i++)
				versions[i] = int.Parse(tokens[i]);

			return versions;
		}
		catch (Exception)	
		{
			return null;
		}
	}
	
	/// <summary>
	/// -1 when BUILD_VERSION cannot be parsed.
	/// </summary>
	private float CurrentSoftwareVersion()
	{
		return convertBuildVersionStringToFloat(AppConfig.instance.BUILD_VERSION);
	}

	public bool doesReefNeedToBeUpdated(String ReefID)
	{
		float swVer = CurrentSoftwareVersion();
		// An unparsable app build version means no reef is ever reported outdated.
		if(swVer < 0)
		{
			return false;
		}
		
		foreach( ReefVersionInfo rfi in existingReefVersionInfos)
	    {
	        if (rfi.id == ReefID){
				
				ReefVersionInfo latestVersionInfo = new ReefVersionInfo();
	
				foreach( ReefVersionInfo latRfi in latestReefVersionInfos){
					if (latRfi.id == ReefID){
						// Example: installed version 1, server version 3 with minimum "1.0.70"
						// (1.00007) and app "1.2.0" (1.002) returns true; an unparsable minimum
						// converts to -1 and never blocks.
						latestVersionInfo = latRfi;
						
						// Test is - new version number and minimum software version to run this reef ver...
						if ((latestVersionInfo.version > rfi.version) && (ReefBundleVersioning.convertBuildVersionStringToFloat(latestVersionInfo.minimumBuildVersionNeeded) <= swVer)){
							return true;
						}
					}
				}
				// Downloads are listed before built-in reefs and are the copy that loads, so the
				// first entry for the reef decides.
				return false;
			}
		}
		
		// Ids with no installed entry are never outdated.
		return false;
	}

	public static void WriteCurrentlyDownloadedReefVersionInfoToVersionFile(String path, ReefVersionInfo versionInfo)
	{
        StreamWriter writer = new StreamWriter(path);
        
		XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
        // An empty prefix and namespace keep the xsi and xsd declarations off the Reef root
        // element.
        ns.Add(string.Empty, string.Empty);
		 
        XmlSerializer serializer = new XmlSerializer(typeof (ReefVersionInfo));
		
        serializer.Serialize(writer, versionInfo, ns);
		
		writer.Close();
	}
		
	/// Strips _HighRes, _MedRes, _Pics from end of reef ids of downloaded bundles so that they can
	/// be compared to ids in the latest reef info
	public static string GetBaseReefID(string anyReefID)
	{
	    // Replace removes each suffix wherever it occurs in the string, not only at the end;
	    // "ABC_MedRes" becomes "ABC".
	    string baseReefID = anyReefID;
        baseReefID = anyReefID.Replace("_HighRes", string.Empty);
        baseReefID = baseReefID.Replace("_MedRes", string.Empty);
        baseReefID = baseReefID.Replace("_Pics", string.Empty);
        
        return baseReefID;
	}
	
	//--------------------------------------------------------------------------------------------
	
	public static bool GetIfNewerVersionAvailable( string reefId )
	{
		// The argument is reduced to its base id, so "ABC_HighRes" matches "ABC" in
		// reefsToDownload; this is false for every id until a versions file has been processed.
		foreach(string serialReefId in reefsToDownload)
		{
			if( GetBaseReefID(reefId) == serialReefId)
				return true;
		}
		
		return false;
	}
}
