/*
 * Defines the XML data model for regions, sub-regions, reefs, tours, hotspots, pictures and
 * per-language texts, plus static helpers that map those records to files, folders and bundle
 * URLs. XmlSerializer reads and writes the records, and their XmlElement and XmlArray attributes
 * fix the element names. Each Save/Load pair wraps a StreamWriter or StreamReader around the
 * matching Write/Read method, and each Load method turns errors into a null result. A reef id
 * carries its region before the first underscore, and the reef path builders use that prefix to
 * pick a region folder. Bundle lookups try the downloaded copy under persistent data first and
 * then the installed copy under streaming assets; the delete methods follow the same order and
 * then notify the static delete listeners.
 */
using UnityEngine;

using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

/// <summary>
/// ReefConfig is the main configuration class which stores all data
/// 
/// </summary>
public class ReefConfig : MonoBehaviour {

    /// <summary>
    /// How a tour is entered, with the entry codes of GuidingTour.CreateTour: 1 beach, 2 day boat,
    /// 3 safari boat.
    /// </summary>
    public enum kType { Walk = 1, Zodiac = 2, Safari = 3 }

    #region ReefConfig dependent classes. 

    /// <summary>
    /// Storage helper class for position properties.
    /// </summary>
    public class Point{

	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to create instances while reading, so
	/// a point built this way starts at the origin until its X, Y and Z elements are applied.
	/// </summary>
	public Point(){}

	/// <summary>
	/// Copies the three components into plain public fields so a Unity Vector3 can round-trip
	/// through XML as X, Y and Z child elements.
	/// </summary>
	public Point(Vector3 vec){
		X = vec.x;
		Y = vec.y;
		Z = vec.z;		
	}

	public float X = 0.0f;
	public float Y = 0.0f;
	public float Z = 0.0f;

	/// <summary>
	/// Builds a new Vector3 on every call, so changing the result leaves the stored point
	/// unchanged; AsVector3 returns the same value.
	/// </summary>
	public Vector3 GetPos(){
		return new Vector3 (X, Y, Z);
	}

	public Vector3 AsVector3(){
		return new Vector3 (X, Y, Z);
	}
	/// <summary>
	/// Joins the components with commas, for example a point (1, 2.5, 0) gives "1,2.5,0".
	/// </summary>
	public override string ToString(){
		return string.Empty + X + "," + Y + "," +Z;
	}
}
	/// <summary>
	/// Storage class for rotation properties.
	/// </summary>
	public class Rotation{

		/// <summary>
		/// Needed by XmlSerializer. All four components start at 0, W included, so a rotation that
		/// was never read or set is the zero quaternion, not the identity rotation (which has W =
		/// 1).
		/// </summary>
		public Rotation(){}

		/// <summary>
		/// Copies the raw quaternion components in x, y, z, w order, the same order AsQuaternion
		/// passes back to the Quaternion constructor.
		/// </summary>
		public Rotation(Quaternion quat){
			X = quat.x;
			Y = quat.y;
			Z = quat.z;
			W = quat.w;		
		}

		public float X =0.0f;
		public float Y =0.0f;
		public float Z =0.0f;
		public float W =0.0f;

		public Quaternion AsQuaternion(){
			return new Quaternion(X,Y,Z,W);
		}

		/// <summary>
		/// Same comma format as Point, with W last, for example the identity rotation gives
		/// "0,0,0,1".
		/// </summary>
		public override string ToString(){
			return string.Empty + X + "," + Y + "," +Z+ "," +W;
		}

	}


	/// <summary>
	/// Storage class for language specific content.
	/// </summary>
	[System.Serializable]
	public class LanguageContent{

		/// <summary>
		/// GetLanguageContent compares this value with == against the requested code, so a match
		/// must be exact, including case.
		/// </summary>
		[XmlElement("Code")]
		public string code; 

		[XmlElement("IsDefault")]
		public bool isdefault;
		
		[XmlElement("Title")]
		public string title; 
		
		[XmlElement("SubTitle")]
		public string subtitle; 
		[XmlElement("Excerpt")]
		public string excerpt;
		[XmlElement("Description")]
		public string description;
		
	}


	/// <summary>
	/// Storage class for picture related properties.
	/// </summary>
	[System.Serializable]
	public class ReefPicture
	{		
		[XmlElement("Image")]
		public string link;

		[XmlElement("Image_mimetype")]
		public string mimeType;
		
		[XmlElement("Time")]
		public string time;

		[XmlElement("Hash")]
		public string hash;
		
		/// <summary>
		/// Per-language captions for the picture, stored as Language elements inside a Languages
		/// wrapper.
		/// </summary>
		[XmlArray("Languages"), XmlArrayItem("Language")]
		public List<ReefConfig.LanguageContent> languages;
		
		
		[XmlElement("Copyright")]
		public string authorId;

		[XmlElement("Editable")]
		public bool editable;
	}

	
	/// <summary>
	/// A water current placed in the reef scene; position and rotation go through Point and
	/// Rotation so they serialize as X/Y/Z and X/Y/Z/W child elements.
	/// </summary>
	[System.Serializable]
	public class ReefCurrent{
		[XmlElement("Reference")]
		public string id;

		[XmlElement("Type")]
		public string type; 

		[XmlElement("Position")]
		public Point position;
		
		[XmlElement("Rotation")]
		public Rotation rotation;

		[XmlElement("DayTime")]
		public string daytime;

		[XmlElement("Strength")]
		public int strength;

		[XmlElement("Angle")]
		public int angle;	
		
	}


	/// <summary>
	/// Sharing record; users is a list of plain strings written as User elements inside a Users
	/// wrapper.
	/// </summary>
	[System.Serializable]
	public class ReefSharing{

		
		[XmlElement("Time")]
		public string time;
		
		[XmlElement("Version")]
		public string version;
		
		/// <summary>
		/// Left null when the file has no Users element, so readers must check for null before
		/// enumerating.
		/// </summary>
		[XmlArray("Users"), XmlArrayItem("User")]
		public List<string> users = null;
		
	}


	/// <summary>
	/// Storage class for object related properties.
	/// </summary>
	[System.Serializable]
	public class ReefObject{
			
		/// <summary>
		/// Position and rotation place the object in the reef scene; the other three fields are
		/// free strings that the serializer only copies.
		/// </summary>
		[XmlElement("Type")]
		public string type;  // ingame object

		[XmlElement("Model")]
		public string model;  // model file

		[XmlElement("Reference")]
		public string id;    //reference to object

		[XmlElement("Position")]
		public Point position;

		[XmlElement("Rotation")]
		public Rotation rotation;

	}

	
	/// <summary>
	/// languages defaults to null while reefRefs defaults to an empty list, so a file without a
	/// Reefs element still yields an empty list, but a file without Languages yields null.
	/// </summary>
	[System.Serializable]
	public class Safari{

		[XmlElement("Reference")]
		public string id;

		[XmlArray("Languages"), XmlArrayItem("Language")]
		public List<LanguageContent> languages = null;
	
		[XmlArray("Reefs"), XmlArrayItem("Reef")]
		public List<ReefIds> reefRefs = new List<ReefIds>();
	}
	
	
	/// <summary>
	/// Wraps a single id so each reef reference is written as a Reference element inside its own
	/// Reef element.
	/// </summary>
	[System.Serializable]
	public class ReefIds{
		
		
		[XmlElement("Reference")]
		public string id;
	}
	
	/// <summary>
	/// Storage class for hotspot related properties.
	/// </summary>
	[System.Serializable]
	public class Hotspot{

		/// <summary>
		/// Reference of the hotspot; LoadUserHotspotsForReef reads each hotspot from its own .xml
		/// file in the reef's Hotspots folder.
		/// </summary>
		[XmlElement("Reference")]
		public string id;   // text file reference.

		[XmlElement("Reef")]
		public string reefAlias;   // reef reference.

		[XmlElement("Type")]
		public string type;

		[XmlArray("Languages"), XmlArrayItem("Language")]
		public List<LanguageContent> languages = null;

		
		[XmlElement("Time")]
		public string time;
		
		
		[XmlElement("Author")]
		public string authorId;

		[XmlElement("Position")]
		public Point position;

		[XmlElement("Name")]
		public string name;

		[XmlElement("Editable")]
		public bool editable;

		[XmlArray("Pictures"), XmlArrayItem("Picture")]
		public List<ReefPicture> pictures = null;

		
		/// <summary>
		/// Attribute order does not matter to XmlSerializer; the list is written as Sharing items
		/// inside a Sharings wrapper, the same layout Tour uses.
		/// </summary>
		[XmlArrayItem("Sharing"), XmlArray("Sharings")]
		public List<ReefSharing> sharings = null;

	}
	
	/// <summary>
	/// Storage class for tour related properties.
	/// </summary>
	[System.Serializable]
	public class Tour {
	
		[XmlElement("Reference")]
		public string id;   // text file reference.

		[XmlElement("Type")]
		public string type;
		
		[XmlElement("Reef")]
		public string reefAlias;   // reef reference.

		[XmlArray("Languages"),XmlArrayItem("Language")]
		public List<LanguageContent> languages = null;

		
		/// <summary>
		/// Difficulty level, stored as a plain int; nothing here limits its range.
		/// </summary>
		[XmlElement("Challenge")]
		public int challenge;
		
		/// <summary>
		/// The three entry flags are independent, so a tour may allow several entry kinds at once;
		/// kType gives the matching numeric codes 1 to 3.
		/// </summary>
		[XmlElement("EntryBeach")]
		public bool entryBeach;
		
		[XmlElement("EntryDayBoat")]
		public bool entryDayBoat;
		
		[XmlElement("EntrySafariBoat")]
		public bool entrySafariBoat;
		
		[XmlElement("Divetime")]
		public int divetime;

		[XmlElement("Editable")]
		public bool editable;
		
		[XmlElement("Time")]
		public string time;
		
		
		[XmlElement("Author")]
		public string authorId;

		[XmlArray("Pictures"), XmlArrayItem("Picture")]
		public List<ReefPicture> pictures = null;

		
		/// <summary>
		/// Path points in travel order, each written as a Point element with X, Y and Z children;
		/// null when the file has no Track element.
		/// </summary>
		[XmlArrayItem("Point"), XmlArray("Track")]
		public List<Point> track = null;

		
		/// <summary>
		/// Hotspots are held by reference string only, not as embedded Hotspot records.
		/// </summary>
		[XmlArray("Hotspots"), XmlArrayItem("Hotspot")]
		public List<string> hotspots = null;

		
		[XmlArray("Objects"), XmlArrayItem("Object")]
		public List<ReefObject> objects = null;

		
		[XmlArray("Sharings"), XmlArrayItem("Sharing")]
		public List<ReefSharing> sharings = null;		
		
	}

	/// <summary>
	/// Storage class for quarterly value ranges.
	/// </summary>
	[System.Serializable]
	public class QuartalValuePairs {

		/// <summary>
		/// Four from/to ranges, one per quarter; nothing checks that each from value is below its
		/// to value.
		/// </summary>
		[XmlElement("Q1From")]
		public double q1From;

		[XmlElement("Q1To")]
		public double q1To;

		[XmlElement("Q2From")]
		public double q2From;

		[XmlElement("Q2To")]
		public double q2To;

		[XmlElement("Q3From")]
		public double q3From;

		[XmlElement("Q3To")]
		public double q3To;

		[XmlElement("Q4From")]
		public double q4From;

		[XmlElement("Q4To")]
		public double q4To;
	}

	/// <summary>
	/// The enabled flag is stored next to the coordinates, and the serializer writes MooringLat and
	/// MooringLon whether or not the flag is set.
	/// </summary>
	[System.Serializable]
	public class Mooring {

		[XmlElement("MooringCoordEnabled")]
		public bool mooringCoordEnabled;

		[XmlElement("MooringLat")]
		public double mooringLat;

		[XmlElement("MooringLon")]
		public double mooringLon;
	}

	[System.Serializable]
	public class WatercolorConfiguration {

		/// <summary>
		/// Unity Color is written through its public r, g, b and a fields as child elements of
		/// Shallow and Deep.
		/// </summary>
		[XmlElement("Shallow")]
		public Color shallow;

		[XmlElement("Deep")]
		public Color deep;
	}





	#endregion ReefConfig dependent classes. 

#region static UserData methods

    /// <summary>
    /// Listeners receive the reef id after either delete method below has run.
    /// </summary>
    public delegate void OnDeleteBundle(string reefId);
    /// <summary>
    /// Public static multicast delegate; assigning it directly replaces every listener, while the
    /// Add and Remove methods change only one.
    /// </summary>
    public static OnDeleteBundle _onDeleteBundle;

    public static void AddOnDeleteBundleListener(OnDeleteBundle listener) {
        // Adding the same listener twice makes it run twice per deletion; each removal takes away
        // one registration.
        _onDeleteBundle += listener;
    }
    public static void RemoveOnDeleteBundleListener(OnDeleteBundle listener) {
        _onDeleteBundle -= listener;
    }

    /// <summary>
    /// Any serialization failure is caught and only logged in debug builds, so the caller gets no
    /// signal that the write failed.
    /// </summary>
    public static void WriteTourAsXml(TextWriter stream, Tour tour) {

		try {
			var serializer = new XmlSerializer (typeof(Tour));
			serializer.Serialize (stream, tour);
		} catch(System.Exception e) {
			if (Debug.isDebugBuild)
				Debug.Log ("Error WriteTourAsXml: " + e);
		}
    
	}

	/// <summary>
	/// Returns null on any failure, including malformed XML or a root element other than Tour,
	/// because the catch swallows the exception.
	/// </summary>
	public static Tour ReadTourAsXml(TextReader stream) {
		try {
			var serializer = new XmlSerializer (typeof(Tour));
			var reader = new XmlTextReader (stream);
			// With no resolver, the reader does not fetch external DTDs or entities that the
			// document refers to.
			reader.XmlResolver = null;
			// The as cast yields null instead of throwing when the result is not a Tour.
			return serializer.Deserialize (reader) as Tour;
		} catch(System.Exception e) {
			if (Debug.isDebugBuild)
				Debug.Log ("Error ReadTourAsXml: " + e);
			return null;
		}

	}

	/// <summary>
	/// StreamWriter creates or overwrites the file at path; a missing folder throws from the
	/// constructor, and that exception reaches the caller because nothing here catches it. Close
	/// flushes the buffered XML to disk.
	/// </summary>
	public static void SaveTour(string path, Tour tour){
		var stream = new StreamWriter(path);
		WriteTourAsXml (stream, tour);
		stream.Close();
	}

	/// <summary>
	/// A missing file makes the StreamReader constructor throw FileNotFoundException, which is
	/// logged separately; a missing folder throws DirectoryNotFoundException and lands in the
	/// general catch. Both cases return null.
	/// </summary>
	public static Tour LoadTour(string path){
		Tour tour = null;
		try{
			var stream = new StreamReader(path);
			// ReadTourAsXml already swallows its own errors, so a parse failure still reaches
			// Close and returns null through tour.
			tour = ReadTourAsXml (stream);
			stream.Close();
		}catch(System.IO.FileNotFoundException){
			if (Debug.isDebugBuild)
				Debug.Log("No Tour.xml available: " + path);
		}catch(System.Exception e){
			if (Debug.isDebugBuild)
				Debug.Log("Tour.xml could not be read:" + e.Message);
		}
		return tour;
	}

	/// <summary>
	/// Collects every parsable tour in the reef's user Tours folder; a missing folder gives an
	/// empty list, not null, and the list follows the order GetFiles returns.
	/// </summary>
	public static List<Tour> LoadUserToursForReef(string reefId){

		var tours = new List<Tour> ();

		string reefPath = GetUserFolderForTour(reefId);

		if (Directory.Exists (reefPath)) {

			// GetFiles lists only the top folder, so tours in subfolders are not loaded.
			string[] files = Directory.GetFiles (reefPath);

			foreach (string file in files) {
				// EndsWith here is case-sensitive, so a file named "a.XML" is skipped.
				if (file.EndsWith (".xml")) {
					if (Debug.isDebugBuild)
						Debug.Log ("Tour file found: " + file);
					Tour t = ReefConfig.LoadTour (file);
					// Files that fail to load come back null and are dropped, so one broken file
					// does not stop the others from loading.
					if (t != null) {
						tours.Add (t);
					}
				}
			}
		} else {
			// NO REEF AVAILABLE.					
		}

		return tours;

	}

	/// <summary>
	/// Same scan as LoadUserToursForReef, over the Hotspots folder and through LoadHotspot.
	/// </summary>
	public static List<Hotspot> LoadUserHotspotsForReef(string reefId){
		
		var hotspots = new List<Hotspot> ();
		
		string reefPath = GetUserFolderForHotspot (reefId);
		
		if (Directory.Exists (reefPath)) {
			
			string[] files = Directory.GetFiles (reefPath);
			
			foreach (string file in files) {
				if (file.EndsWith (".xml")) {
					if (Debug.isDebugBuild)
						Debug.Log ("Hotspot file found: " + file);
					Hotspot h = ReefConfig.LoadHotspot (file);
					if (h != null) {
						hotspots.Add (h);
					}
				}
			}
		} else {
			// NO REEF AVAILABLE.					
		}
		
		return hotspots;
		
	}

	/// <summary>
	/// Builds the per-reef user data folder under persistent data: User, then Reefs, then the
	/// region prefix of the id, then the id itself.
	/// </summary>
	public static string GetUserPathForReef(string reefId){
		var seperator = Path.DirectorySeparatorChar;

		string appFolder = Application.persistentDataPath + seperator + "User" + seperator;  
		// _ExtractRegionFromReefId gives the folder level, for example reef id "north_01" lands in
		// a "north" folder that holds "north_01".
		string reefDataFolder = appFolder + seperator + "Reefs" + seperator + _ExtractRegionFromReefId(reefId) + seperator + reefId;

		return reefDataFolder;
	}

	public static string GetUserFolderForTour(string reefId){
		var seperator = Path.DirectorySeparatorChar; 
		// Tours sit in a Tours subfolder of the per-reef user folder; LoadUserToursForReef reads
		// from here.
		string tourDataFolder = ReefConfig.GetUserPathForReef(reefId) + seperator + "Tours";
		
		return tourDataFolder;
	}

	public static string GetUserFolderForHotspot(string reefId){
		var seperator = Path.DirectorySeparatorChar; 
		// Hotspots sit in a Hotspots subfolder next to Tours.
		string hotspotDataFolder = ReefConfig.GetUserPathForReef(reefId) + seperator + "Hotspots";
		
		return hotspotDataFolder;
	}



	/// <summary>
	/// User tour pictures live in one Media/Pictures folder under User, the same folder
	/// GetUserHotspotPicturesPathForReef returns.
	/// </summary>
	public static string GetUserTourPicturesPathForReef(string reefId){
		var seperator = Path.DirectorySeparatorChar;

		string appFolder = Application.persistentDataPath + seperator + "User" + seperator;
		string picFolder = appFolder + "Media" + seperator + "Pictures";

		return picFolder;

	}

	/// <summary>
	/// Shared tour pictures are grouped per tour: Shared, Tours, the tour id, then Pictures.
	/// </summary>
	public static string GetSharedTourPicturesPathForReef(string reefId, string tourId){
		var seperator = Path.DirectorySeparatorChar;

		string appFolder = Application.persistentDataPath + seperator + "Shared";
		string tourFolder = appFolder + seperator + "Tours" + seperator + tourId;
		string picFolder = tourFolder + seperator + "Pictures";


		return picFolder;
		
	}


#endregion static UserData methods

#region  static HotSpot methods

	/// <summary>
	/// Unlike WriteTourAsXml, failures are not caught here, so they reach the caller of
	/// SaveHotspot.
	/// </summary>
	public static void WriteHotspotAsXml(TextWriter stream, Hotspot hotspot) {
		var serializer = new XmlSerializer (typeof(Hotspot));
		serializer.Serialize (stream, hotspot);      
		
	}
	
	/// <summary>
	/// Exceptions propagate; LoadHotspot catches them and returns null.
	/// </summary>
	public static Hotspot ReadHotspotAsXml(TextReader stream) {
		
		var serializer = new XmlSerializer (typeof(Hotspot));
		var reader = new XmlTextReader (stream);
		reader.XmlResolver = null;
		return serializer.Deserialize (reader) as Hotspot;
		
	}

	
	/// <summary>
	/// Same write pattern as SaveTour: creates or overwrites the file, and constructor errors reach
	/// the caller.
	/// </summary>
	public static void SaveHotspot(string path, Hotspot hotspot){
		var stream = new StreamWriter(path);
		WriteHotspotAsXml (stream, hotspot);
		stream.Close();
	}

	
	/// <summary>
	/// Any exception from opening or parsing the file is logged in debug builds and gives a null
	/// result, which LoadUserHotspotsForReef then skips.
	/// </summary>
	public static Hotspot LoadHotspot(string path){
		Hotspot hotspot = null;
		try{
			var stream = new StreamReader(path);
			hotspot = ReadHotspotAsXml (stream);
			stream.Close();
		}catch(System.IO.FileNotFoundException){
			if (Debug.isDebugBuild)
				Debug.Log("No Hotspot.xml available: " + path);
		}catch(System.Exception e){
			if (Debug.isDebugBuild)
				Debug.Log("Hotspot.xml could not be read:" + e.Message);
		}
		return hotspot;
	}

	

	public static string GetUserHotspotPicturesPathForReef(string reefId){
		var seperator = Path.DirectorySeparatorChar;
		
		string appFolder = Application.persistentDataPath + seperator + "User" + seperator;
		string picFolder = appFolder + "Media" + seperator + "Pictures";
		
		return picFolder;
		
	}
	
	
	/// <summary>
	/// Shared hotspot pictures are grouped per hotspot: Shared, Hotspots, the hotspot id, then
	/// Pictures.
	/// </summary>
	public static string GetSharedHotspotPicturesPathForReef(string reefId, string hotspotId){
		var seperator = Path.DirectorySeparatorChar;
		
		string appFolder = Application.persistentDataPath + seperator + "Shared";
		string tourFolder = appFolder + seperator + "Hotspots" + seperator + hotspotId;
		string picFolder = tourFolder + seperator + "Pictures";
		
		
		return picFolder;
		
	}

#endregion static HotSpot methods


#region static Reef methods

	/// <summary>
	/// The file holds a Reefs root with one or more Reef elements; only the first reef is returned
	/// and any others are ignored. Exceptions are not caught here.
	/// </summary>
	public static Reef ReadReefAsXml(TextReader stream) {

		var serializer = new XmlSerializer (typeof(Reefs));
		var reader = new XmlTextReader (stream);
		reader.XmlResolver = null;
		Reefs result = serializer.Deserialize (reader) as Reefs;

		return result.reefs[0];

	}

	[System.Serializable]
	[XmlRoot("Reefs")]
	public class Reefs {
		/// <summary>
		/// XmlElement on a list writes each Reef directly under the root, with no wrapper element.
		/// </summary>
		[XmlElement("Reef")]
		public List<Reef> reefs = null;
	}
	

	/// <summary>
	/// XmlRoot applies only when a Reef is the document root; as a list item, its element name
	/// comes from the containing field's attribute.
	/// </summary>
	[System.Serializable]
	[XmlRoot("Reefs")]
	public class Reef {
		
		[XmlElement("Reference")]
		public string id;

		[XmlElement("SubRegionReference")]
		public string subRegionId;

		[XmlElement("Version")]
		public int version = 0; 

		[XmlArray("Languages"),XmlArrayItem("Language")]
		public List<LanguageContent> languages = null;

		[XmlElement("Lat")]
		public double lat;
		
		[XmlElement("Lon")]
		public double lon;
		
		[XmlElement("Depth")]
		public string depth;
		
		[XmlElement("Length")]
		public int length;
		
		[XmlElement("Width")]
		public int width;
		
		[XmlElement("Fish")]
		public bool fish;
		
		[XmlElement("Corals")]
		public bool corals;
		
		[XmlElement("BigFish")]
		public bool bigFish;
		
		[XmlElement("Wrecks")]
		public bool wrecks;
		
		[XmlElement("Cave")]
		public bool cave;
		
		[XmlElement("Nightdive")]
		public bool nightdive;

		[XmlElement("Watercolor")]
		public WatercolorConfiguration watercolor;	
	
		[XmlElement("Marinepark")]
		public string marinepark;
	
		[XmlElement("Challenge")]
		public int challenge;
		
		[XmlElement("EntryBeach")]
		public bool entryBeach;
		
		[XmlElement("EntryDayBoat")]
		public bool entryDayBoat;
		
		[XmlElement("EntrySafariBoat")]
		public bool entrySafariBoat;
		
		// Container for counter and content	
		
		[XmlElement("Picture_Count")]
		public int pictureCount;
		
		/// <summary>
		/// The count elements are stored separately from their lists, and nothing here keeps a
		/// count equal to its list length.
		/// </summary>
		[XmlArray("Pictures"), XmlArrayItem("Picture")]
		public List<ReefPicture> pictures = null;
		
		
		[XmlElement("Tour_Count")]
		public int tourCount;
		
		[XmlArray("StaticTours"), XmlArrayItem("Tour")]
		public List<Tour> staticTours = null;

		
		[XmlElement("Hotspot_Count")]
		public int hotspotCount;
		
		[XmlArray("StaticHotspots"), XmlArrayItem("Hotspot")]
		public List<Hotspot> staticHotspots = null;

		
		[XmlElement("PreviewImage")]
		public string previewImage;
		
		[XmlElement("FBXMedRes")]
		public string medResFBX;
		
		[XmlElement("FBXHighRes")]
		public string highResFBX;

		[XmlElement("SateliteImage")]
		public string sateliteImage; // dds
		
		[XmlElement("MiniMapImage")]
		public string miniMapImage;  // png	
	
		
		/// <summary>
		/// Starts as an empty list, so a reef without a Currents element still has a non-null list,
		/// unlike pictures or staticTours.
		/// </summary>
		[XmlArray("Currents"), XmlArrayItem("Current")]
		public List<ReefCurrent> currents = new List<ReefCurrent>();
		
		[XmlElement("Temperature")]
		public QuartalValuePairs temperature;
		
		[XmlElement("Visibility")]
		public QuartalValuePairs visibility;

		[XmlElement("Mooring")]
		public Mooring mooring;
				
		[XmlArray("Safaris"), XmlArrayItem("Safari")]
		public List<SafariIds> safariRefs = new List<SafariIds>();
	}

	/// <summary>
	/// Wraps one safari id in a Reference element, mirroring ReefIds on the safari side.
	/// </summary>
	[System.Serializable]
	public class SafariIds{
		
		
		[XmlElement("Reference")]
		public string id;
	}
	#endregion static Reef methods
#region static ObjectiveReef methods

	/// <summary>
	/// A named map location with coordinates and two flags; its texts come from the languages list.
	/// </summary>
	[System.Serializable]
	public class Location {
		
		[XmlElement("Reference")]
		public string id;
		
		[XmlElement("Lat")]
		public double lat;
		
		[XmlElement("Lon")]
		public double lon;

		[XmlElement("IsAirport")]
		public bool isAirport;

		[XmlElement("IsEcoCamber")]
		public bool isEcoCamber;
		
		[XmlArray("Languages"),XmlArrayItem("Language")]
		public List<LanguageContent> languages = null;
	}

	/// <summary>
	/// A sub-region embeds full Reef records, not just references, so the region file can carry
	/// reef data directly.
	/// </summary>
	[System.Serializable]
	public class SubRegion {
		
		[XmlElement("Reference")]
		public string id;
		
		[XmlArray("Languages"),XmlArrayItem("Language")]
		public List<LanguageContent> languages = null;
		
		[XmlArray("Reefs"), XmlArrayItem("Reef")]
		public List<ReefConfig.Reef> reefs = null;
	}
#endregion static ObjectiveReef methods

#region static Region methods




	/// <summary>
	/// Map projection data: the corner coordinates are kept as strings and the pixel corners as
	/// ints, and nothing here parses or checks them.
	/// </summary>
	[System.Serializable]
	public class Region {
		
		[XmlElement("Reference")]
		public string id;
		
		[XmlElement("Version")]
		public int version;
		
		[XmlArray("Languages"),XmlArrayItem("Language")]
		public List<LanguageContent> languages = null;
		
		[XmlArray("Safaries"), XmlArrayItem("Safari")]
		public List<ReefConfig.Safari> safaries = null;
		
		[XmlArray("Locations"), XmlArrayItem("Location")]
		public List<ReefConfig.Location> locations = null;
		
		[XmlArray("SubRegions"), XmlArrayItem("SubRegion")]
		public List<ReefConfig.SubRegion> subRegions = null;

		[XmlElement("ProjectionType")]
		public string projectionType;

		[XmlElement("ZoomDefault")]
		public int zoomDefault;
		
		[XmlElement("MapWidth")]
		public int mapWidth;
		
		[XmlElement("MapHeight")]
		public int mapHeight;
		
		[XmlElement("LatBottomLeft")]
		public string latBottomLeft;
		
		[XmlElement("LonBottomLeft")]
		public string lonBottomLeft;			
		
		[XmlElement("LatTopRight")]
		public string latTopRight;
		
		[XmlElement("LonTopRight")]
		public string lonTopRight;

		[XmlElement("PixelLatBottomLeft")]
		public int pixelLatBottomLeft;
		
		[XmlElement("PixelLonBottomLeft")]
		public int pixelLonBottomLeft;			
		
		[XmlElement("PixelLatTopRight")]
		public int pixelLatTopRight;
		
		[XmlElement("PixelLonTopRight")]
		public int pixelLonTopRight;

	}
	

	/// <summary>
	/// Root wrapper for region files: a Regions element with Region children and no inner wrapper
	/// element.
	/// </summary>
	[System.Serializable]
	[XmlRoot("Regions")]
	public class Regions {
		
		[XmlElement("Region")]
		public List<ReefConfig.Region> regions = null;
	}




	
	/// <summary>
	/// The empty prefix-to-namespace mapping stops XmlSerializer from adding its default xsi and
	/// xsd namespace declarations to the root element.
	/// </summary>
	public static void WriteRegionAsXml(TextWriter stream, Region region) {
		
		var ns = new XmlSerializerNamespaces ();
		ns.Add (string.Empty, string.Empty);
		
		var serializer = new XmlSerializer (typeof(Region));
		// Region has no XmlRoot attribute, so the root element takes the class name Region.
		serializer.Serialize (stream, region, ns);
		
	}
	
	/// <summary>
	/// Expects a Regions root and returns the whole wrapper; exceptions propagate to LoadRegion.
	/// </summary>
	public static Regions ReadRegionAsXml(TextReader stream) {
		
		var serializer = new XmlSerializer (typeof(Regions));
		var reader = new XmlTextReader (stream);
		reader.XmlResolver = null;
		Regions result = serializer.Deserialize (reader) as Regions;

		return result;
		
	}
	
	/// <summary>
	/// Creates or overwrites the file; errors from the constructor or the serializer reach the
	/// caller.
	/// </summary>
	public static void SaveRegion(string path, Region region){
		var stream = new StreamWriter(path);
		WriteRegionAsXml (stream, region);
		stream.Close();
	}
	
	/// <summary>
	/// Returns null for a missing file or any read or parse error, each logged only in debug
	/// builds.
	/// </summary>
	public static Regions LoadRegion(string path){
		Regions regions = null;
		try{
			var stream = new StreamReader(path);
			regions = ReadRegionAsXml (stream);
			stream.Close();
		}catch(System.IO.FileNotFoundException){
			if (Debug.isDebugBuild)
				Debug.Log("No Region.xml available: " + path);
		}catch(System.Exception e){
			if (Debug.isDebugBuild)
				Debug.Log("Region.xml could not be read:" + e.Message);
		}
		return regions;
	}

	/// Returns the language besed on the language code. Will return the 
	/// first language if no language with the passed code is available
	public static LanguageContent GetLanguageContent(List<LanguageContent> languages, string code){

		// Stays -1, so the fallback below always picks index 0.
		int defaultLanguageIndex = -1;


		// A null or empty code skips the search and goes straight to the fallback. Example: with
		// entries de and en, code "en" returns en, while code "fr" or null returns de.
		if (! string.IsNullOrEmpty (code)) {
			for (int i = 0; i < languages.Count; i++) {
				var lang = languages [i];
				if (lang.code == code) {
					return lang;
				}
			}
		}

		// An empty list logs an error and returns a new LanguageContent whose strings are null and
		// whose isdefault is false, so callers never get null from this method.
		if(languages.Count == 0){
			Debug.LogError("Languages empty (length 0), looking for code '"+code+"'");
			return new LanguageContent();
		}else{
			return defaultLanguageIndex >= 0 ? languages [defaultLanguageIndex]: languages [0];
		}
	}

#endregion static Region methods

#region static Installed and Downloaded Bundles methods

	/// <summary>
	/// Read-only copies shipped inside the app's streaming assets, under Data.
	/// </summary>
	public static string GetInstalledBundlesPath(){
		return InstallDataLocation.Bundles;
	}

	/// <summary>
	/// Writable copies under persistent data, in the Download folder.
	/// </summary>
	public static string GetDownloadedBundlesPath(){
		return DownloadLocation.Bundles;
	}

#endregion static Installed and Downloaded Bundles methods

#region static Installed Data methods

	/// <summary>
	/// Each property rebuilds its path on every access: Root, then Download, then Regions or Reefs.
	/// </summary>
	public class DownloadLocation{
		
		/// <summary>
		/// Each folder name ends with the separator, so the properties can chain them by plain
		/// concatenation.
		/// </summary>
		private static string bundlesFolder = "Download" + Path.DirectorySeparatorChar;
		private static string regionsFolder = "Regions" + Path.DirectorySeparatorChar;
		private static string reefsFolder = "Reefs" + Path.DirectorySeparatorChar;
		
		public static string Root{
			get{
				return Application.persistentDataPath + Path.DirectorySeparatorChar;
			}
		}
		
		public static string Bundles{
			get{
				return Root + bundlesFolder;
			}	
		}
		
		public static string RegionsPath{
			get{
				return Bundles + regionsFolder;
			}
		}
		
		public static string ReefsPath{
			get{
				return Bundles + reefsFolder;
			}
		}
	}
	/// <summary>
	/// Same layout as DownloadLocation, but rooted at streaming assets with a Data folder.
	/// </summary>
	public class InstallDataLocation{
	
		private static string bundlesFolder = "Data" + Path.DirectorySeparatorChar;
    	private static string regionsFolder = "Regions" + Path.DirectorySeparatorChar;
		private static string reefsFolder = "Reefs" + Path.DirectorySeparatorChar;

		public static string Root{
			get{
				return Application.streamingAssetsPath + Path.DirectorySeparatorChar;
			}
		}
		
		public static string Bundles{
			get{
				return Root + bundlesFolder;
			}	
		}
		
		public static string RegionsPath{
			get{
				return Bundles + regionsFolder;
			}	
		}

		public static string ReefsPath{
			get{
				return Bundles + reefsFolder;
			}
		}
	}
	
	/// <summary>
	/// Returns the text before the first underscore, for example "north_01" gives "north". An empty
	/// id gives an empty region.
	/// </summary>
	protected static string _ExtractRegionFromReefId (string reefId)
	{

		if (!reefId.Equals (string.Empty)) {
			int indx = reefId.IndexOf("_");
			return reefId.Substring(0, indx);
		} 

		return string.Empty;
		
	}

	/// <summary>
	/// Builds the streaming-assets path for a reef bundle: Data/Reefs, then the region folder, then
	/// the id plus a suffix for the bundle type.
	/// </summary>
	protected static string _GetInstalledReefBundlePath(ReefBundle.ReefBundleTypes reefBundleType, string reefId){
		
		var seperator = Path.DirectorySeparatorChar; 

		string region = _ExtractRegionFromReefId(reefId);

		// ReefsPath ends with a separator, so the region is appended directly and the separator is
		// added before the id.
		string reefDataFolder = InstallDataLocation.ReefsPath + region;

		string assetBundlePath =  reefDataFolder + seperator + reefId; 
		
		// Suffix mapping, for example the medium bundle of "north_01" ends in
		// north/north_01_MedRes.bundle; any other bundle type yields the literal "ERROR" instead
		// of a path.
		if (reefBundleType == ReefBundle.ReefBundleTypes.HighResReefBundle)
				assetBundlePath += "_HighRes.bundle";
			else if (reefBundleType == ReefBundle.ReefBundleTypes.MediumResReefBundle)
				assetBundlePath += "_MedRes.bundle";
			else if (reefBundleType == ReefBundle.ReefBundleTypes.ImageBundle)
				assetBundlePath += "_Pics.bundle";
			else 
				assetBundlePath = "ERROR";

		return assetBundlePath;
	}


#endregion static Installed Data methods

#region static Download methods

	/// <summary>
	/// Gets the downloaded reef bundle path.
	/// </summary>
	/// <returns>
	/// The downloaded reef bundle path.
	/// </returns>
	/// <param name='reefBundleType'>
	/// Reef bundle type.
	/// </param>
	/// <param name='reefId'>
	/// Reef identifier.
	/// </param>
	public static string GetDownloadedReefBundlePath(ReefBundle.ReefBundleTypes reefBundleType, string reefId){

		// Same naming as the installed path, but rooted at the Download/Reefs folder under
		// persistent data.
		var seperator = Path.DirectorySeparatorChar; 

		string region = _ExtractRegionFromReefId(reefId);
		
		string reefDataFolder = DownloadLocation.ReefsPath + region;
		
		string assetBundlePath = reefDataFolder + seperator + reefId; 
		
		if (reefBundleType == ReefBundle.ReefBundleTypes.HighResReefBundle)
			assetBundlePath += "_HighRes.bundle";
		else if (reefBundleType == ReefBundle.ReefBundleTypes.MediumResReefBundle)
			assetBundlePath += "_MedRes.bundle";
		else if (reefBundleType == ReefBundle.ReefBundleTypes.ImageBundle)
			assetBundlePath += "_Pics.bundle";
		else 
			assetBundlePath = "ERROR";

		return assetBundlePath;
	}

	/// <summary>
	/// Gets the downloaded reef version path.
	/// </summary>
	/// <returns>
	/// The downloaded reef version path.
	/// </returns>
	/// <param name='reefId'>
	/// Reef identifier.
	/// </param>
	public static string GetDownloadedReefVersionPath(string reefId){
		
		var seperator = Path.DirectorySeparatorChar; 
		
		string region = _ExtractRegionFromReefId(reefId);
		
		string reefDataFolder = DownloadLocation.ReefsPath + region;
		
		// Version marker next to the downloaded bundles, for example "north_01" gives
		// north/north_01.version under Download/Reefs.
		return reefDataFolder + seperator + reefId + ".version"; 
	}

	/// <summary>
	/// Gets the download server reef bundle URL.
	/// </summary>
	/// <returns>
	/// The download server reef bundle URL.
	/// </returns>
	/// <param name='reefBundleType'>
	/// Reef bundle type.
	/// </param>
	/// <param name='reefId'>
	/// Reef identifier.
	/// </param>
	/// <param name='plattformRoute'>
	/// Plattform route.
	/// </param>
	public static string GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes reefBundleType, string reefId, string plattformRoute, string bundleServerUrl){

		// URL parts are always joined with '/', whatever the local path separator is.
		char seperator = '/'; 

		string bundleServerUrl_plattform  = bundleServerUrl + seperator + plattformRoute;
		
		string region = _ExtractRegionFromReefId(reefId);

		// The server path uses lowercase "reefs". Example: server S, route "android", medium
		// bundle of "north_01" gives S/android/reefs/north/north_01_MedRes.bundle.
		string reefDataFolder = bundleServerUrl_plattform + seperator + "reefs" + seperator + region;
		
		string assetBundlePath = reefDataFolder + seperator + reefId; 
		
		if (reefBundleType == ReefBundle.ReefBundleTypes.HighResReefBundle)
			assetBundlePath += "_HighRes.bundle";
		else if (reefBundleType == ReefBundle.ReefBundleTypes.MediumResReefBundle)
			assetBundlePath += "_MedRes.bundle";
		else if (reefBundleType == ReefBundle.ReefBundleTypes.ImageBundle)
			assetBundlePath += "_Pics.bundle";
		else 
			assetBundlePath = "ERROR";
	
		return assetBundlePath;

	}

#endregion static Download methods

#region static ReefBundle methods

	/// <summary>
	/// Determines whether a ReefBundle has been installed.
	/// </summary>
	/// <returns><c>true</c> if this instance has reef bundle installed; otherwise, <c>false</c>.</returns>
	/// <param name='reefBundleType'>Reef bundle type.</param>
	/// <param name='reefId'>Reef identifier.</param>
	public static bool HasReefBundleInstalled(ReefBundle.ReefBundleTypes reefBundleType, string reefId){
	
	// When AppConfig reports the reef as part of streaming assets, the method returns true without
	// checking any file.
	if(AppConfig.instance.IsReefInStreamingAssets(reefId)){
		// Files are delivered from within the app, no need for a check.
		return true;		
	}
	
	string assetBundleDownloadPath = ReefConfig.GetDownloadedReefBundlePath (reefBundleType, reefId);
	
	bool exists = System.IO.File.Exists(assetBundleDownloadPath);
	
	// Falls back to the installed location only when no downloaded copy exists, so either copy is
	// enough for true.
	if(!exists){
		string _assetBundlePath = _GetInstalledReefBundlePath(reefBundleType, reefId);
		exists = System.IO.File.Exists(_assetBundlePath);
	}
	
	return exists;
	
}

	/// <summary>
	/// Gets the installed asset bundle path url.
	/// </summary>
	/// <returns>
	/// The installed asset bundle path url.
	/// </returns>
	/// <param name='reefBundleType'>
	/// Reef bundle type.
	/// </param>
	/// <param name='reefId'>
	/// Reef identifier.
	/// </param>
	public static string GetReefBundleUrl(ReefBundle.ReefBundleTypes reefBundleType, string reefId){
	
	// Prefers the downloaded bundle; the installed bundle is used only when no download exists.
	string assetBundleDownloadPath = ReefConfig.GetDownloadedReefBundlePath (reefBundleType, reefId);
	
	// Check if there is a download available
	if(! System.IO.File.Exists(assetBundleDownloadPath)) {
		// if not, try to install asset.
		string _assetBundlePath = _GetInstalledReefBundlePath(reefBundleType, reefId);
		
    // On Android the installed path is returned as it is, with no file scheme added, because
    // streaming assets there are addressed through a URL into the app package.
    if(Application.platform == RuntimePlatform.Android){
			if (Debug.isDebugBuild)
				Debug.Log ("ReefConfig.cs:: GetReefBundleUrl(" + reefId + "): returning path = " + _assetBundlePath);
			return _assetBundlePath;
		}
		else if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor){
			if (Debug.isDebugBuild)
				Debug.Log ("ReefConfig.cs:: GetReefBundleUrl(" + reefId + "): returning path = file:///" + _assetBundlePath);
			return "file:///" + _assetBundlePath;
		}
		else{
			if (Debug.isDebugBuild)
				Debug.Log ("ReefConfig.cs:: GetReefBundleUrl(" + reefId + "): returning path = file://" + _assetBundlePath);
			return "file://" + _assetBundlePath;
		}
		
	}else {
		if (Debug.isDebugBuild)
			Debug.Log ("ReefConfig.cs:: GetReefBundleUrl(" + reefId + "): returning path = file://" + assetBundleDownloadPath);
		return "file://" + assetBundleDownloadPath;
	}
}

#endregion static AssetBundle methods

#region static RegionBundle methods

	/// <summary>
	/// RegionsPath ends with a separator, so the id is appended directly, for example
	/// Data/Regions/north.bundle under streaming assets.
	/// </summary>
	protected static string _GetInstalledRegionBundlePath(string regionId){

		string _regionDataFolder = InstallDataLocation.RegionsPath;

		return _regionDataFolder + regionId + ".bundle";
	}

	/// <summary>
	/// Same file name, under Download/Regions in persistent data.
	/// </summary>
	protected static string _GetDownloadedRegionBundlePath(string regionId){

		
	    string _regionDataFolder = DownloadLocation.RegionsPath;
	
	    return _regionDataFolder + regionId + ".bundle";
    }


	/// <summary>
	/// True if either the downloaded or the installed region bundle file exists, checking the
	/// downloaded copy first.
	/// </summary>
	public static bool HasRegionBundleInstalled(string regionId){
	
		string assetUrl = _GetDownloadedRegionBundlePath(regionId);

		var exists = System.IO.File.Exists(assetUrl);

		if(!exists){
			assetUrl =_GetInstalledRegionBundlePath(regionId);
			exists = System.IO.File.Exists(assetUrl);
		}

		return exists;

	}

	/// <summary>
	/// Gets region bundle url.
	/// </summary>
	/// <returns>The region bundle url.</returns>
	/// <param name="regionId">Region identifier.</param>
	public static string GetRegionBundleUrl(string regionId){

	

	// Downloaded region bundles take precedence; the Android case below returns the installed path
	// with no scheme, as GetReefBundleUrl does.
	string assetUrl = _GetDownloadedRegionBundlePath(regionId);

	if(!File.Exists (assetUrl)){
			// if not, try to install asset.
			assetUrl =_GetInstalledRegionBundlePath(regionId);
			if(Application.platform == RuntimePlatform.Android)
				return assetUrl;
			else
				return "file://" + assetUrl;
			
		}else {
			return "file://" + assetUrl;
		}
}

#endregion static RegionBundle methods

#region static Guid generation
	
	/// <summary>
	/// Returns 32 lowercase hex digits with the dashes removed, for use as a compact id.
	/// </summary>
	public static string GetGuid(){
		return System.Guid.NewGuid().ToString().Replace("-","").ToLower();
	}

#endregion static Guid generation

	/// <summary>
	/// Deletes exactly one copy: the downloaded bundle if it exists, otherwise the installed one.
	/// </summary>
	public static void DeleteInstalledReefBundle(ReefBundle.ReefBundleTypes reefBundleType, string reefId){
		
		string assetBundleDownloadPath = ReefConfig.GetDownloadedReefBundlePath (reefBundleType, reefId);
		bool exists = System.IO.File.Exists(assetBundleDownloadPath);
		if(!exists){
			// if not, delete installed asset.
			string _assetBundlePath = _GetInstalledReefBundlePath(reefBundleType, reefId);
			if (Debug.isDebugBuild)
				Debug.Log("Delete File "+_assetBundlePath);
			// File.Delete does not throw for a missing file inside an existing folder, so this
			// branch also runs when neither copy is present.
			System.IO.File.Delete(_assetBundlePath);
		}else {
			if (Debug.isDebugBuild)
				Debug.Log("Delete File "+assetBundleDownloadPath);
			System.IO.File.Delete(assetBundleDownloadPath);
		}

		// Listeners are notified after the delete call, whichever branch ran.
		if (_onDeleteBundle != null) {
			_onDeleteBundle (reefId);
		}

	}
	
	/// <summary>
	/// Deletes the reef's version file, preferring the downloaded one, then notifies the same
	/// listeners as a bundle deletion.
	/// </summary>
	public static void DeleteInstalledReefBundleVersionInfo(string reefId){
		string assetBundleDownloadPath = ReefConfig.GetDownloadedReefVersionPath (reefId);
		bool exists = System.IO.File.Exists(assetBundleDownloadPath);
		if(!exists){
			// if not, delete installed asset.
			string _assetBundlePath = _GetInstalledReefBundlePath(ReefBundle.ReefBundleTypes.MediumResReefBundle, reefId);
			// Derives the installed version path from the medium bundle path, for example
			// north_01_MedRes.bundle becomes north_01.version in the same folder.
			_assetBundlePath = _assetBundlePath.Replace("_MedRes.bundle", ".version");
			if (Debug.isDebugBuild)
				Debug.Log("Delete File "+_assetBundlePath);
			System.IO.File.Delete(_assetBundlePath);
		}else {
			if (Debug.isDebugBuild)
				Debug.Log("Delete File "+assetBundleDownloadPath);
			System.IO.File.Delete(assetBundleDownloadPath);
		}
		
		// Listeners get the reef id here too, so a handler cannot tell a version-file deletion
		// from a bundle deletion.
		if (_onDeleteBundle != null) {
			_onDeleteBundle (reefId);
		}
		
	}
}
