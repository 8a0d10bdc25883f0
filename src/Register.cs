/*
 * Runs a registration form: input callbacks show or hide placeholder objects and re-run
 * validation, and validation enables or disables the apply button. Clicking the enabled button
 * sends a registration request through AppConfig and shows a notice until one of two callbacks
 * returns. OnInput and OnInputDeselect always call CheckInput and then ActivateRegisterButton, so
 * registerActive follows the latest field state and the terms checkbox. On success the form is
 * reset, the login screen opens with the email filled in, and static listeners are notified. On
 * error the form comes back with a message chosen by error code. Vouchers are kept in PlayerPrefs
 * under a key per email.
 */
using UnityEngine;
 
public class Register : MonoBehaviour {
	public GameObject appConfigObject;
	public GameObject goBottomBar;
	public GameObject goRegisterScreen;
	public GameObject goLoginScreen;
	public GameObject goScreenBackground;
	public GameObject goPopUpNoConnection;
	public GameObject goPopUpHint;
	public GameObject goPopUpRegisterFailure;
	public GameObject goUserNamePH;
	public GameObject goPasswordPH;
	public GameObject goPasswordRepeatPH;
	public GameObject goEMailPH;
	public GameObject goRegisterNotice;
	public GameObject goVoucherPlaceholder;
	public UILabel lblLoginEmail;
	public UIInput lblLoginEmailInput;
	public GameObject goApply;
	public GameObject goApplyLbl;
	public UILabel lblUsername;	
	public UILabel lblInputUsername;
	public UILabel lblInputEMail;
	public UIInput inputInputEmail;
	public UIInput inputInputUsername;
	public UIInput lblInputVoucher;
		
	public UILabel errorMessage;
	public UILabel popUpHintText;
	public UIInput lblInputPassword;
	public UIInput lblInputPasswordRepeat;
	public UIToggle checkbox;
	/// <summary>
	/// These dialog texts are not assigned in this class. They are used as popup and error text on
	/// success and on error code 342.
	/// </summary>
	public static string dialogRegisterSuccess;
	public static string dialogUsernameFailure;
	public static string dialogEMailFailure;
	public delegate void OnRegisterListener();
	/// <summary>
	/// Static multicast delegate shared by every Register instance. OnRegister invokes it after a
	/// successful registration.
	/// </summary>
	public static OnRegisterListener _onRegister;
		
	private AppConfig appConfig;
	/// <summary>
	/// Gates OnRegisterClick. Only ActivateRegisterButton sets it.
	/// </summary>
	private bool registerActive = false;
	/// <summary>
	/// Caches the last CheckInput result so ActivateRegisterButton can combine it with the
	/// checkbox.
	/// </summary>
	private bool correctInput = false;
	/// <summary>
	/// These strings are colour keys handed to GUIConfig.GetColourValue or SetObjectsColour, not
	/// colour values themselves.
	/// </summary>
	private string normalColour = "buttonBlueNormal";
	private string hoverTouchColour = "buttonBlueHover";
	private string deactivatedColour = "headerBackground";
	private string labelColour = "textBox";
	private string labelDeactivatedColour = "labelDeactivated";

	
	public static void AddOnRegisterListener (OnRegisterListener listener) {
		_onRegister += listener;
	}
	public static void RemoveOnRegisterListener (OnRegisterListener listener) {
		_onRegister -= listener;
	}
	/// <summary>
	/// The null check is needed because invoking a delegate with no subscribers throws a
	/// NullReferenceException.
	/// </summary>
	public void OnRegister(){
		if(_onRegister != null){
			_onRegister();
		}
	}
	private void Awake(){
		// The scene must contain an object named "App Config", otherwise Find returns null and
		// this line throws.
		appConfigObject = GameObject.Find("App Config").gameObject;
		appConfig = appConfigObject.GetComponent<AppConfig>();
	}
	public enum ConnectionCaller {
		INVALID = 0,
		REGISTER
	}

	public void OnRegisterClick(){
		Debug.Log(this.GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
		// Hides any no-connection popup left from an earlier attempt, even when the button is
		// inactive.
		goPopUpNoConnection.SetActive(false);
		
		if(registerActive){
			string username = inputInputUsername.value;
			string email = inputInputEmail.value;
			// The request receives the output of AppConfig.EncryptPassword, not the raw field
			// text.
			string password = AppConfig.EncryptPassword(lblInputPassword.value);
			

			// The form is hidden and the notice shown before the request. OnRegisterSuccess and
			// OnRegisterError each hide the notice again.
			goRegisterScreen.SetActive(false);
			goRegisterNotice.SetActive(true);
			
			// The voucher is stored before the outcome is known, so it stays saved even if
			// registration fails.
			saveVoucher(email,lblInputVoucher.value);
			appConfig.HttpRegistrationRequest(username, email, password,new AppConfig.OnUserRegisterSuccessListener(OnRegisterSuccess),new AppConfig.OnUserError(OnRegisterError));
		}		
	}
	public static void saveVoucher(string email, string voucher){
		// The key is a fixed prefix plus the email, so each address has its own slot and saving
		// twice for one address overwrites it. getVoucher and clearVoucher build the same key.
		PlayerPrefs.SetString("VOUCHER_FROM_REGISTRATION_____"+email, voucher);
	}
	public static string getVoucher(string email){
		// When the key is absent, PlayerPrefs.GetString returns an empty string.
		return PlayerPrefs.GetString("VOUCHER_FROM_REGISTRATION_____"+email);
	}
	public static void clearVoucher(string email){
		PlayerPrefs.DeleteKey("VOUCHER_FROM_REGISTRATION_____"+email);
	}
	/// <summary>
	/// Resets the form and switches to login after the server accepts the registration. Stored
	/// auto-login data is removed, static listeners are notified, and analytics events are sent, in
	/// that order.
	/// </summary>
	public void OnRegisterSuccess(){
		goRegisterNotice.SetActive(false);
		PopUpManager.popUpType = PopUpManager.PopUpType.Default;
		popUpHintText.text = dialogRegisterSuccess;
		goPopUpHint.GetComponent<PopUpManager>().Show();
		goRegisterScreen.SetActive(false);
		goLoginScreen.SetActive(true);
		lblLoginEmail.text = string.Empty;
		// Copies the registered email into the login input before a later line clears the email
		// field; swapping the order would copy an empty string.
		lblLoginEmailInput.value = lblInputEMail.gameObject.transform.parent.GetComponent<UIInput>().value;
		lblInputUsername.gameObject.transform.parent.GetComponent<UIInput>().value = string.Empty;
		lblInputPassword.value = string.Empty;
		lblInputPasswordRepeat.value = string.Empty;
		lblInputEMail.gameObject.transform.parent.GetComponent<UIInput>().value = string.Empty;
		goUserNamePH.SetActive(true);
		goPasswordPH.SetActive(true);
		goPasswordRepeatPH.SetActive(true);
		goEMailPH.SetActive(true);
		goVoucherPlaceholder.SetActive(true);

		AppConfig.DeleteAutoLoginData();
		OnRegister();
		
		FlurryEvents.OnRegister();
		FlurryEvents.SendUnityAnalyticsEvent("RegisterMAC");
	}
	/// <summary>
	/// Switches both password fields between plain and masked display. UpdateLabel redraws them so
	/// the change shows at once.
	/// </summary>
	public void ShowPassword(bool show){
		if(Debug.isDebugBuild){
			Debug.Log("show password register clicked" + show);
		}
		if(show){
			lblInputPassword.inputType = UIInput.InputType.Standard;
			lblInputPasswordRepeat.inputType = UIInput.InputType.Standard;
		}else{
			lblInputPassword.inputType = UIInput.InputType.Password;
			lblInputPasswordRepeat.inputType = UIInput.InputType.Password;
		}	
		lblInputPassword.UpdateLabel();
		lblInputPasswordRepeat.UpdateLabel();	
	}
	public void OnUIInputSubmit(UIInput input){
		input.isSelected = false;
	}	
	/// <summary>
	/// Brings the form back and shows the failure popup, then picks the message by code. A negative
	/// code repositions and shows the no-connection popup, 342 uses the email-failure text, and any
	/// other code uses the generic register error. The last two also mark the email field as
	/// invalid.
	/// </summary>
	public void OnRegisterError(int errorCode , string error){		
		goRegisterNotice.SetActive(false);
		goRegisterScreen.SetActive(true);
		goPopUpRegisterFailure.SetActive(true);
		Debug.LogError ("Error Code: " + errorCode);
		// For example, -1 takes this branch.
		if(errorCode <= -1){
			// The popup's bottom anchor is placed at the y of this widget's second world corner,
			// and its top anchor at that y plus the popup's own height, so the height is kept. For
			// example, a corner y of 300 and a height of 80 give bottom 300 and top 380.
			int len = goPopUpNoConnection.GetComponent<UIWidget>().height;
			
			goPopUpNoConnection.GetComponent<UIWidget>().bottomAnchor.target =base.gameObject.transform;
			goPopUpNoConnection.GetComponent<UIWidget>().bottomAnchor.absolute = (int)base.gameObject.GetComponent<UIWidget>().worldCorners[1].y;
			 
			goPopUpNoConnection.GetComponent<UIWidget>().topAnchor.target =base.gameObject.transform;
			goPopUpNoConnection.GetComponent<UIWidget>().topAnchor.absolute = (int)base.gameObject.GetComponent<UIWidget>().worldCorners[1].y + len;
						
			// Applies the new absolute anchor values before the popup becomes visible.
			goPopUpNoConnection.GetComponent<UIWidget>().ResetAndUpdateAnchors();
			errorMessage.text = ReefLocalization.GetDialog("noConnection");
			goPopUpNoConnection.SetActive(true);
		}else if(errorCode == 342 ){
			errorMessage.text = dialogEMailFailure;
			// Shows child 0 and hides child 1 on the email label, the same marker pattern
			// CheckInput uses for an invalid address.
			lblInputEMail.transform.GetChild(0).gameObject.SetActive(true);
			lblInputEMail.transform.GetChild(1).gameObject.SetActive(false);
		}else{
			errorMessage.text = ReefLocalization.GetDialog("dialogRegisterError");
			lblInputEMail.transform.GetChild(0).gameObject.SetActive(true);
			lblInputEMail.transform.GetChild(1).gameObject.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// Enables the apply button only when the last validation passed and the checkbox is ticked.
	/// The collider is toggled so a disabled button receives no clicks, and the colour keys for
	/// normal, hover and label states are switched together.
	/// </summary>
	public void ActivateRegisterButton(){
		
		if(correctInput && checkbox.value){
			registerActive = true;		
			
			goApply.GetComponent<BoxCollider>().enabled = true;
			goApply.GetComponent<UISprite>().color = GUIConfig.GetColourValue(normalColour);	
			goApply.GetComponent<SwitchObjectsColour>().SetNormalColours(normalColour);
			goApply.GetComponent<SwitchObjectsColour>().SetHoverTouchColours(hoverTouchColour);
			
			// GetColours with a name also stores that name as the component's colour key, so later
			// SetColours calls keep it.
			goApplyLbl.GetComponent<SetObjectsColour>().GetColours(labelColour);
			goApplyLbl.GetComponent<SetObjectsColour>().GetColours(labelColour);
			
		}else{
			registerActive = false;		
			goApply.GetComponent<BoxCollider>().enabled = false;
			goApply.GetComponent<UISprite>().color = GUIConfig.GetColourValue(deactivatedColour);	
			goApply.GetComponent<SwitchObjectsColour>().SetNormalColours(deactivatedColour);
			goApply.GetComponent<SwitchObjectsColour>().SetHoverTouchColours(deactivatedColour);
			
			goApplyLbl.GetComponent<SetObjectsColour>().GetColours(labelDeactivatedColour);
			goApplyLbl.GetComponent<SetObjectsColour>().GetColours(labelDeactivatedColour);
		}
		
			
	}
		
	public void OnAgbClick(){
		if (Debug.isDebugBuild){
			Debug.Log(this.GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
		}
	}
		
	/// <summary>
	/// Records a cancel event and goes back to login. The entered values are left in the fields.
	/// </summary>
	public void OnCancelClick(){
		if (Debug.isDebugBuild){
			Debug.Log(this.GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
		}
		FlurryEvents.SendEvent ("User_Action", "Cancel_Registration", string.Empty, 0);
		goPopUpNoConnection.SetActive(false);
		goLoginScreen.SetActive(true);
		goRegisterScreen.SetActive(false);
	}
		
	/// <summary>
	/// These change handlers show a field's placeholder only while the field is empty.
	/// </summary>
	public void OnChangeUserName(){
		if(inputInputUsername.value == string.Empty){
			goUserNamePH.SetActive(true);
		}else{
			goUserNamePH.SetActive(false);
		}
	}
		
	public void OnChangePassword(){
		if(lblInputPassword.value == string.Empty){
			goPasswordPH.SetActive(true);
		}else{
			goPasswordPH.SetActive(false);
		}
	}
		
	public void OnChangePasswordRepeat(){
		if(lblInputPasswordRepeat.value == string.Empty){
			goPasswordRepeatPH.SetActive(true);
		}else{
			goPasswordRepeatPH.SetActive(false);
		}
	}
	
	public void onChangeVoucher(){
		if(lblInputVoucher.value == string.Empty){//goVoucherPlaceholder
			goVoucherPlaceholder.SetActive(true);
		}else{
			goVoucherPlaceholder.SetActive(false);
		}
	}

	public void OnChangeEmail(){
		if(inputInputEmail.value == string.Empty){
			goEMailPH.SetActive(true);
		}else{
			goEMailPH.SetActive(false);
		}
	}
		
	/// <summary>
	/// Matches the selected label by GameObject name, so these names must equal the scene objects'
	/// names. Each match hides the field's placeholder and its invalid marker.
	/// </summary>
	public void OnInputSelect(UILabel lbl){
		if(lbl.gameObject.name == "lblUserName"){
			goUserNamePH.SetActive(false);
			lblInputUsername.gameObject.transform.GetChild(0).gameObject.SetActive(false);
		}
		if(lbl.gameObject.name == "lblPassword"){
			goPasswordPH.SetActive(false);
			lblInputPassword.gameObject.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
		}
		if(lbl.gameObject.name == "lblPasswordRepeat"){
			goPasswordRepeatPH.SetActive(false);
			lblInputPasswordRepeat.gameObject.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
		}
		if(lbl.gameObject.name == "lblEMail"){
			goEMailPH.SetActive(false);
			lblInputEMail.gameObject.transform.GetChild(0).gameObject.SetActive(false);
		}
		if(lbl.gameObject.name == "lblVoucher"){
			goVoucherPlaceholder.SetActive(false);
			lblInputVoucher.gameObject.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
		}
		
	}
		
	public void OnInput(){
		correctInput = CheckInput();
		ActivateRegisterButton();
	}
		
	/// <summary>
	/// A null label skips the placeholder restore, but validation and the button update still run.
	/// </summary>
	public void OnInputDeselect(UILabel lbl){
		if(lbl != null){
			if(lbl.gameObject.name == "lblUserName" && lbl.text == string.Empty){
				goUserNamePH.SetActive(true);
			}
			if(lbl.gameObject.name == "lblPassword" && lbl.text == string.Empty){
				goPasswordPH.SetActive(true);
			}
			if(lbl.gameObject.name == "lblPasswordRepeat" && lbl.text == string.Empty){
				goPasswordRepeatPH.SetActive(true);
			}
			if(lbl.gameObject.name == "lblEMail" && lbl.text == string.Empty){
				goEMailPH.SetActive(true);
			}
		}	

		correctInput = CheckInput();
		ActivateRegisterButton();
	}
		
	/// <summary>
	/// Every check runs even after one fails, so each field's markers stay current. In each marker
	/// group, child 0 is the invalid mark and child 1 the valid mark. For example, a 7-character
	/// password shows the invalid mark and returns false; 8 matching characters in both fields show
	/// valid marks on both.
	/// </summary>
	public bool CheckInput(){
		bool checkResult = true;
		
		// The username is checked through its label text, not through the input's value.
		if(lblInputUsername.text == string.Empty){
			checkResult = false;
		}
		if(lblInputPasswordRepeat.value == string.Empty){
			checkResult = false;
			lblInputPasswordRepeat.gameObject.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
		}
		
		if(lblInputPassword.value == string.Empty){
			checkResult = false;
			lblInputPassword.gameObject.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
		}else if(lblInputPassword.value.Length < 8){
			lblInputPassword.gameObject.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
			lblInputPassword.gameObject.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
			if(lblInputPasswordRepeat.value != string.Empty){
				lblInputPasswordRepeat.gameObject.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
				lblInputPasswordRepeat.gameObject.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
			}
			checkResult = false;
		}else{
			lblInputPassword.gameObject.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
			lblInputPassword.gameObject.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
		}
		
		// A mismatch marks the repeat field invalid only once it has text. An equal, non-empty
		// password of 8 or more characters marks it valid.
		if(lblInputPassword.value != lblInputPasswordRepeat.value){
			if(lblInputPasswordRepeat.value != string.Empty){
				lblInputPasswordRepeat.gameObject.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
				lblInputPasswordRepeat.gameObject.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
			}
			checkResult = false;
		}else if(lblInputPassword.value != string.Empty && lblInputPasswordRepeat.value != string.Empty && lblInputPassword.value.Length >= 8){
			lblInputPasswordRepeat.gameObject.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
			lblInputPasswordRepeat.gameObject.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
		}	
		
		// Emptiness is read from the label, while format is checked on the input value with
		// AppConfig.ValidateEmail.
		if(lblInputEMail.text == string.Empty){
			checkResult = false;
			lblInputEMail.gameObject.transform.GetChild(1).gameObject.SetActive(false);
		}else if(!AppConfig.ValidateEmail(inputInputEmail.value)){
			lblInputEMail.gameObject.transform.GetChild(0).gameObject.SetActive(true);
			lblInputEMail.gameObject.transform.GetChild(1).gameObject.SetActive(false);
			checkResult = false;
		}else{
			lblInputEMail.gameObject.transform.GetChild(0).gameObject.SetActive(false);
			lblInputEMail.gameObject.transform.GetChild(1).gameObject.SetActive(true);
		}
		return checkResult;		
	}
	
	public void OnEmailSubmit(UIInput input){
		input.isSelected = false;
	}
}
