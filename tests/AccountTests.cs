/*
 * Account tests drive the whole app from outside: Host.Start builds it, on a prepared data folder
 * when one is given, Run feeds Actions.Run script lines such as click, type, toggle and frames,
 * and the asserts read labels, colliders and active flags found through GameObject.Find paths.
 * Each test starts the host and stops it at its end. Some tests call screen callbacks such as
 * OnLoginError directly to reach each error code. LogInAsUser brings in a TestServer whose fixed
 * User XML takes a request through the app's own login callbacks to a logged-in user.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Guest entry, login, registration, password reset, profile and header (level 1).</summary>
public class AccountTests
{
    /// <summary>
    /// GameObject.Find takes full paths, so each prefix ends in '/' and later names are appended to
    /// it; TrimEnd('/') turns a prefix back into the path of its own object, as in
    /// Active(Reg.TrimEnd('/')).
    /// </summary>
    const string R = "UI Root/UIRegionMap/";
    const string Reg = R + "RegisterScreen/ContainerRegister/";
    const string Profile = R + "ProfileInfoScreen/ProfileInfoScreenContainer/";

    /// <summary>
    /// The values the tests check come from here: Credits 3 shows in the header, the nickname
    /// appears there in upper case, Tank 12 and AMV 18 are what the profile's plus and minus
    /// buttons change (to 7+7 and 16), and ProfileImage becomes the header's sprite name.
    /// </summary>
    const string UserXml = "<User><Reference>4711</Reference><Email>diver@example.org</Email><NickName>Nemo</NickName>"
        + "<Credits>3</Credits><License><Reefs /></License><ProfileImage>ico_avatar_diver</ProfileImage><AMV>18</AMV>"
        + "<Tank>12</Tank><Organization>Reef Diving Schools</Organization><Certificate>Deep Diver</Certificate><UUID /></User>";

    /// <summary>
    /// Lines run one after another through Actions.Run, so a single call can click, type and step
    /// frames in the order given.
    /// </summary>
    static void Run(params string[] lines) { foreach (string line in lines) Actions.Run(line); }
    /// <summary>
    /// GameObject.Find gives null for a path it cannot find, and then this call throws
    /// NullReferenceException, so Get is only for objects expected to be there.
    /// </summary>
    static T Get<T>(string path) where T : class { return GameObject.Find(path).GetComponent<T>(); }
    /// <summary>
    /// Looked up again on every use, so it reaches the App Config of whichever host is running at
    /// the time.
    /// </summary>
    static AppConfig Config { get { return Get<AppConfig>("App Config"); } }
    /// <summary>
    /// Used as a visibility check: the engine's GameObject.Find skips inactive objects, so a hidden
    /// object counts as not active.
    /// </summary>
    static bool Active(string path) { return GameObject.Find(path) != null; }
    static string Text(string path) { return Get<UILabel>(path).text; }

    /// <summary>The test's own answer of the account server: a User XML for every request, handed to the app's login code.</summary>
    static TestServer LogInAsUser()
    {
        // The handler ignores the request and answers every one with UserXml; the caller disposes
        // the server through using when done.
        TestServer server = new TestServer(Config, request => UserXml);
        LoginScreen login = Get<LoginScreen>(R + "LoginScreen");
        // The auto-login callbacks of the login screen take the reply, so the app's own success
        // path handles the answer.
        Config.HttpLoginRequest("diver@example.org", "00", login.OnAutoLoginSuccess, login.OnAutoLoginError);
        // Five frames let the request return and its callback run before the caller asserts.
        EngineLoop.Frames(5);
        return server;
    }

    [Fact]
    public void GuestEntersAndTheHeaderAndProfileShowTheGuest()
    {
        Host.Start(null);
        Assert.False(Active(R + "Header/btn_mm"));   // menu and search hide while the login screen shows
        Assert.False(Active("UI Root/Search/AutoCompleteSearchInput"));
        // The guest button sets the role to GUEST, shows the header menu and search, hides the
        // login container and opens the guest access popup.
        Run("click " + R + "LoginScreen/Container/btn_guest");
        Assert.Equal(AppConfig.LoginStatus.GUEST, Config.userRole);
        Assert.True(Active(R + "Header/btn_mm"));
        Assert.True(Active("UI Root/Search/AutoCompleteSearchInput"));
        Assert.Equal(LoginScreen.dialogGuestAccessInfo, Text(R + "PopUps/PopUpGuestAccess/Label"));
        Assert.False(Active(R + "LoginScreen/Container"));
        Assert.Equal("Guest", Text(R + "Header/lbl_nickname"));
        // The popup is closed first, then the guest profile opens from the header.
        Run("click " + R + "PopUps/PopUpGuestAccess/ButtonOK", "click " + R + "Header/ProfileContainer_Guest");
        Assert.Equal("Guest", Text(Profile + "NormalContainer/lbl_username"));
        // A guest shows a 5 m maximum depth, and the logout button offers logging in instead.
        Assert.Equal("5 m", Text(Profile + "NormalContainer/lbl_maxDepth"));
        Assert.Equal(ReefLocalization.GetDialog("logIn"), Text(Profile + "NormalContainer/btn_logout"));
        Host.Stop();
    }

    [Fact]
    public void LoginChecksTheEmailAndSavedAutoLoginIsRefused()
    {
        string data = Host.NewDataFolder();
        // A LoginData.xml under user/User with saveData true makes the app try a login as it
        // starts.
        Directory.CreateDirectory(Path.Combine(data, "user", "User"));
        File.WriteAllText(Path.Combine(data, "user", "User", "LoginData.xml"),
            "<LoginData><saveData>true</saveData><Username>diver@example.org</Username><Password>0a1b</Password></LoginData>");
        Host.Start(data);
        Assert.True(Active(R + "LoginScreen/Container"));   // refused: back on the login screen
        Assert.False(Active(R + "LoginScreen/LoginNotice"));
        Assert.Equal(AppConfig.LoginStatus.NONE, Config.userRole);

        BoxCollider apply = Get<BoxCollider>(R + "LoginScreen/Container/btn_login");
        // An email without '@' keeps the login button's collider off; a valid email with a
        // password turns it on.
        Run("type " + R + "LoginScreen/Container/InputEmail diver.example.org");
        Assert.False(apply.enabled);
        Run("type " + R + "LoginScreen/Container/InputEmail diver@example.org", "type " + R + "LoginScreen/Container/InputPassword secret12");
        Assert.True(apply.enabled);
        Run("click " + R + "LoginScreen/Container/btn_login");   // stops in EncryptPassword (placeholder key)
        Assert.True(Active(R + "LoginScreen/Container"));
        Assert.False(Active(R + "LoginScreen/LoginNotice"));

        // A direct request reaches the stand-in; its refusal shows the login failure.
        LoginScreen login = Get<LoginScreen>(R + "LoginScreen");
        Config.HttpLoginRequest("diver@example.org", "00", login.OnLoginSuccess, login.OnLoginError);
        EngineLoop.Frames(5);
        Assert.Equal(LoginScreen.dialogLoginFailure, Text(R + "LoginScreen/Container/PopUpLoginFailure/lbl_errorMessage"));
        Host.Stop();
    }

    [Fact]
    public void LoginErrorCodesShowTheirTexts()
    {
        Host.Start(null);
        LoginScreen login = Get<LoginScreen>(R + "LoginScreen");
        // Error codes go straight to the callback: 345 shows the activation failure with the
        // not-activated hint, and 522 shows the UUID failure hint.
        login.OnLoginError(345, "");
        Assert.Equal(ReefLocalization.GetDialog("dialogLoginFailureActivate"), login.errorMessage.text);
        Assert.Equal(ReefLocalization.GetDialog("dialogNotActivated"), login.popUpHintText.text);
        login.OnLoginError(522, "");
        Assert.Equal(ReefLocalization.GetDialog("dialogUUIDFailure"), login.popUpHintText.text);
        // No network and a cached User.xml that does not verify: no offline entry, the no-connection text.
        Directory.CreateDirectory(AppConfig.GetUserPath());
        File.WriteAllText(Path.Combine(AppConfig.GetUserPath(), "User.xml"), UserXml);
        login.OnLoginError(-1, "");
        Assert.Equal(ReefLocalization.GetDialog("noConnection"), login.errorMessage.text);
        Assert.Equal(AppConfig.LoginStatus.NONE, Config.userRole);
        Assert.True(Active(R + "LoginScreen/Container"));
        Host.Stop();
    }

    [Fact]
    public void RegisterChecksTheFormAsTyped()
    {
        Host.Start(null);
        // An email without '@' and a five-letter password, repeated and with the terms accepted,
        // still keep the register button off and mark the password invalid.
        Run("click " + R + "LoginScreen/Container/btn_register",
            "type " + Reg + "InputUserName Nemo", "type " + Reg + "InputEMail nemo.example.org",
            "type " + Reg + "InputPassword abcde", "type " + Reg + "InputPasswordRepeat abcde", "toggle " + Reg + "AcceptTerms on");
        BoxCollider apply = Get<BoxCollider>(Reg + "btn_register");
        Assert.False(apply.enabled);
        Assert.True(Active(Reg + "InputPassword/Markers/Invalid"));
        // With a valid email and an eight-letter password in both fields the button turns on;
        // unticking the terms turns it off again.
        Run("type " + Reg + "InputEMail nemo@example.org", "type " + Reg + "InputPassword abcdefgh", "type " + Reg + "InputPasswordRepeat abcdefgh");
        Assert.True(apply.enabled);
        Run("toggle " + Reg + "AcceptTerms off");
        Assert.False(apply.enabled);
        Run("toggle " + Reg + "AcceptTerms on", "click " + Reg + "btn_register");   // stops in EncryptPassword
        // The register button still shows, so the screen has not moved on.
        Assert.True(Active(Reg + "btn_register"));
        Host.Stop();
    }

    [Fact]
    public void RegisterErrorCodesShowTheirTexts()
    {
        Host.Start(null);
        Register register = Get<Register>(R + "RegisterScreen");
        // Code -1 shows the no-connection text with its popup; 342 shows the email failure text.
        register.OnRegisterError(-1, "");
        Assert.Equal(ReefLocalization.GetDialog("noConnection"), register.errorMessage.text);
        Assert.True(register.goPopUpNoConnection.activeSelf);
        register.OnRegisterError(342, "");
        Assert.Equal(Register.dialogEMailFailure, register.errorMessage.text);
        // The refusal of the stand-in (code 100) is "other".
        Config.HttpRegistrationRequest("Nemo", "nemo@example.org", "00", register.OnRegisterSuccess, register.OnRegisterError);
        EngineLoop.Frames(5);
        Assert.Equal(ReefLocalization.GetDialog("dialogRegisterError"), register.errorMessage.text);
        Host.Stop();
    }

    [Fact]
    public void PasswordResetIsRefusedAndTheFailureShows()
    {
        Host.Start(null);
        // The email is typed before the forgot-password button is pressed, and five frames let the
        // reset request return before its failure is read from the alert popup.
        Run("type " + R + "LoginScreen/Container/InputEmail nemo@example.org", "click " + R + "LoginScreen/Container/btn_forgotPassword", "frames 5");
        Assert.Equal(LoginScreen.dialogPasswordFailure, Text(R + "PopUps/PopUpAlert/Label"));
        Assert.True(Active(R + "PopUps/PopUpAlert"));
        Host.Stop();
    }

    [Fact]
    public void ProfileShowsTheCertificationAndItsButtonsChangeTankAndAmv()
    {
        Host.Start(null);
        // The server stays up for the whole block and is disposed before Host.Stop.
        using (LogInAsUser())
        {
            Run("click " + R + "Header/ProfileContainer_LoggedIn");
            ProfileInfoScreen profile = Get<ProfileInfoScreen>(R + "ProfileInfoScreen");
            Assert.Equal(4, profile.plOrganisation.items.Count);   // none + the three organisations
            Assert.Equal("Reef Diving Schools", Text(Profile + "NormalContainer/lbl_organisation"));
            Assert.Equal("Deep Diver", Text(Profile + "NormalContainer/lbl_training"));
            Assert.Equal("40 " + ProfileInfoScreen.dialogMetre, Text(Profile + "NormalContainer/lbl_maxDepth"));
            // Edit mode opens, Tank goes up once and AMV down twice; the edit labels show the new
            // values before saving.
            Run("click " + Profile + "NormalContainer/btn_edit", "click " + Profile + "EditContainer/btn_tankPlus",
                "click " + Profile + "EditContainer/btn_amvMinus", "click " + Profile + "EditContainer/btn_amvMinus");
            Assert.Equal("7+7", Text(Profile + "EditContainer/lbl_tank"));
            Assert.Equal("16", Text(Profile + "EditContainer/lbl_amv"));
            // Saving and five frames carry the values back to the normal view, where the tank
            // gains the litre text.
            Run("click " + Profile + "EditContainer/btn_save", "frames 5");
            Assert.Equal("7+7 " + ProfileInfoScreen.dialogLitre, Text(Profile + "NormalContainer/lbl_tank"));
            Assert.Equal("RDS-D", Text(R + "Header/lbl_abbreviation"));   // the last organisation has one too
            // Logging out sets the role to NONE, brings back the login container and hides the
            // profile.
            Run("click " + Profile + "NormalContainer/btn_logout");
            Assert.Equal(AppConfig.LoginStatus.NONE, Config.userRole);
            Assert.True(Active(R + "LoginScreen/Container"));
            Assert.False(Active(Profile.TrimEnd('/')));
        }
        Host.Stop();
    }

    [Fact]
    public void RemoveDeviceAndEditDependOnTheRole()
    {
        Host.Start(null);
        ProfileInfoScreen profile = Get<ProfileInfoScreen>(R + "ProfileInfoScreen");
        Run("click " + R + "LoginScreen/Container/btn_guest");
        // A guest gets no removal question.
        profile.OnRemoveDeviceClick();
        Assert.False(profile.goPopUpQuestion.activeSelf);
        profile.OnEditClick();   // a guest is sent to registration
        Assert.True(Active(Reg.TrimEnd('/')));
        // Logging in while the same host runs turns the guest into a user, after which the removal
        // asks first.
        using (LogInAsUser())
        {
            profile.OnRemoveDeviceClick();
            Assert.Equal(ProfileInfoScreen.dialogRemoveDevice, profile.popUpQuestionText.text);
            Assert.True(profile.goPopUpQuestion.activeSelf);
            Config.licenseApiURL = "127.0.0.1:" + Host.Server.Port;   // the stand-in refuses the removal
            // The click on Yes sends the removal; five frames let it fail and the alert show the
            // removal error, while the role stays USER.
            Run("frames 1", "click " + R + "PopUps/PopUpQuestion/ButtonYes", "frames 5");
            Assert.Equal(ProfileInfoScreen.dialogRemoveError, profile.popUpAlertText.text);
            Assert.Equal(AppConfig.LoginStatus.USER, Config.userRole);
        }
        Host.Stop();
    }

    [Fact]
    public void HeaderShowsTheUserAndTheLoginRedeemsTheVoucherOfItsEmail()
    {
        Host.Start(null);
        // Two vouchers are saved for different emails; logging in as the first clears only its
        // voucher and leaves the other.
        Register.saveVoucher("diver@example.org", "REEF-1");
        Register.saveVoucher("other@example.org", "REEF-2");
        using (LogInAsUser())
        {
            Assert.Equal("", Register.getVoucher("diver@example.org"));
            Assert.Equal("REEF-2", Register.getVoucher("other@example.org"));
            // The header shows the nickname in upper case, the credits, the profile sprite and the
            // logged-in container, with neither offline mode nor the guest container.
            Assert.Equal("NEMO", Text(R + "Header/lbl_nickname"));
            Assert.Equal("3", Text(R + "Header/ProfileContainer_LoggedIn/lbl_credits"));
            Assert.Equal("ico_avatar_diver", Get<UISprite>(R + "Header/ProfileImage").spriteName);
            Assert.False(Active(R + "Header/OfflineMode"));
            Assert.False(Active(R + "Header/ProfileContainer_Guest"));
            // The shop button opens the payment screen panel.
            Run("click " + R + "Header/ProfileContainer_LoggedIn/btn_shop");
            Assert.True(Active("PaymentScreenPanel"));
        }
        Host.Stop();
    }
}
