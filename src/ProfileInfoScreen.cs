/*
 * Runs a diver profile screen that shows the logged-in or guest user from AppConfig and lets a
 * full user edit it. On login it fills labels from appConfig.user and builds the organisation and
 * training popups from the loaded certification data. It keeps the chosen entries as indexes:
 * currentOrganisation, currentTraining, currentTankValue and currentAMV. Edit mode copies these
 * into edit* fields, which the plus and minus buttons change within bounds; save writes them into
 * appConfig.user and sends EditUserRequest, whose success callback commits the edit fields and
 * raises the static events, while the error callback reloads the user. Device removal deletes the
 * licence and bundle files for each licensed reef, then logs out.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Keeps two sets of values: the committed current* fields shown in the normal container, and the
/// edit* fields shown in the edit container until a save succeeds.
/// </summary>
public class ProfileInfoScreen : MonoBehaviour
{

	public GameObject goProfileImage;
	public GameObject goBtnSaveImage;
	public GameObject goAvatarContainer;
	public GameObject goNormalContainer;
	public GameObject goEditContainer;
	public GameObject goLoginRegisterBackground;
	public GameObject goLoginScreen;
	public GameObject goRegisterScreen;
	public GameObject goBottomBar;
	public GameObject goPopUpAlert;
	public GameObject goPopUpQuestion;
	public GameObject goLicenseManager;
	public GameObject goSettings;
	public UILabel lblBtnEditRegister;
	public UILabel lblUsername;
	public UILabel lblOrganisation;
	public UILabel lblTraining;
	public UILabel lblMaxDepth;
	public UILabel lblTank;
	public UILabel lblAMV;
	public UILabel popUpAlertText;
	public UILabel popUpQuestionText;
	public UIInput lblEditUsername;
	public UIPopupList plOrganisation;
	public UILabel lblEditOrganisation;
	public UIPopupList plTraining;
	public UILabel lblEditTraining;
	public UILabel lblEditMaxDepth;
	public UILabel lblEditTank;
	public UILabel lblEditAMV;
	public UIToggle checkbox_normal;
	public UIToggle checkbox_edit;
	public GameObject goRemoveDevice;
	public GameObject goRemoveDeviceGuest;

	/// <summary>
	/// The AMV buttons clamp editCurrentAMV into 6..25. maxDepthNoLicense is the depth in metres
	/// shown and returned when no organisation is selected.
	/// </summary>
	private const int maxAMV = 25;
	private const int minAMV = 6;
	private const int maxDepthNoLicense = 5;
	public static string dialogLitre;
	public static string dialogMetre;
	public static string dialogMinute;
	public static string dialogEdit;
	public static string dialogRegister;
	public static string dialogNone;
	public static string dialogNoLimit;
	public static string dialogEditSaveError;
	public static string dialogNoConnection;
	public static string dialogRemoveDevice;
	public static string dialogRemoveError;
	public static string dialogOfflineRequest;
	public static string dialogOnlineMode;
	public static string dialogSwitchOnline;
	public static GameObject goCurrentProfileImage;
	/// <summary>
	/// Maps each displayed tank label to its total litres, so twin tanks "7+7" count as 14.
	/// AddTankValues copies the keys, in enumeration order, into tankValues, and the tank buttons
	/// step through that list.
	/// </summary>
	public static Dictionary<string, int> TANK_VALUES = new Dictionary<string, int>() {
		{"7", 7},
		{"10", 10},
		{"12", 12},
		{"7+7", 14},
		{"15", 15},
		{"8+8", 16}
	};
	private GameObject appConfigObject;
	private AppConfig appConfig;
	private BackButton backButton;
	/// <summary>
	/// Tank labels indexed by currentTankValue and editCurrentTankValue.
	/// </summary>
	private List<string> tankValues;
	private int currentTankValue;
	private int editCurrentTankValue;
	private int currentAMV;
	private int editCurrentAMV;
	private DiverCertificationOrganisation.Organisations organisations;
	/// <summary>
	/// 0 means no organisation; a value i means organisations.organisations[i-1]. This matches the
	/// popup item index, because item 0 is dialogNone.
	/// </summary>
	private int currentOrganisation;
	/// <summary>
	/// Index into the selected organisation's certifications; it is 0 when no organisation is
	/// selected.
	/// </summary>
	private int currentTraining;
	/// <summary>
	/// Set only while OnLanguageChange runs, so the popup change handlers skip the values it
	/// assigns.
	/// </summary>
	private bool languageChange;
	/// <summary>
	/// Set by OnEditClick and cleared by OnEditSaveError after it shows the no-connection alert.
	/// </summary>
	private bool editClicked;
	private GameObject m_profileInfoScreenContainer;


	/// <summary>
	/// Raised after a successful edit with the name, AMV, tank label and certification
	/// abbreviation. The abbreviation is empty when no certification applies.
	/// </summary>
	public delegate void OnNewProfileValuesListener(string username, int amv, string tank, string abbreviation = "");
	public static OnNewProfileValuesListener _onNewProfileValues;
	public static void AddOnNewProfileValuesListener(OnNewProfileValuesListener listener)
	{
		_onNewProfileValues += listener;
	}
	public static void RemoveOnNewProfileValuesListener(OnNewProfileValuesListener listener)
	{
		_onNewProfileValues -= listener;
	}
	/// <summary>
	/// Invoking a delegate that has no subscribers would throw, so the null check comes first.
	/// </summary>
	private void OnNewProfileValues(string username, int amv, string tank, string abbreviation = "")
	{
		if (_onNewProfileValues != null)
		{
			_onNewProfileValues(username, amv, tank, abbreviation);
		}
	}

	/// <summary>
	/// Public static field, so subscribers add to it directly; it is raised right after
	/// OnNewProfileValues on a successful save.
	/// </summary>
	public static Action<AppConfig.User> _onProfileEdit;
	private void OnProfileEdit(AppConfig.User user) {
		if (_onProfileEdit != null) {
			_onProfileEdit(user);
		}
	}

	/// <summary>
	/// Raised by OnProfileImageSaveClick with the preview sprite once the chosen avatar is stored
	/// in appConfig.user.
	/// </summary>
	public delegate void OnNewProfileImageListener(UISprite sprite);
	public static OnNewProfileImageListener _onNewProfileImage;
	public static void AddOnNewProfileImageListener(OnNewProfileImageListener listener)
	{
		_onNewProfileImage += listener;
	}
	public static void RemoveOnNewProfileImageListener(OnNewProfileImageListener listener)
	{
		_onNewProfileImage -= listener;
	}
	private void OnNewProfileImage(UISprite sprite)
	{
		if (_onNewProfileImage != null)
		{
			_onNewProfileImage(sprite);
		}
	}

	public delegate void OnLogoutListener();
	public static OnLogoutListener _onLogout;
	public static void AddOnLogoutListener(OnLogoutListener listener)
	{
		_onLogout += listener;
	}
	public static void RemoveOnLogoutListener(OnLogoutListener listener)
	{
		_onLogout -= listener;
	}
	/// <summary>
	/// Points the header reference at the guest container before notifying, so later onEnableHeader
	/// or onDisableHeader calls act on the guest container.
	/// </summary>
	private void OnLogout()
	{
		m_profileContainer_LoggedIn_Or_Guest = m_profileContainer_LoggedIn_Or_Guest.transform.parent.FindChild("ProfileContainer_Guest").gameObject;
		if (_onLogout != null)
		{
			_onLogout();
		}
	}

	//Header
	private GameObject m_btn_mm;
	/// <summary>
	/// The header objects that onDisableHeader and onEnableHeader toggle.
	/// </summary>
	public GameObject btn_mm { get { return m_btn_mm; } }
	private GameObject m_profileContainer_LoggedIn_Or_Guest;
	public GameObject profileContainer_LoggedIn_Or_Guest { get { return m_profileContainer_LoggedIn_Or_Guest; } }

	//Setting
	private Settings m_settings;

	/// <summary>
	/// Runs before Start, so the header references exist before OnLogin swaps the profile
	/// container. It starts with the guest container, and the screen content is the first child of
	/// this object.
	/// </summary>
	void Awake(){
		Transform header = GameObject.Find("Header").transform;
		m_btn_mm = header.Find("btn_mm").gameObject;
		m_profileContainer_LoggedIn_Or_Guest = header.FindChild("ProfileContainer_Guest").gameObject;

		m_profileInfoScreenContainer = transform.GetChild(0).gameObject;

		m_settings = goSettings.transform.parent.GetComponent<Settings>();
	}

	/// <summary>
	/// Organisations must load before SetOrganisationValues iterates them. tankValues must be
	/// filled before OnLogin calls SetCurrentTankValue.
	/// </summary>
	void Start()
	{
		appConfigObject = GameObject.Find("App Config");
		appConfig = appConfigObject.GetComponent<AppConfig>();
		organisations = DiverCertificationOrganisation.LoadOrganisations();
		SetOrganisationValues();
		tankValues = new List<string>();
		AddTankValues();
		LoginScreen.AddOnLoginListener(OnLogin);
		// When a role is already set, calls OnLogin directly so the screen fills without waiting
		// for the login listener.
		if (appConfig.userRole != AppConfig.LoginStatus.NONE)
			OnLogin();
		GUIConfig.AddOnLanguageChangeListener(OnLanguageChange);
		ReefLocalization.AddOnSetDialogsCompleteListener(OnLanguageChange);
	}

	/// <summary>
	/// The static events hold a reference to this component, so it unsubscribes here to stop
	/// callbacks reaching a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		LoginScreen.RemoveOnLoginListener(OnLogin);
		GUIConfig.RemoveOnLanguageChangeListener(OnLanguageChange);
		ReefLocalization.RemoveOnSetDialogsCompleteListener(OnLanguageChange);
	}

	/// <summary>
	/// Every role except GUEST, including NONE, selects the logged-in header container.
	/// </summary>
	private void OnLogin()
	{
		if (appConfig.userRole == AppConfig.LoginStatus.GUEST) {
			m_profileContainer_LoggedIn_Or_Guest = m_profileContainer_LoggedIn_Or_Guest.transform.parent.FindChild("ProfileContainer_Guest").gameObject;
		} else {
			m_profileContainer_LoggedIn_Or_Guest = m_profileContainer_LoggedIn_Or_Guest.transform.parent.FindChild("ProfileContainer_LoggedIn").gameObject;
		}

		SetProfileImage();
		if (goProfileImage != null) 
		{
			// Renames the preview object after its sprite, so the avatar with the same name can be
			// found and its first child, the selection mark, switched on.
			goProfileImage.name = goProfileImage.GetComponent<UISprite>().spriteName;
			goCurrentProfileImage = GOTools.FindChild(goAvatarContainer, goProfileImage.name);
		}
		if (goCurrentProfileImage != null)
			goCurrentProfileImage.transform.GetChild(0).gameObject.SetActive(true);
		
		lblUsername.text = appConfig.user.nickName;
		if(appConfig.userRole == AppConfig.LoginStatus.USER || appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE)
		{
			// Full users select their stored organisation and certificate by title. Guests get the
			// avatar reset and the first item, dialogNone, in both lists.
			plOrganisation.value = appConfig.user.organization;
			plTraining.value = appConfig.user.certificate;
		}else if (appConfig.userRole == AppConfig.LoginStatus.GUEST) {
			appConfig.user.profileImage = "ico_avatar";
			plOrganisation.value = plOrganisation.items[0];
			plTraining.value = plTraining.items[0];
		}
		
		// For example, tank "7+7" gives "7+7 " followed by dialogLitre.
		lblTank.text = appConfig.user.tank + " " + dialogLitre;
		lblAMV.text = appConfig.user.amv + " " + dialogLitre + "/ " + dialogMinute;
		if(appConfig.userRole == AppConfig.LoginStatus.USER) {
			lblBtnEditRegister.text = dialogEdit;
			goRemoveDevice.SetActive(true);
			goRemoveDeviceGuest.SetActive(false);
		}else if(appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE){
			lblBtnEditRegister.text = dialogOnlineMode;
			goRemoveDevice.SetActive(true);
			goRemoveDeviceGuest.SetActive(false);
		} else if(appConfig.userRole == AppConfig.LoginStatus.GUEST){
			lblBtnEditRegister.text = dialogRegister;
			goRemoveDeviceGuest.SetActive(true);
			goRemoveDevice.SetActive(false);
		}
		// Order matters: SetCurrentOrganisation reads plOrganisation.value, SetCurrentTraining
		// needs currentOrganisation, and SetTrainingValues rebuilds the training list from both.
		SetCurrentOrganisation();
		lblOrganisation.text = plOrganisation.value;
		SetCurrentTraining();
		SetTrainingValues();
		SetCurrentTankValue();
		// Convert.ToInt16 returns 0 for a null string and throws FormatException for text that is
		// not a number.
		currentAMV = Convert.ToInt16(appConfig.user.amv);
	}

	private void SetProfileImage(){
		if(appConfig.user != null)
		{
			if(goProfileImage != null){
				goProfileImage.GetComponent<UISprite>().spriteName = appConfig.user.profileImage;
			}
		}
	}


	/// <summary>
	/// Rebuilds the list with dialogNone first, followed by each organisation title in load order.
	/// </summary>
	private void SetOrganisationValues() {
		if (plOrganisation != null && plOrganisation.items != null) {
			plOrganisation.items.Clear();
		}
		plOrganisation.AddItem(dialogNone);
		foreach (DiverCertificationOrganisation.Organisation organisation in organisations.organisations) {
			plOrganisation.AddItem(organisation.title);
		}
	}

	/// <summary>
	/// Rebuilds the training list for currentOrganisation and selects currentTraining. With no
	/// organisation, the only item is dialogNone and the depth is maxDepthNoLicense, for example "5
	/// " plus dialogMetre.
	/// </summary>
	private void SetTrainingValues() {
		if (plTraining != null && plTraining.items != null) {
			plTraining.items.Clear();
		}
		if (currentOrganisation == 0) {
			plTraining.AddItem(dialogNone);
			SetCurrentTraining();
			plTraining.value = plTraining.items[currentTraining];
			lblTraining.text = plTraining.value;
			lblEditTraining.text = plTraining.value;
			lblMaxDepth.text = maxDepthNoLicense + " " + dialogMetre;
			lblEditMaxDepth.text = maxDepthNoLicense + " " + dialogMetre;
		} else {
			// Training items here have no dialogNone entry, so an item index equals the
			// certification index.
			foreach (DiverCertificationOrganisation.Certification certification in organisations.organisations[currentOrganisation-1].certifications) {
				plTraining.AddItem(certification.title);
			}
			// Clamps a training index carried over from another organisation. For example, index 4
			// with a new organisation of 3 certifications becomes 2.
			if (currentTraining >= plTraining.items.Count) {
				currentTraining = plTraining.items.Count - 1;
			}
			plTraining.value = plTraining.items[currentTraining];
			lblTraining.text = plTraining.value;
			lblEditTraining.text = plTraining.value;
			// A maxDepth of 0 stands for no limit, as in OnTrainingValueChange.
			if (organisations.organisations[currentOrganisation-1].certifications[currentTraining].maxDepth == 0) {
				lblMaxDepth.text = dialogNoLimit;
				lblEditMaxDepth.text = dialogNoLimit;
			} else if (currentOrganisation > 0 && currentTraining >= 0) {
				lblMaxDepth.text = organisations.organisations[currentOrganisation-1].certifications[currentTraining].maxDepth + " " + dialogMetre;
				lblEditMaxDepth.text = organisations.organisations[currentOrganisation-1].certifications[currentTraining].maxDepth + " " + dialogMetre;
			}
		}
	}

	/// <summary>
	/// The list is cleared first, so calling this again does not create duplicates.
	/// </summary>
	private void AddTankValues()
	{
		tankValues.Clear();
		foreach(KeyValuePair<string, int> kvp in TANK_VALUES)
		{
			tankValues.Add(kvp.Key);
		}
	}

	/// <summary>
	/// Linear search by title, where the first match wins and a match at i gives i+1. A title not
	/// in the list, such as dialogNone, leaves 0. An empty organisation list runs no iteration and
	/// keeps the previous value.
	/// </summary>
	public void SetCurrentOrganisation(){
		for(int i = 0; i < organisations.organisations.Count; i++){
			if(organisations.organisations[i].title == plOrganisation.value){
				currentOrganisation = i+1;
				break;
			}else
				currentOrganisation = 0;
		}
	}
	
	/// <summary>
	/// Searches the selected organisation's certifications by title; no match gives 0. An empty
	/// certification list keeps the previous index.
	/// </summary>
	public void SetCurrentTraining(){
		if(currentOrganisation == 0)
			currentTraining = 0;
		else{
			for(int i = 0; i < organisations.organisations[currentOrganisation-1].certifications.Count; i++){
				if(organisations.organisations[currentOrganisation-1].certifications[i].title == plTraining.value){
					currentTraining = i;
					break;
				}else
					currentTraining = 0;
			}
		}
	}

	/// <summary>
	/// With no matching label the index stays unchanged, initially 0, which is the first tank.
	/// </summary>
	private void SetCurrentTankValue(){
		for(int i = 0; i < tankValues.Count; i++){
			if(tankValues[i] == appConfig.user.tank){
				currentTankValue = i;
				break;
			}
		}
	}

	/// <summary>
	/// Skipped during OnLanguageChange, so programmatic value changes made there do not rebuild the
	/// lists part way through.
	/// </summary>
	public void OnOrganisationValueChange(){
		if (!languageChange) {
			lblEditOrganisation.text = plOrganisation.value;
			SetCurrentOrganisation();
			SetTrainingValues();
		}
	}

	/// <summary>
	/// Updates the depth only for a real organisation. With none selected, SetTrainingValues has
	/// already shown the no-licence depth.
	/// </summary>
	public void OnTrainingValueChange() {
		if (!languageChange) {
			lblEditTraining.text = plTraining.value;
			SetCurrentTraining();
			if (currentOrganisation > 0 && currentTraining >= 0) {
				if (organisations.organisations [currentOrganisation - 1].certifications [currentTraining].maxDepth == 0) {
					lblMaxDepth.text = dialogNoLimit;
					lblEditMaxDepth.text = dialogNoLimit;
				} else {
					lblMaxDepth.text = organisations.organisations [currentOrganisation - 1].certifications [currentTraining].maxDepth + " " + dialogMetre;
					lblEditMaxDepth.text = organisations.organisations [currentOrganisation - 1].certifications [currentTraining].maxDepth + " " + dialogMetre;
				}
			}
		}
	}
	
	/// <summary>
	/// Replaces the first item with the new dialogNone text. It then reselects both popups by
	/// stored index, because the old values no longer match the retranslated text.
	/// </summary>
	private void OnLanguageChange()
	{	
		languageChange = true;
		if (plOrganisation.items != null && plOrganisation.items.Count > 0)
			plOrganisation.items[0] = dialogNone;
		if (plTraining.items != null && plTraining.items.Count > 0)
			plTraining.items[0] = dialogNone;
		SetTrainingValues();
		plOrganisation.value = plOrganisation.items[currentOrganisation];
		plTraining.value = plTraining.items[currentTraining];
		lblOrganisation.text = plOrganisation.value;
		lblEditOrganisation.text = plOrganisation.value;
		lblTraining.text = plTraining.value;
		lblEditTraining.text = plTraining.value;
		// Uses the committed indexes, not appConfig.user, to rebuild the tank and AMV labels with
		// the new units.
		lblTank.text = tankValues[currentTankValue] + " " + dialogLitre;
		lblAMV.text = currentAMV + " " + dialogLitre + "/ " + dialogMinute;
		if (currentOrganisation > 0 && currentTraining >= 0) {
			if(organisations.organisations[currentOrganisation-1].certifications[currentTraining].maxDepth == 0)
			{
				lblMaxDepth.text = dialogNoLimit;
				lblEditMaxDepth.text = dialogNoLimit;
			}
			else
			{
				lblMaxDepth.text = organisations.organisations[currentOrganisation-1].certifications[currentTraining].maxDepth + " " + dialogMetre;
				lblEditMaxDepth.text = organisations.organisations[currentOrganisation-1].certifications[currentTraining].maxDepth + " " + dialogMetre;
			}
		} 
		if(appConfig.userRole == AppConfig.LoginStatus.USER) {
			lblBtnEditRegister.text = dialogEdit;
		} else if(appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE) {
			lblBtnEditRegister.text = dialogOnlineMode;
		} else if(appConfig.userRole == AppConfig.LoginStatus.GUEST){
			lblBtnEditRegister.text = dialogRegister;
		}
		languageChange = false;
	}
	

	/// <summary>
	/// Success callback of EditUserRequest. It commits the edit values, copies the edit labels into
	/// the normal labels, recomputes the indexes, raises both events, then persists with SaveUser.
	/// </summary>
	private void OnEditSaveSuccess(AppConfig.User user)
	{
		currentTankValue = editCurrentTankValue;
		currentAMV = editCurrentAMV;
		lblUsername.text = lblEditUsername.value;
		lblOrganisation.text = plOrganisation.value;
		lblTraining.text = plTraining.value;
		lblMaxDepth.text = lblEditMaxDepth.text;
		checkbox_normal.value = checkbox_edit.value;
		lblTank.text = lblEditTank.text + " " + dialogLitre;
		lblAMV.text = lblEditAMV.text + " " + dialogLitre + "/ " + dialogMinute;
		SetCurrentOrganisation();
		SetCurrentTraining();
		string abbreviation = string.Empty;
		// Bounds check before indexing. For example, currentOrganisation 2 with currentTraining 1
		// reads organisations[1].certifications[1].abbreviation.
		if (currentOrganisation > 0 && currentOrganisation <= organisations.organisations.Count && currentTraining >= 0 && currentTraining < organisations.organisations[currentOrganisation-1].certifications.Count) {
			abbreviation = organisations.organisations[currentOrganisation-1].certifications[currentTraining].abbreviation;
		}
		OnNewProfileValues(lblEditUsername.value, currentAMV, (currentTankValue >= 0 && currentTankValue < tankValues.Count) ? tankValues[currentTankValue] : string.Empty, abbreviation);
		OnProfileEdit(user);
		appConfig.SaveUser();
	}

	/// <summary>
	/// Reloads the stored user to discard the values OnEditSaveClick wrote before the request. A
	/// negative code is treated as a connection failure and gets its message only after an edit
	/// click. Show is called in every case, then the popups are restored from the reloaded user.
	/// </summary>
	private void OnEditSaveError(int errorCode, string error)
	{
		appConfig.LoadUser();
		if(errorCode <= -1){
			if(editClicked) {
				editClicked = false;
				PopUpManager.popUpType = PopUpManager.PopUpType.NoConnection;
				popUpAlertText.text = dialogNoConnection + dialogEditSaveError;
			}
		}else{
			PopUpManager.popUpType = PopUpManager.PopUpType.EditSaveError;
			popUpAlertText.text = dialogEditSaveError;
		}
		goPopUpAlert.GetComponent<PopUpManager>().Show();
		plOrganisation.value = appConfig.user.organization;
		plTraining.value = appConfig.user.certificate;
		SetCurrentOrganisation();
		SetCurrentTraining();
		SetTrainingValues();
	}

	/// <summary>
	/// A real certification may return 0, which the labels show as no limit. With no organisation
	/// it returns maxDepthNoLicense.
	/// </summary>
	public int GetCurrentMaxDepth() {
		if (currentOrganisation > 0) {
			return organisations.organisations[currentOrganisation-1].certifications[currentTraining].maxDepth;
		}
		return maxDepthNoLicense;
	}

	public string GetCurrentAbbreviation() {
		if (currentOrganisation > 0) {
			return organisations.organisations[currentOrganisation-1].certifications[currentTraining].abbreviation;
		}
		return string.Empty;
	}

	/// <summary>
	/// Converts the tank label to litres through TANK_VALUES, so "8+8" gives 16.
	/// </summary>
	public void GetCurrentAMVandTank(out int amv, out int tankValue) {
		amv = currentAMV;
		tankValue = TANK_VALUES[tankValues[currentTankValue]];
	}

	/// <summary>
	/// Passes OnRemoveSuccess and OnRemoveError to the request as its result callbacks.
	/// </summary>
	public void OnDeviceRemove() {
		FlurryEvents.UserClicked("RemoveDevice");
		appConfig.HttpRemoveDeviceRequest(appConfig.user, OnRemoveSuccess, OnRemoveError);
	}

	/// <summary>
	/// For each licensed reef, deletes the licence file, then the medium-res, high-res and image
	/// bundles where they exist, and finally logs out.
	/// </summary>
	public void OnRemoveSuccess() {
		foreach (string reefId in appConfig.user.license.reefs) {
			string path = AppConfig.GetReefLicencePath(reefId);
			if (File.Exists(path)) {
				File.Delete (path);
			}
		}
		string path2 = string.Empty;
		foreach (string reefId in appConfig.user.license.reefs) {
			path2 = ReefConfig.GetDownloadedReefBundlePath(ReefBundle.ReefBundleTypes.MediumResReefBundle, reefId);
			if (File.Exists(path2)) {
				File.Delete (path2);
			}

			path2 = ReefConfig.GetDownloadedReefBundlePath(ReefBundle.ReefBundleTypes.HighResReefBundle, reefId);
			if (File.Exists(path2)) {
				File.Delete (path2);
			}

			path2 = ReefConfig.GetDownloadedReefBundlePath(ReefBundle.ReefBundleTypes.ImageBundle, reefId);
			if (File.Exists(path2)) {
				File.Delete (path2);
			}
		}
		OnLogoutClick();
	}

	public void OnRemoveError(int errorCode, string error) {
		if (Debug.isDebugBuild) {
			Debug.LogError(error);
		}
		// A negative code means no connection, so the connection message is put before the removal
		// error.
		if(errorCode <= -1){
			PopUpManager.popUpType = PopUpManager.PopUpType.NoConnection;
			popUpAlertText.text = dialogNoConnection + dialogRemoveError;
		} else{
			PopUpManager.popUpType = PopUpManager.PopUpType.Default;
			popUpAlertText.text = dialogRemoveError;
		}
		goPopUpAlert.GetComponent<PopUpManager>().Show();
	}

	/// <summary>
	/// Works like a radio selection: it hides the mark on the previous avatar, shows it on the
	/// clicked one, and copies its name and sprite to the preview. appConfig.user is unchanged
	/// until OnProfileImageSaveClick.
	/// </summary>
	public void OnProfileImageClick(GameObject go)
	{
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		FlurryEvents.UserClicked("ProfileScreen_ProfileImage");
		if (goCurrentProfileImage != null)
			goCurrentProfileImage.transform.GetChild(0).gameObject.SetActive(false);
		goCurrentProfileImage = go;
		goCurrentProfileImage.transform.GetChild(0).gameObject.SetActive(true);
		goProfileImage.name = go.name;
		goProfileImage.GetComponent<UISprite>().spriteName = go.GetComponent<UISprite>().spriteName;
	}
	
	/// <summary>
	/// Swaps the edit container for the avatar chooser and its save button.
	/// </summary>
	public void OnEditImageClick(){
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		FlurryEvents.UserClicked("ProfileScreen_EditImage");
		goAvatarContainer.SetActive(true);
		goBtnSaveImage.SetActive(true);
		goEditContainer.SetActive(false);
	}

	/// <summary>
	/// Stores the chosen sprite name in the user, notifies listeners, and returns to the edit
	/// container.
	/// </summary>
	public void OnProfileImageSaveClick(){
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		FlurryEvents.UserClicked("ProfileScreen_ImageSave");
		appConfig.user.profileImage = goProfileImage.GetComponent<UISprite>().spriteName;
		OnNewProfileImage(goProfileImage.GetComponent<UISprite>());
		goEditContainer.SetActive(true);
		goAvatarContainer.SetActive(false);
		goBtnSaveImage.SetActive(false);
	}
	
	/// <summary>
	/// editClicked is set for every role. A full user gets the committed values copied into the
	/// edit fields and the popups re-read from the stored user, so an unsaved earlier change is not
	/// shown. Offline users are asked to switch online, and guests are sent to registration and
	/// logged out.
	/// </summary>
	public void OnEditClick(){
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		editClicked = true;
		if (appConfig.userRole == AppConfig.LoginStatus.USER) {
			editCurrentAMV = currentAMV;
			editCurrentTankValue = currentTankValue;
			lblEditUsername.value = lblUsername.text;
			plOrganisation.value = appConfig.user.organization;
			plTraining.value = appConfig.user.certificate;
			SetCurrentOrganisation();
			SetCurrentTraining();
			SetTrainingValues();
			lblEditMaxDepth.text = lblMaxDepth.text;
			checkbox_edit.value = checkbox_normal.value;
			lblEditTank.text = tankValues[currentTankValue];
			lblEditAMV.text = currentAMV.ToString();
			goEditContainer.SetActive(true);
			goNormalContainer.SetActive(false);	
		} else if (appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE) {
			PopUpManager.popUpType = PopUpManager.PopUpType.SwitchOnline;
			popUpQuestionText.text = dialogSwitchOnline;
			goPopUpQuestion.GetComponent<PopUpManager>().Show();
		} else if (appConfig.userRole == AppConfig.LoginStatus.GUEST) {
			PopUpManager.tryOnlineMode = false;
			// Outside the menu scene the app controller is told the state has finished. In the
			// menu scene the register screen replaces this one.
			if (Application.loadedLevel != (int) AppController.LevelIDs.MENU) {
				GameObject.Find("App Controller").GetComponent<AppController>().SendMessage("AppStateHasFinished", "Finished");
			} else {
				goLoginRegisterBackground.SetActive(true);
				goRegisterScreen.SetActive(true);
				goBottomBar.SetActive(false);
				goLicenseManager.SetActive(false);
				goSettings.SetActive(false);
				transform.GetChild(0).gameObject.SetActive(false);
			}
			OnLogout();
		}
	}
	
	/// <summary>
	/// Writes the edit values into appConfig.user before the request, so the user already holds
	/// them while it runs. The normal container returns at once, but its labels change only in
	/// OnEditSaveSuccess.
	/// </summary>
	public void OnEditSaveClick(){
		FlurryEvents.UserClicked("EditSave");
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		appConfig.user.nickName = lblEditUsername.value;
		appConfig.user.organization = plOrganisation.value;
		appConfig.user.certificate = plTraining.value;
		appConfig.user.tank = lblEditTank.text;
		appConfig.user.amv = lblEditAMV.text;
		appConfig.EditUserRequest(appConfig.user, OnEditSaveSuccess, OnEditSaveError);
		goNormalContainer.SetActive(true);
		goEditContainer.SetActive(false);
	}
	
	/// <summary>
	/// Restores the popups from the stored user. The edit* counters are left as they are, since
	/// OnEditClick copies them again next time.
	/// </summary>
	public void OnEditCancelClick(){
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		FlurryEvents.UserClicked("EditCancel");
		plOrganisation.value = appConfig.user.organization;
		plTraining.value = appConfig.user.certificate;
		SetCurrentOrganisation();
		SetCurrentTraining();
		SetTrainingValues();
		goNormalContainer.SetActive(true);
		goEditContainer.SetActive(false);
	}

	/// <summary>
	/// Logs out through AppConfig first, then either signals the app controller outside the menu
	/// scene or shows the login screen, and finally raises OnLogout.
	/// </summary>
	public void OnLogoutClick(){
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		appConfig.Logout();
		PopUpManager.tryOnlineMode = false;
		if (Application.loadedLevel != (int) AppController.LevelIDs.MENU) {
			GameObject.Find("App Controller").GetComponent<AppController>().SendMessage("AppStateHasFinished", "Finished");
		} else {
			goLoginRegisterBackground.SetActive(true);
			goLoginScreen.SetActive(true);
			goBottomBar.SetActive(false);
			goLicenseManager.SetActive(false);
			goSettings.SetActive(false);
			transform.GetChild(0).gameObject.SetActive(false);
		}
		OnLogout();
	}

	/// <summary>
	/// Only sets up the question popup, with RemoveDevice for full users and OfflineRequest for
	/// offline users; guests get nothing. No request is sent here.
	/// </summary>
	public void OnRemoveDeviceClick() {
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		if(appConfig.userRole == AppConfig.LoginStatus.USER) {
			PopUpManager.popUpType = PopUpManager.PopUpType.RemoveDevice;
			if (Debug.isDebugBuild) {
				Debug.Log(dialogRemoveDevice);
			}
			popUpQuestionText.text = dialogRemoveDevice;
			goPopUpQuestion.GetComponent<PopUpManager>().Show();
		} else if(appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE){
			PopUpManager.popUpType = PopUpManager.PopUpType.OfflineRequest;
			popUpQuestionText.text = dialogOfflineRequest;
			goPopUpQuestion.GetComponent<PopUpManager>().Show();
		}
	}
	
	/// <summary>
	/// Increments and then clamps, and the label changes only inside the range. For example, with 6
	/// tanks, index 5 goes to 6 and is clamped back to 5 with the label unchanged.
	/// </summary>
	public void OnAddTankClick(){
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		editCurrentTankValue++;
		if(editCurrentTankValue > tankValues.Count-1){
			editCurrentTankValue = tankValues.Count-1;
		} else
			lblEditTank.text = tankValues[editCurrentTankValue];
	}
	
	public void OnRemoveTankClick(){
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		editCurrentTankValue--;
		if(editCurrentTankValue < 0){
			editCurrentTankValue = 0;
		} else
			lblEditTank.text = tankValues[editCurrentTankValue];
	}
	
	/// <summary>
	/// For example, 25 goes to 26 and is clamped back to maxAMV, so the label stays "25".
	/// </summary>
	public void OnAddAMVClick(){
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		editCurrentAMV++;
		if(editCurrentAMV > maxAMV){
			editCurrentAMV = maxAMV;
		} else
			lblEditAMV.text = editCurrentAMV.ToString();
	}
	
	public void OnRemoveAMVClick(){
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		editCurrentAMV--;
		if(editCurrentAMV < minAMV){
			// The literal 6 equals minAMV, so the lower bound matches the check above.
			editCurrentAMV = 6;
		} else
			lblEditAMV.text = editCurrentAMV.ToString();
	}
	
	/// <summary>
	/// Reverses onOpenProfileScreen by hiding the content and restoring the header, then tells
	/// Settings to close.
	/// </summary>
	public void OnCloseClick(){
		if (Debug.isDebugBuild) {
			Debug.Log(this.GetType().Name + " - " + MethodInfo.GetCurrentMethod());
		}
		m_profileInfoScreenContainer.SetActive (false);
		onEnableHeader ();
		m_settings.OnCloseSettings ();
	}

	public void onOpenProfileScreen(){
		onDisableHeader ();
		m_profileInfoScreenContainer.SetActive (true);
	}


	/// <summary>
	/// The profile container is toggled only in the menu scene; btn_mm is toggled in every scene.
	/// </summary>
	public void onDisableHeader(){
		if (Application.loadedLevel == (int) AppController.LevelIDs.MENU) {
			m_profileContainer_LoggedIn_Or_Guest.SetActive(false);
		}

		m_btn_mm.SetActive(false);
	}

	public void onEnableHeader(){
		if (Application.loadedLevel == (int) AppController.LevelIDs.MENU) {
			m_profileContainer_LoggedIn_Or_Guest.SetActive(true);
		}

		m_btn_mm.SetActive(true);
	}

}
