/*
 * Loads the current language's string table from an XML TextAsset under Resources into a static
 * Dialog cache, then pushes chosen strings into static fields of many screens. Awake and every
 * GUIConfig language change run the same sequence: load, check for duplicate keys, assign the
 * fields, then append a trailing space to each cached string. Because the space is added after
 * SetDialogs, the pushed fields lack it, while later GetDialog calls return it. GetDialog and
 * GetDialogKey are static linear searches that need the cache loaded first. SetDialogs ends by
 * notifying the _onComplete listeners.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

// Provides static methods to access string resources.
// Strings can be accessed with the following code:
// string hi = ReefLocalization.GetDialog("Hello");

public class ReefLocalization : MonoBehaviour
{
	
	/// <summary>
	/// Expected shape: a resources root holding string elements, each with a name attribute as the
	/// key and its text as the dialog.
	/// </summary>
	[XmlRootAttribute("resources")]
	public class Dialog
	{
		[XmlElementAttribute("string")]
		public List<DialogString> allDialogs = new List<DialogString>();
	}
	
	public class DialogString
	{
		[XmlAttribute("name")]
		public string key;
		
		[XmlText]
		public string dialog;
	}
	
	// Cache for resources.
	private static Dialog dialogContainer;
	
	/// <summary>
	/// Static listeners notified after each round of SetDialogs, both at startup and after a
	/// language change.
	/// </summary>
	public delegate void OnSetDialogsCompleteListener();
    public static OnSetDialogsCompleteListener _onComplete;

    public static void AddOnSetDialogsCompleteListener(OnSetDialogsCompleteListener listener)
    {
        _onComplete += listener;
    }

    public static void RemoveOnSetDialogsCompleteListener(OnSetDialogsCompleteListener listener)
    {
        _onComplete -= listener;
    }

    private void OnSetDialogsComplete()
    {
        if (_onComplete != null)
        {
            _onComplete();
        }
    }

    void Awake()
    {
       
     
        // Order matters: SetDialogs reads the cache through GetDialog, and AddEmptySpace must come
        // after it. CheckUnique only warns when the table is null.
        dialogContainer = LoadDialogs();

		CheckUnique ();
		SetDialogs ();
		AddEmptySpace ();

		// A language change reloads the whole table rather than patching it.
		GUIConfig.AddOnLanguageChangeListener (new GUIConfig.OnLanguageChangeListener (OnLanguageChange));
	
		
    }

	private void OnDestroy() {

		GUIConfig.RemoveOnLanguageChangeListener (new GUIConfig.OnLanguageChangeListener (OnLanguageChange));

	}

	public void OnLanguageChange() {

		dialogContainer = LoadDialogs();
		
		CheckUnique ();
		SetDialogs ();
		AddEmptySpace ();
		
	}

    void AddEmptySpace()
    {
        // Each call follows a fresh load, so exactly one space is appended per string and spaces
        // don't pile up across language changes.
        foreach (DialogString dialogString in dialogContainer.allDialogs)
        {
            dialogString.dialog += " ";            
        }
    }


	// This function returns the value of a given localization key.
	public static string GetDialog(string key) {

		// First match wins, so entries with a duplicate key after it can't be reached. A missing
		// key logs an error and yields an empty string.
		for(int i=0; i< dialogContainer.allDialogs.Count; i++){

			if(key == dialogContainer.allDialogs[i].key){

				return dialogContainer.allDialogs[i].dialog;

			}

		}

		Debug.LogError ("Error: Localization Key not found: " + key);
		return string.Empty;

	}

	// This function returns the key by a given value.
	public static string GetDialogKey(string dialog) {

		// Matches the stored text exactly, and that text includes the space from AddEmptySpace, so
		// a value without the trailing space finds nothing.
		for(int i=0; i< dialogContainer.allDialogs.Count; i++){

			if(dialog == dialogContainer.allDialogs[i].dialog){
				
				return dialogContainer.allDialogs[i].key;
				
			}
			
		}

		Debug.LogError ("Error: Localization Value not found: " + dialog);
		return string.Empty;

	}
	
    // Check for uniqueness of key and throw out Errors.
	private void CheckUnique()
	{
		
		if (dialogContainer != null) {
			
			// Compares every pair of entries and returns at the first duplicate, so one error is
			// logged however many duplicates exist.
			for (int i = 0; i < dialogContainer.allDialogs.Count; i++) {

				for(int j=0; j<dialogContainer.allDialogs.Count; j++){

					if (dialogContainer.allDialogs[i].key == dialogContainer.allDialogs[j].key && i!=j) {
						
						Debug.LogError ("Values not unique. Problems might occur!");
						return;
						
					}
					
				}
				
			}
		} else {

			Debug.LogWarning("ReefLocalization: Bad XML");

		}
	}
	
    // Assigns the localized dialogs to the classes that use them.
    private void SetDialogs()
    {

		// Keys used by several screens, such as dialogQuestion1, are looked up again for each
		// assignment.
		BottomBar.dialogQuestion1 = GetDialog("dialogQuestion1");
		BottomBar.dialogQuestion2 = GetDialog("dialogQuestion2");
		BottomBar.dialogDownloadError = GetDialog("dialogDownloadError");
		BottomBar.dialogActivateReefGuest = GetDialog("dialogActivateReefGuest");
		BottomBar.dialogRegister = GetDialog("register");
		BottomBar.dialogOfflineRequest = GetDialog("dialogOfflineRequest"); ;
		
		BottomBarGuidanceTool.dialogNE = GetDialog("ne");
		BottomBarGuidanceTool.dialogE = GetDialog("e");
		BottomBarGuidanceTool.dialogSE = GetDialog("se");
		BottomBarGuidanceTool.dialogS = GetDialog("s");
		BottomBarGuidanceTool.dialogSW = GetDialog("sw");
		BottomBarGuidanceTool.dialogW = GetDialog("w");
		BottomBarGuidanceTool.dialogNW = GetDialog("nw");
		BottomBarGuidanceTool.dialogN = GetDialog("n");
		
		ButtonOnOff.dialogQuitApplication = GetDialog("quitApplication");
		
		Header.dialogGuest = GetDialog("guest");
		
		LicenseManager.dialogQuestion1 = GetDialog("dialogQuestion1");
		LicenseManager.dialogQuestion2 = GetDialog("dialogQuestion2");
		LicenseManager.dialogDownloadError = GetDialog("dialogDownloadError");
		LicenseManager.dialogActivateReefGuest = GetDialog("dialogActivateReefGuest");
		LicenseManager.dialogRegister = GetDialog("register");
		LicenseManager.dialogOfflineRequest = GetDialog("dialogOfflineRequest");
		
		LoginScreen.dialogStartDownload = GetDialog("dialogStartDownload");
		LoginScreen.dialogLoginFailure = GetDialog("dialogLoginFailure");
		LoginScreen.dialogPasswordSuccess = GetDialog("dialogPasswordSuccess");
		LoginScreen.dialogPasswordFailure = GetDialog("dialogPasswordFailure");
		LoginScreen.dialogGuest = GetDialog("guest");
		LoginScreen.dialogNoConnection = GetDialog("noConnection");
		LoginScreen.dialogOfflineMode = GetDialog("dialogOfflineMode");
		LoginScreen.dialogSwitchOnlineError = GetDialog("dialogSwitchOnlineError");
		LoginScreen.dialogAutoLogin = GetDialog("dialogAutoLogin");
		LoginScreen.dialogThirtyDayWarning = GetDialog("dialogThirtyDayWarning");
		LoginScreen.dialogGuestAccessInfo = GetDialog("dialogGuestAccessInfo");
		
		PopUpManager.dialogBuyReefLicenseSuccess = GetDialog("dialogBuyReefLicenseSuccess");
		PopUpManager.dialogBuyReefLicenseFailure = GetDialog("dialogBuyReefLicenseFailure");
		PopUpManager.dialogBuyReefLicenseFailure83 = GetDialog("dialogBuyReefLicenseFailure83");
		PopUpManager.dialogBuyReefLicenseFailure103 = GetDialog("dialogBuyReefLicenseFailure103");
		PopUpManager.dialogBuyReefLicenseFailure123 = GetDialog("dialogBuyReefLicenseFailure123");
		PopUpManager.dialogStartDownload = GetDialog("dialogStartDownload");
		PopUpManager.dialogYes = GetDialog("buttonYes");
		
		ProfileInfoScreen.dialogLitre = GetDialog("litre");
		ProfileInfoScreen.dialogMetre = GetDialog("metre");
		ProfileInfoScreen.dialogMinute = GetDialog ("min");
		ProfileInfoScreen.dialogEdit = GetDialog("edit");
		ProfileInfoScreen.dialogRegister = GetDialog("register");
		ProfileInfoScreen.dialogNone = GetDialog("none");
		ProfileInfoScreen.dialogNoLimit = GetDialog("noLimit");
		ProfileInfoScreen.dialogEditSaveError = GetDialog("dialogEditSaveError");
		ProfileInfoScreen.dialogNoConnection = GetDialog("noConnection");
		ProfileInfoScreen.dialogRemoveDevice = GetDialog("dialogRemoveDevice");
		ProfileInfoScreen.dialogRemoveError = GetDialog("dialogRemoveError");
		ProfileInfoScreen.dialogOfflineRequest = GetDialog("dialogOfflineRequest");
		ProfileInfoScreen.dialogOnlineMode = GetDialog("dialogOnlineMode");
		ProfileInfoScreen.dialogSwitchOnline = GetDialog("dialogSwitchOnline");
		
		ReefDownloadList.dialogDownloadError = GetDialog("dialogDownloadError");
		ReefDownloadList.dialogDownloadError1 = GetDialog("dialogDownloadError1");
		ReefDownloadList.dialogDownloadError2 = GetDialog("dialogDownloadError2");
		
		RegionMapController.dialogQuestion1 = GetDialog("dialogQuestion1");
		RegionMapController.dialogQuestion2 = GetDialog("dialogQuestion2");
		RegionMapController.dialogReefDownload = GetDialog("dialogReefDownload");
		RegionMapController.dialogAllDownloadsSuccess = GetDialog("dialogAllDownloadsSuccess");
		
		Register.dialogRegisterSuccess = GetDialog("dialogRegisterSuccess");
		Register.dialogUsernameFailure = GetDialog("dialogUsernameFailure");
		Register.dialogEMailFailure = GetDialog("dialogEMailFailure");
		


		// Fires before AddEmptySpace runs, so listeners that call GetDialog here get strings
		// without the trailing space.
		OnSetDialogsComplete ();
		
    }
	

	public Dialog LoadDialogs() {
		
		// Path to current language resource.
        char ps = Path.AltDirectorySeparatorChar;
        // The path is relative to a Resources folder, has no extension, and uses '/'; for a LangID
        // of "de" it is "Languages/strings_de".
        string resource_file = "Languages" + ps + "strings_" + GUIConfig.LangID;

        // Resources.Load returns null when nothing exists at the path, and the as cast also yields
        // null for an asset that isn't text.
        TextAsset textAsset = Resources.Load(resource_file) as TextAsset;

        XmlSerializer xmlSer = null;

        try
        {
            xmlSer = new XmlSerializer(typeof(Dialog));
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Could not parse resource file " + resource_file + " Exception Thrown: " + ex.Message);
        }

        Dialog dialogCon = null;		

        try
        {
            
            // A null serializer or missing asset throws here and is caught, so any failure ends
            // with the method returning null.
            dialogCon = xmlSer.Deserialize(new StringReader(textAsset.text)) as Dialog;

        }
        catch (Exception ex)
        {
            Debug.LogWarning("Could not deserialize resource file " + resource_file + " Exception Thrown: " + ex.Message);
        }

		return dialogCon;
	}
	
	
}
