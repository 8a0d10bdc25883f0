// The account part of level 1: the login screen, the register screen, the profile screen, the header
// and the popups these screens show, wired as the scene author wires them (inspector references,
// EventDelegates on the buttons and inputs). Everything hangs under "UI Root/UIRegionMap".
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Implements the partial hook by handing all the work to the nested builder below.
    /// </summary>
    static partial void BuildAccount()
    {
        AccountScene.Build();
    }

    /// <summary>The builder's own helpers (nested, so their names stay apart from the other parts').</summary>
    static class AccountScene
    {
        /// <summary>
        /// Every object of this part is made under this prefix, so Path() on any of them returns a
        /// string that starts with it.
        /// </summary>
        const string R = "UI Root/UIRegionMap/";

        /// <summary>
        /// Work goes in four steps: make the objects by path, attach the screen components with
        /// their references, wire the EventDelegates, then queue a Late callback for the panels of
        /// the other parts. The lambdas read the locals made in the first step, and the wiring step
        /// needs the components from the second, so the order matters.
        /// </summary>
        public static void Build()
        {
            // ---- objects the screens share
            GameObject background = Hidden(R + "LoginRegisterBackground");

            // ---- popups (each a PopUpManager with its label and buttons)
            GameObject hint = Popup("PopUpHint1Button", "Background", "Title", "Icon");   // label at child 4, as the code reads it outside level 1
            // This Label object is made after all the children Popup creates, ButtonOK among them.
            UILabel hintText = Label(hint, "Label", "");
            GameObject alert = Popup("PopUpAlert", "Background", "Title");
            UILabel alertText = Label(alert, "Label", "");
            GameObject question = Popup("PopUpQuestion", "Background", "Title");
            UILabel questionText = Label(question, "Label", "");
            GameObject releaseNote = Popup("PopUpReleaseNote", "Background", "Title");
            UILabel releaseNoteText = Label(releaseNote, "Label", "");
            releaseNoteText.gameObject.AddComponent<BoxCollider>();
            GameObject guestAccess = Popup("PopUpGuestAccess", "Background", "Title");
            UILabel guestAccessText = Label(guestAccess, "Label", "");
            // Made with Hidden rather than Popup, so it gets no Title, no ButtonOK and no
            // PopUpManager, and it is left out of the popup loop further down.
            GameObject noConnection = Hidden(R + "PopUps/PopUpNoConnection");
            noConnection.AddComponent<UIWidget>().height = 40;
            Label(noConnection, "Label", "");

            // ---- login screen
            GameObject loginRoot = Scenes.Object(R + "LoginScreen");
            // The login container starts switched off; LoginScreen holds it as goLoginScreen, and
            // Register and ProfileInfoScreen hold it too.
            GameObject container = Hidden(R + "LoginScreen/Container");
            GameObject loginNotice = Hidden(R + "LoginScreen/LoginNotice");
            // The notice text starts empty and is set from the localization key.
            Label(loginNotice, "Label", "").gameObject.AddComponent<ReefLocalize>().localizationKey = "dialogLoginNotice";
            // The out label is shared: LoginScreen gets it as lblInputEmail and Register as
            // lblLoginEmail.
            UIInput loginEmail = InputField(R + "LoginScreen/Container/InputEmail", "lblUserName", out UILabel loginEmailLabel);
            // Path builds the full name from the label's parents, so Marker is made as the label's
            // own child, e.g. "UI
            // Root/UIRegionMap/LoginScreen/Container/InputEmail/lblUserName/Marker".
            Hidden(Path(loginEmailLabel) + "/Marker");
            // Placeholders sit directly under the container as siblings of the inputs, not inside
            // them.
            GameObject emailPH = Label(container, "EmailPlaceholder", "E-mail").gameObject;
            UIInput loginPassword = InputField(R + "LoginScreen/Container/InputPassword", "lblPassword", out _);
            loginPassword.inputType = UIInput.InputType.Password;
            GameObject passwordPH = Label(container, "PasswordPlaceholder", "Password").gameObject;
            UIToggle rememberMe = Scenes.Object(R + "LoginScreen/Container/RememberMe").AddComponent<UIToggle>();
            UIToggle showLoginPassword = Scenes.Object(R + "LoginScreen/Container/ShowPassword").AddComponent<UIToggle>();
            // The login button starts unclickable (see ApplyButton); its label object comes back
            // through out.
            GameObject loginApply = ApplyButton(R + "LoginScreen/Container/btn_login", out GameObject loginApplyLbl);
            // The failure popup lives inside the login container and starts hidden; its error
            // label is the LoginScreen's errorMessage.
            GameObject loginFailure = Hidden(R + "LoginScreen/Container/PopUpLoginFailure");
            UILabel loginError = Label(loginFailure, "lbl_errorMessage", "");

            // ---- register screen
            GameObject registerRoot = Scenes.Object(R + "RegisterScreen");
            registerRoot.AddComponent<UIWidget>();
            GameObject containerRegister = Hidden(R + "RegisterScreen/ContainerRegister");
            // Prefix for the register container's children, ending in a slash so names can be
            // appended.
            string reg = R + "RegisterScreen/ContainerRegister/";
            UIInput regName = InputField(reg + "InputUserName", "lblUserName", out UILabel regNameLabel);
            Hidden(Path(regNameLabel) + "/Marker");
            GameObject regNamePH = Label(containerRegister, "UserNamePlaceholder", "Name").gameObject;
            UIInput regEmail = InputField(reg + "InputEMail", "lblEMail", out UILabel regEmailLabel);
            // The e-mail field keeps its Invalid and Valid markers under its label, while the
            // MarkedInput fields keep theirs under a Markers child of the input.
            Hidden(Path(regEmailLabel) + "/Invalid");
            Hidden(Path(regEmailLabel) + "/Valid");
            GameObject regEmailPH = Label(containerRegister, "EMailPlaceholder", "E-mail").gameObject;
            UIInput regPassword = MarkedInput(reg + "InputPassword", "lblPassword");
            GameObject regPasswordPH = Label(containerRegister, "PasswordPlaceholder", "Password").gameObject;
            UIInput regRepeat = MarkedInput(reg + "InputPasswordRepeat", "lblPasswordRepeat");
            GameObject regRepeatPH = Label(containerRegister, "PasswordRepeatPlaceholder", "Repeat password").gameObject;
            UIInput regVoucher = MarkedInput(reg + "InputVoucher", "lblVoucher");
            // Both password fields are masked; the voucher field keeps its default input type.
            regPassword.inputType = regRepeat.inputType = UIInput.InputType.Password;
            GameObject regVoucherPH = Label(containerRegister, "VoucherPlaceholder", "Voucher (optional)").gameObject;
            UIToggle terms = Scenes.Object(reg + "AcceptTerms").AddComponent<UIToggle>();
            UIToggle showRegPassword = Scenes.Object(reg + "ShowPassword").AddComponent<UIToggle>();
            GameObject regApply = ApplyButton(reg + "btn_register", out GameObject regApplyLbl);
            GameObject regFailure = Hidden(reg + "PopUpRegisterFailure");
            UILabel regError = Label(regFailure, "lbl_errorMessage", "");
            // Hidden notice that Register holds as goRegisterNotice.
            GameObject registerNotice = Hidden(R + "RegisterScreen/RegisterNotice");

            // ---- profile screen (child 0 is its container)
            GameObject profileRoot = Scenes.Object(R + "ProfileInfoScreen");
            // Prefix for the profile container's children; it ends in a slash for appending.
            string pc = R + "ProfileInfoScreen/ProfileInfoScreenContainer/";
            // TrimEnd drops the trailing slash, so Hidden gets the container's own path, e.g.
            // ".../ProfileInfoScreen/ProfileInfoScreenContainer", and switches it off.
            Hidden(pc.TrimEnd('/'));
            // Normal view starts active (under a hidden parent); the edit and avatar views start
            // hidden.
            GameObject normal = Scenes.Object(pc + "NormalContainer");
            GameObject edit = Hidden(pc + "EditContainer");
            GameObject avatars = Hidden(pc + "AvatarContainer");
            // Each avatar gets a sprite named after itself and a hidden Selected child; the click
            // loop further down passes each avatar object to OnProfileImageClick.
            foreach (string avatar in new[] { "ico_avatar", "ico_avatar_diver", "ico_avatar_fish" })
            {
                GameObject a = Scenes.Object(pc + "AvatarContainer/" + avatar);
                a.AddComponent<UISprite>().spriteName = avatar;
                Hidden(pc + "AvatarContainer/" + avatar + "/Selected");
            }
            GameObject saveImage = Hidden(pc + "btn_saveImage");
            GameObject profileImage = Scenes.Object(pc + "NormalContainer/ProfileImage");
            // The profile picture starts on the plain "ico_avatar" sprite.
            profileImage.AddComponent<UISprite>().spriteName = "ico_avatar";
            UIPopupList organisations = Scenes.Object(pc + "EditContainer/PopupOrganisation").AddComponent<UIPopupList>();
            UIPopupList trainings = Scenes.Object(pc + "EditContainer/PopupTraining").AddComponent<UIPopupList>();
            // Its label is named "Label"; ProfileInfoScreen takes the UIInput itself as
            // lblEditUsername.
            UIInput editName = InputField(pc + "EditContainer/InputUsername", "Label", out _);
            GameObject removeDevice = Scenes.Object(pc + "NormalContainer/btn_removeDevice");
            // Guest notice starts hidden with a fixed, unlocalized text.
            GameObject removeDeviceGuest = Hidden(pc + "NormalContainer/RemoveDeviceGuest");
            Label(removeDeviceGuest, "Label", "Only registered users can remove this device.");

            // ---- header
            GameObject headerRoot = Scenes.Object(R + "Header");
            GameObject btnMM = Scenes.Object(R + "Header/btn_mm");
            GameObject guestContainer = Hidden(R + "Header/ProfileContainer_Guest");
            GameObject userContainer = Hidden(R + "Header/ProfileContainer_LoggedIn");
            GameObject amvTank = Hidden(R + "Header/AmvTankContainer");
            GameObject offline = Hidden(R + "Header/OfflineMode");
            Label(offline, "Label", "offline");
            // This one nickname label is shared by LoginScreen (lblUserName), Register
            // (lblUsername) and Header (username).
            UILabel nickname = Label(headerRoot, "lbl_nickname", "");
            UILabel abbreviation = Label(headerRoot, "lbl_abbreviation", "");
            UISprite headerImage = Scenes.Object(R + "Header/ProfileImage").AddComponent<UISprite>();
            UILabel credits = Label(userContainer, "lbl_credits", "");
            // The credits label sits in the logged-in container and carries SetReefCount.
            credits.gameObject.AddComponent<SetReefCount>();
            // The guest container's label is localized with the key "register" and starts with
            // empty text.
            Label(guestContainer, "Label", "").gameObject.AddComponent<ReefLocalize>().localizationKey = "register";

            // ---- components with their inspector references
            LoginScreen login = Add<LoginScreen>(loginRoot, c =>
            {
                c.goLoginNotice = loginNotice; c.goLoginScreen = container; c.goScreenBackground = background;
                // Reads child 0, which is the container made by the Hidden call on the trimmed pc
                // path, the first child made under profileRoot here.
                c.goProfileInfoScreenContainer = profileRoot.transform.GetChild(0).gameObject;
                c.goPopUpHint = hint; c.goPopUpReleaseNote = releaseNote; c.goPopUpAlert = alert; c.goPopUpQuestion = question;
                c.goPopUpLoginFailure = loginFailure; c.goPopUpNoConnection = noConnection; c.goPopUpGuestAccess = guestAccess;
                c.goUserNamePH = emailPH; c.goPasswordPH = passwordPH; c.checkbox = rememberMe;
                // lblInputPassword takes the password UIInput, not a label.
                c.lblUserName = nickname; c.lblInputEmail = loginEmailLabel; c.lblInputPassword = loginPassword;
                c.errorMessage = loginError; c.popUpHintText = hintText; c.popUpReleaseNoteText = releaseNoteText;
                c.popUpAlertText = alertText; c.popUpQuestionText = questionText; c.popUpGuestAccess = guestAccessText;
                c.inputInputEmail = loginEmail; c.goApply = loginApply; c.goApplyLbl = loginApplyLbl;
            });
            container.AddComponent<LoginScreenContainer>();

            Register register = Add<Register>(registerRoot, c =>
            {
                c.goRegisterScreen = containerRegister; c.goLoginScreen = container; c.goScreenBackground = background;
                c.goPopUpNoConnection = noConnection; c.goPopUpHint = hint; c.goPopUpRegisterFailure = regFailure;
                c.goUserNamePH = regNamePH; c.goPasswordPH = regPasswordPH; c.goPasswordRepeatPH = regRepeatPH;
                c.goEMailPH = regEmailPH; c.goRegisterNotice = registerNotice; c.goVoucherPlaceholder = regVoucherPH;
                // Register also holds the login screen's e-mail label and input.
                c.lblLoginEmail = loginEmailLabel; c.lblLoginEmailInput = loginEmail; c.goApply = regApply; c.goApplyLbl = regApplyLbl;
                c.lblUsername = nickname; c.lblInputUsername = regNameLabel; c.lblInputEMail = regEmailLabel;
                // lblInputVoucher takes the voucher UIInput.
                c.inputInputEmail = regEmail; c.inputInputUsername = regName; c.lblInputVoucher = regVoucher;
                c.errorMessage = regError; c.popUpHintText = hintText; c.lblInputPassword = regPassword;
                c.lblInputPasswordRepeat = regRepeat; c.checkbox = terms;
            });
            containerRegister.AddComponent<RegistrationScreenContainer>();

            UILabel lblEditName = Label(edit, "lbl_editUsername", "");
            ProfileInfoScreen profile = Add<ProfileInfoScreen>(profileRoot, c =>
            {
                c.goProfileImage = profileImage; c.goBtnSaveImage = saveImage; c.goAvatarContainer = avatars;
                c.goNormalContainer = normal; c.goEditContainer = edit; c.goLoginRegisterBackground = background;
                c.goLoginScreen = container; c.goRegisterScreen = containerRegister;
                c.goPopUpAlert = alert; c.goPopUpQuestion = question; c.popUpAlertText = alertText; c.popUpQuestionText = questionText;
                c.lblUsername = Label(normal, "lbl_username", ""); c.lblOrganisation = Label(normal, "lbl_organisation", "");
                c.lblTraining = Label(normal, "lbl_training", ""); c.lblMaxDepth = Label(normal, "lbl_maxDepth", "");
                c.lblTank = Label(normal, "lbl_tank", ""); c.lblAMV = Label(normal, "lbl_amv", "");
                c.lblEditUsername = editName; c.plOrganisation = organisations; c.plTraining = trainings;
                // The two popup lists each get a child named "Label" as their shown text.
                c.lblEditOrganisation = Label(organisations.gameObject, "Label", ""); c.lblEditTraining = Label(trainings.gameObject, "Label", "");
                c.lblEditMaxDepth = Label(edit, "lbl_maxDepth", ""); c.lblEditTank = Label(edit, "lbl_tank", "");
                c.lblEditAMV = Label(edit, "lbl_amv", "");
                // Two separate Checkbox toggles, one in the normal view and one in the edit view.
                c.checkbox_normal = Scenes.Object(pc + "NormalContainer/Checkbox").AddComponent<UIToggle>();
                c.checkbox_edit = Scenes.Object(pc + "EditContainer/Checkbox").AddComponent<UIToggle>();
                c.goRemoveDevice = removeDevice; c.goRemoveDeviceGuest = removeDeviceGuest;
            });

            Header header = Add<Header>(headerRoot, c =>
            {
                c.containerProfile = userContainer; c.m_profileContainer_guest = guestContainer; c.containerAmvTank = amvTank;
                // Of the menu button's two states, N starts shown and H starts hidden.
                c.btn_mm_N = Scenes.Object(R + "Header/btn_mm/btn_mm_N"); c.btn_mm_H = Hidden(R + "Header/btn_mm/btn_mm_H");
                c.offlineMode = offline; c.reefCount = credits; c.username = nickname; c.abbreviation = abbreviation;
                c.amvCount = Label(amvTank, "lbl_amv", ""); c.tankCount = Label(amvTank, "lbl_tank", ""); c.profileImage = headerImage;
            });
            headerRoot.AddComponent<HeaderMenu_UI_Behaviour>();
            // The search box (the map part's "UI Root/Search") hides while the login or register screen shows.
            Scenes.Object("UI Root/Search").AddComponent<AutoCompleteSearch_UI_Behaviour>();

            // ---- buttons, inputs and toggles (EventDelegates as the scene wires them)
            OnChange(loginEmail.onChange, login, "OnChangeEmail", login, "WhileInput");
            OnChange(loginPassword.onChange, login, "OnChangePassword");
            // The password UIInput itself is passed as the handler's first argument.
            Delegate(loginPassword.onSubmit, login, "OnPasswordSubmit", loginPassword);
            // Field passes the toggle's "value" member as the argument rather than a fixed object.
            Delegate(showLoginPassword.onChange, login, "ShowPassword", Field(showLoginPassword, "value"));
            OnClick(loginApply, login, "OnLoginLoginClick");
            OnClick(Scenes.Object(R + "LoginScreen/Container/btn_guest"), login, "OnGuestLoginClick");
            OnClick(Scenes.Object(R + "LoginScreen/Container/btn_register"), login, "showRegisterScreen");
            OnClick(Scenes.Object(R + "LoginScreen/Container/btn_forgotPassword"), login, "OnForgotPassword");

            // Each register field runs its own check first and then the shared OnInput; the
            // voucher field runs only its own handler.
            OnChange(regName.onChange, register, "OnChangeUserName", register, "OnInput");
            OnChange(regEmail.onChange, register, "OnChangeEmail", register, "OnInput");
            OnChange(regPassword.onChange, register, "OnChangePassword", register, "OnInput");
            OnChange(regRepeat.onChange, register, "OnChangePasswordRepeat", register, "OnInput");
            OnChange(regVoucher.onChange, register, "onChangeVoucher");
            // The terms toggle only runs the shared OnInput.
            OnChange(terms.onChange, register, "OnInput");
            Delegate(showRegPassword.onChange, register, "ShowPassword", Field(showRegPassword, "value"));
            // Every register field passes itself to the shared submit handler.
            foreach (UIInput input in new[] { regName, regEmail, regPassword, regRepeat, regVoucher })
                Delegate(input.onSubmit, register, "OnUIInputSubmit", input);
            OnClick(regApply, register, "OnRegisterClick");
            OnClick(Scenes.Object(reg + "btn_cancel"), register, "OnCancelClick");
            OnClick(Scenes.Object(reg + "btn_terms"), register, "OnAgbClick");

            OnChange(organisations.onChange, profile, "OnOrganisationValueChange");
            OnChange(trainings.onChange, profile, "OnTrainingValueChange");
            OnClick(Scenes.Object(pc + "NormalContainer/btn_edit"), profile, "OnEditClick");
            // Set after the lambda because btn_edit's label is made here; btn_edit already has its
            // UIButton from the line above.
            profile.lblBtnEditRegister = Label(Scenes.Object(pc + "NormalContainer/btn_edit"), "Label", "");
            GameObject logout = Scenes.Object(pc + "NormalContainer/btn_logout");
            OnClick(logout, profile, "OnLogoutClick");
            // The logout button carries its own UILabel and localization on the button object
            // itself.
            logout.AddComponent<UILabel>();
            logout.AddComponent<ReefLocalize>().localizationKey = "logOut";
            logout.AddComponent<ProfileScreenLogoutGuestBehaviour>();
            OnClick(removeDevice, profile, "OnRemoveDeviceClick");
            OnClick(Scenes.Object(pc + "btn_close"), profile, "OnCloseClick");
            OnClick(Scenes.Object(pc + "NormalContainer/btn_editImage"), profile, "OnEditImageClick");
            // Only the direct children of the avatar container are visited, so the Selected
            // objects one level deeper get no click.
            foreach (Transform a in avatars.transform) OnClick(a.gameObject, profile, "OnProfileImageClick", a.gameObject);
            OnClick(saveImage, profile, "OnProfileImageSaveClick");
            OnClick(Scenes.Object(pc + "EditContainer/btn_save"), profile, "OnEditSaveClick");
            OnClick(Scenes.Object(pc + "EditContainer/btn_cancel"), profile, "OnEditCancelClick");
            OnClick(Scenes.Object(pc + "EditContainer/btn_tankMinus"), profile, "OnRemoveTankClick");
            OnClick(Scenes.Object(pc + "EditContainer/btn_tankPlus"), profile, "OnAddTankClick");
            OnClick(Scenes.Object(pc + "EditContainer/btn_amvMinus"), profile, "OnRemoveAMVClick");
            OnClick(Scenes.Object(pc + "EditContainer/btn_amvPlus"), profile, "OnAddAMVClick");

            // Both header containers open the profile screen; OnClick gives them a BoxCollider
            // since they have none.
            OnClick(guestContainer, profile, "onOpenProfileScreen");
            OnClick(userContainer, profile, "onOpenProfileScreen");
            OnClick(Scenes.Object(R + "Header/ProfileContainer_LoggedIn/btn_shop"), header, "OnPaymentButtonClick");

            // ShowRegister sits on the guest access popup and gets the two screens and the popup
            // it controls.
            ShowRegister showRegister = guestAccess.AddComponent<ShowRegister>();
            showRegister.goRegisterScreen = containerRegister; showRegister.goLoginScreen = container; showRegister.goPopUp = guestAccess;
            OnClick(Scenes.Object(R + "PopUps/PopUpGuestAccess/ButtonRegister"), showRegister, "OnRegisterClick");

            // noConnection is not in this list, so it gets no PopUpManager and no buttons.
            foreach (GameObject popup in new[] { hint, alert, question, releaseNote, guestAccess })
            {
                // Every manager gets the same shared references to all popups and their titles.
                PopUpManager manager = Add<PopUpManager>(popup, c =>
                {
                    c.goPopUpHint = hint; c.goPopUpAlert = alert; c.goPopUpQuestion = question;
                    c.popUpHintText = hintText; c.popUpAlertText = alertText; c.popUpQuestionText = questionText;
                    c.goLoginRegisterBackground = background; c.goRegisterScreen = containerRegister;
                    c.goPopUpHint1Title = Title(hint); c.goPopUpAlertTitle = Title(alert); c.goPopUpQuestionTitle = Title(question);
                    c.goPopUpReleaseNoteTitle = Title(releaseNote);
                });
                // Wires the ButtonOK that Popup made for every popup except PopUpQuestion.
                if (popup != question) OnClick(Scenes.Object(Path(popup) + "/ButtonOK"), manager, "OnLaterOKClick");
                // Only question and releaseNote get a ButtonCancel: on question it runs
                // OnLaterOKClick, on the release note it runs Hide.
                if (popup == question || popup == releaseNote)
                {
                    manager.buttonCancel = Scenes.Object(Path(popup) + "/ButtonCancel");
                    OnClick(manager.buttonCancel, manager, popup == question ? "OnLaterOKClick" : "Hide");
                }
                if (popup == question)
                {
                    // The Yes label is a child of ButtonYes; its parent, ButtonYes, gets the
                    // sprite and the OnYesClick handler.
                    manager.popUpYesButton = Label(Scenes.Object(Path(popup) + "/ButtonYes"), "Label", "Yes");
                    manager.popUpYesButton.transform.parent.gameObject.AddComponent<UISprite>();
                    OnClick(manager.popUpYesButton.transform.parent.gameObject, manager, "OnYesClick");
                }
            }

            // References to panels of the other parts, which are built after this one.
            Late(() =>
            {
                // Each lookup searches the pending roots and gives null when nothing matches;
                // PendingWith returns the object of the first LicenseManager found.
                GameObject bottomBar = Pending("BottomBar"), licences = PendingWith<LicenseManager>();
                GameObject payment = Pending("PaymentScreenPanel"), back = Pending("btn_back");
                Settings settings = PendingComponent<Settings>();
                // A null lookup leaves the field unset; the chained assignment sets all three
                // screens at once.
                if (bottomBar != null) login.goBottomBar = register.goBottomBar = profile.goBottomBar = bottomBar;
                if (licences != null) login.goLicenseManager = profile.goLicenseManager = header.goLicenseManager = licences;
                if (payment != null) header.goPaymentScreen = payment;
                if (back != null) header.backButton = back;
                // SettingsPanel must be a direct child of the Settings object; when either one is
                // missing, the settings fields stay unset.
                Transform settingsPanel = settings != null ? settings.transform.Find("SettingsPanel") : null;
                if (settingsPanel != null) profile.goSettings = header.goSettings = settingsPanel.gameObject;
                foreach (GameObject popup in new[] { hint, alert, question, releaseNote, guestAccess })
                {
                    // Gets back the PopUpManager added in the loop above, since the local from
                    // that loop is out of scope here.
                    PopUpManager manager = popup.GetComponent<PopUpManager>();
                    if (bottomBar != null) manager.goBottomBar = bottomBar;
                    if (licences != null) manager.goLicenseManger = licences;
                }
            });
        }

        // ---- helpers

        static GameObject Hidden(string path)
        {
            // Switching an object off also takes every child made under it later out of the active
            // hierarchy, so GameObject.Find cannot reach them until it is switched on.
            GameObject go = Scenes.Object(path);
            go.SetActive(false);
            return go;
        }

        static string Path(Component c) { return Path(c.gameObject); }

        static string Path(GameObject go)
        {
            string path = go.name;
            // Walks up to the root, prefixing each parent name, e.g. label "Label" under popup
            // "PopUpAlert" gives "UI Root/UIRegionMap/PopUps/PopUpAlert/Label".
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }

        static UILabel Label(GameObject parent, string name, string text)
        {
            GameObject go = Scenes.Object(Path(parent) + "/" + name);
            // An existing UILabel is reused, so calling this twice on one path keeps one label and
            // overwrites its text.
            UILabel label = go.GetComponent<UILabel>() ?? go.AddComponent<UILabel>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// Find looks only among direct children; each popup here was made with a "Title" child by
        /// Popup.
        /// </summary>
        static UILabel Title(GameObject popup) { return popup.transform.Find("Title").GetComponent<UILabel>(); }

        /// <summary>A popup: a widget with the given children first (a title label among them), then an OK button.</summary>
        static GameObject Popup(string name, params string[] children)
        {
            // Popups start hidden under the shared PopUps folder and get a UIWidget.
            GameObject popup = Hidden(R + "PopUps/" + name);
            popup.AddComponent<UIWidget>();
            foreach (string child in children)
            {
                GameObject go = Scenes.Object(R + "PopUps/" + name + "/" + child);
                // The Title child gets a UILabel and every other named child a UISprite, e.g. hint
                // gets sprites on Background and Icon.
                if (child == "Title") go.AddComponent<UILabel>();
                else go.AddComponent<UISprite>();
            }
            // PopUpQuestion gets no OK button; the wiring loop gives it Cancel and Yes instead.
            if (name != "PopUpQuestion") Scenes.Object(R + "PopUps/" + name + "/ButtonOK");
            return popup;
        }

        /// <summary>An input field with its label as a child.</summary>
        static UIInput InputField(string path, string labelName, out UILabel label)
        {
            GameObject go = Scenes.Object(path);
            // The collider and the label child are made before the UIInput is added, and the input
            // is then pointed at that label.
            go.AddComponent<BoxCollider>();
            label = Label(go, labelName, "");
            UIInput input = go.AddComponent<UIInput>();
            input.label = label;
            return input;
        }

        /// <summary>An input whose child 0 holds the invalid (0) and valid (1) markers, as Register reads them.</summary>
        static UIInput MarkedInput(string path, string labelName)
        {
            // The Markers child and its two hidden markers are made before InputField adds the
            // label.
            Hidden(path + "/Markers/Invalid");
            Hidden(path + "/Markers/Valid");
            return InputField(path, labelName, out _);
        }

        /// <summary>An apply button that starts switched off, with its label.</summary>
        static GameObject ApplyButton(string path, out GameObject label)
        {
            GameObject go = Scenes.Object(path);
            go.AddComponent<UISprite>();
            // The collider starts disabled, so the button takes no clicks until something enables
            // it.
            go.AddComponent<BoxCollider>().enabled = false;
            go.AddComponent<SwitchObjectsColour>();
            label = Label(go, "Label", "").gameObject;
            label.AddComponent<SetObjectsColour>();
            return go;
        }

        static void OnClick(GameObject go, MonoBehaviour target, string method, params object[] args)
        {
            // An existing collider is kept, so the apply buttons keep their disabled BoxCollider
            // instead of getting a second one.
            if (go.GetComponent<Collider>() == null) go.AddComponent<BoxCollider>();
            // An existing UIButton is reused, so repeated calls on one object add more delegates
            // to the same onClick list.
            UIButton button = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
            Delegate(button.onClick, target, method, args);
        }

        static void OnChange(List<EventDelegate> list, MonoBehaviour target, string method, MonoBehaviour target2 = null, string method2 = null)
        {
            list.Add(new EventDelegate(target, method));
            // The second delegate is optional and runs after the first.
            if (target2 != null) list.Add(new EventDelegate(target2, method2));
        }

        static EventDelegate.Parameter Field(UnityEngine.Object obj, string field)
        {
            return new EventDelegate.Parameter { obj = obj, field = field };
        }

        static void Delegate(List<EventDelegate> list, MonoBehaviour target, string method, params object[] args)
        {
            EventDelegate del = new EventDelegate(target, method);
            // Arguments fill the method's parameters by position; a Parameter gives an object and
            // a member name, anything else is cast to UnityEngine.Object, which throws
            // InvalidCastException for other types.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is EventDelegate.Parameter p) { del.parameters[i].obj = p.obj; del.parameters[i].field = p.field; }
                else del.parameters[i].obj = (UnityEngine.Object)args[i];
            }
            list.Add(del);
        }

        /// <summary>A new object of this scene, found by name among the roots not yet switched on.</summary>
        static GameObject Pending(string name)
        {
            // Roots are searched in order and the first match wins.
            foreach (GameObject root in pending)
            {
                Transform found = FindDeep(root.transform, name);
                if (found != null) return found.gameObject;
            }
            return null;
        }

        static Transform FindDeep(Transform t, string name)
        {
            // Depth-first search: the object itself is checked before its children, and the first
            // match found is returned.
            if (t.name == name) return t;
            foreach (Transform child in t)
            {
                Transform found = FindDeep(child, name);
                if (found != null) return found;
            }
            return null;
        }

        static T PendingComponent<T>() where T : Component
        {
            foreach (GameObject root in pending)
            {
                // includeInactive is true because the pending roots are not switched on yet, so
                // their components would otherwise be missed.
                T[] all = root.GetComponentsInChildren<T>(true);
                if (all.Length > 0) return all[0];
            }
            return null;
        }

        static GameObject PendingWith<T>() where T : Component
        {
            // Gives null when no pending root holds a T.
            T c = PendingComponent<T>();
            return c != null ? c.gameObject : null;
        }
    }
}
