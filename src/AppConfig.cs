using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

using BestHTTP;

using UnityEngine;
using WbTools;


public class AppConfig : MonoBehaviour
{    
	/// <summary>
	/// Value for the itemType argument of the download methods. Those methods compare itemType with
	/// string equality, so a reef download is found again only if callers pass the same string each
	/// time.
	/// </summary>
	public const string 	DOWNLOAD_TYPE_REEF			= "reef";
    public string           licenseApiURL               = "license.vendor.example";

	// Inspector properties
	[SerializeField]
	private bool 			releaseBuild 				= false;
	/// <summary>
	/// Awake passes exactly one of these two settings to Logger.Inject, chosen by releaseBuild at
	/// that moment. Changing releaseBuild later does not re-inject the settings.
	/// </summary>
	public Logger.Settings	DevelopmentLogSettings;
	public Logger.Settings	ReleaseLogSettings;

    public string bundleVersionCode;

    /// <summary>
    /// Multicast delegate fields behind the Add/Remove listener pairs further down. Each stays null
    /// until a listener is added, and each matching On* raiser checks for null before it invokes,
    /// so raising with no listeners does nothing.
    /// </summary>
    protected OnDownloadStartListener           _onDownloadStart;
    protected OnDownloadCompleteListener        _onDownloadComplete;
    protected OnDownloadProgressListener        _onDownloadProgress;
    protected OnDownloadErrorListener           _onDownloadError;
    protected OnDownloadCancelListener          _onDownloadCancel;
    protected OnReefLicenseSuccessListener      _onReefLicenseSuccess;
    protected OnReefLicenseErrorListener        _onReefLicenseError;
    protected OnBuyReefLicenseSuccessListener   _onBuyReefLicenseSuccess;

    /// <summary>
    /// Current user. Awake sets a blank User; login, LoadUser, LoadGuestUser and the getuser
    /// handlers replace it; Logout and a failed LoadUser or LoadGuestUser set it to null.
    /// </summary>
    protected User                  _user;
    /// <summary>
    /// Role paired with _user. The userRole property reports NONE whenever _user is null, whatever
    /// is stored here, and SaveUser writes to disk only when that property reads USER.
    /// </summary>
    protected LoginStatus           _userRole;
    /// <summary>
    /// Set by LoadUser when the stored expiration is missing or fails verification. Login handlers
    /// and Logout reset it to false.
    /// </summary>
    protected bool                  _userExpired;
    /// <summary>
    /// Registered downloads, identified by the pair (itemType, itemId). Awake creates the list, and
    /// most download queries read _downloads.Count or enumerate it without a null check, so they
    /// need Awake to have run first.
    /// </summary>
    protected List<DownloadItem>    _downloads;

    [SerializeField]
    private bool            useLicenseTestServer;

    /// <summary>
    /// Reef ids that IsAlwaysAccessibleReef reports as accessible. The comparison is exact and
    /// case-sensitive.
    /// </summary>
    public List<string>     showcaseReefs;
    /// <summary>
    /// Seed set for GetReefsInStreamingAssets and the list that IsReefInStreamingAssets searches.
    /// CheckAssetsInStreamingAssets replaces it with the union of its old contents and the ids
    /// found on disk.
    /// </summary>
    public List<string>     reefsInStreamingAssets;

    [HideInInspector]
    public bool             returnedFromScene;

    /// <summary>
    /// LoadUser raises this only when the expiry is within 30 days and the "ThirtyDayWarning"
    /// preference is not yet "DONE". The same step writes "DONE", so later loads set it back to
    /// false.
    /// </summary>
    public bool             shouldDisplayThirtyDayWarning;

    [HideInInspector]
    public bool             paymentInProgress;

	/// <summary>
	/// Instance accessor for the same field that the static IsReleaseBuild reads through the
	/// singleton.
	/// </summary>
	public bool ReleaseBuild 
	{
		get { return releaseBuild; }
		set { releaseBuild = value; }
	}

	/// <summary>
	/// Chooses the transport for each paired request. True runs the BestHTTP coroutines against
	/// urlLicenseServerHttps, and false runs the WWW coroutines against urlLicenseServerHttp. The
	/// voucher, validation and price requests do not read this flag.
	/// </summary>
	[Tooltip("Be careful : HTTPS is currently commented out on Android, and many certificates are not accepted. We need to implement proper certificate checling before enabling this.")]
	public bool 			useHTTPS					= true;

    /// <summary>
    /// Compared with the server's appVersion.txt by _HttpCheckAppVersion. It must have the form
    /// major.minor.patch with two dots, because convertBuildVersionStringToInt needs both
    /// separators.
    /// </summary>
    public string BUILD_VERSION = "1.5.0";
    
    /// <summary>
    /// Static flag written only after a successful, non-empty appVersion.txt fetch. A failed
    /// request leaves the previous value in place.
    /// </summary>
    public static bool      appNeedsUpdate = false;
    
    /// <summary>
    /// Mirror list. bundleServerRandomUrl picks any entry, while _HttpCheckAppVersion always uses
    /// entry 0, so the array needs at least one element.
    /// </summary>
    public string[]         bundleServerUrls            = new string[]
    {
        "http://download.vendor.example",
        "http://download0.vendor.example",
        "http://download1.vendor.example",
        "http://download2.vendor.example",
        "http://download3.vendor.example",
        "http://download4.vendor.example"
    };

    public string regionMapLevelName    = "Region Map";
    public string guidanceToolLevelName = "Guidance Tool";
    public string divingModeLevelName   = "Diving Tool";

    /// <summary>
    /// Region folder name that GetReefsInStreamingAssets appends to
    /// ReefConfig.InstallDataLocation.ReefsPath to find the shipped bundles.
    /// </summary>
    public string   regionId = "EG";

    /// <summary>
    /// Current reef. Awake overwrites it with startReefId, so an inspector value set here has no
    /// effect after startup.
    /// </summary>
    [HideInInspector]
    public string   reefId = "EG_MPN001";

    public string   startReefId = "EG_MPN001";

    [HideInInspector]
    public string   returnedFromReef = "EG_MPN001";

    [HideInInspector]
    public string   userPassword = "ENCRYPTED_USER_PASSWORD_PLACEHOLDER";
    
    /// <summary>
    /// Public key used only by _EncryptWithPasswordKey, which backs EncryptPassword. Only Exponent
    /// and Modulus are set, so this key can encrypt but not decrypt.
    /// </summary>
    private static RSAParameters _rsaPasswordInfo = new RSAParameters {
            Exponent = new byte[] { 0x01, 0x00, 0x01 },
            Modulus  = new byte[] { /* RSA password key modulus placeholder */ }
    };
    
    /// <summary>
    /// Public key that checks server signatures. VerifyLicense uses it for reef licenses and
    /// VerifyUserExpiration for the login expiry, both reached through rsaLicenseInfo.
    /// </summary>
    private static RSAParameters _rsaLicenseInfo = new RSAParameters {
        Exponent = new byte[] { 0x01, 0x00, 0x01 },
        Modulus  = new byte[] { /* RSA license key modulus placeholder */ }
    };

     /// <summary>
     /// Returns whatever Awake stored in SingletonBehaviour&lt;AppConfig&gt;.instance. Static
     /// members such as IsReleaseBuild read through this property, so they need Awake to have
     /// assigned it.
     /// </summary>
     public static AppConfig instance
    {
        get
        {
            return SingletonBehaviour<AppConfig>.instance;
        }
    }
 
    void OnApplicationQuit() 
    {      

    }

    public static bool IsReleaseBuild
    {
        get
        {
            return instance.releaseBuild;
        }
    }

    /// <summary>
    /// Gets the RSA Password Info
    /// </summary>
    public static RSAParameters rsaPasswordInfo
    {
        get { return _rsaPasswordInfo; }
    }

    /// <summary>
    /// Gets the RSA License Info
    /// </summary>
    public static RSAParameters rsaLicenseInfo
    {
        get { return _rsaLicenseInfo; }
    }

    public bool UseLicenseTestServer { get { return useLicenseTestServer; } }

    /// <summary>
    /// The WWW-based POST requests all send to this one URL and name the operation in the "method"
    /// form field. _HttpCheckPayment instead appends a path and query.
    /// </summary>
    public string   urlLicenseServerHttp
    {
        get
        {
            return  "http://" + licenseApiURL;
        }
    }

    /// <summary>
    /// HTTPS counterpart used by the BestHTTP coroutines. _HttpsCheckPayment appends a path and
    /// query to it.
    /// </summary>
    public string   urlLicenseServerHttps
    {
        get
        {
            return  "https://" + licenseApiURL;
        }
    }

    public User     user
    {
        get { return _user; }
    }

    /// <summary>
    /// These user getters return an empty string, 0 or NONE when no user is loaded instead of
    /// throwing. When a user is loaded, they return its fields as they are, which can be null for
    /// the blank user that Awake creates.
    /// </summary>
    public string   userId
    {
        get { return (_user != null) ? _user.id : string.Empty; }
    }
    
    public float   userCredits
    {
        get { return (_user != null) ? _user.credits : 0f; }
    }    

    public string   userNickName
    {
        get { return (_user != null) ? _user.nickName : string.Empty; }
    }
    
    public string   userEmail
    {
        get { return (_user != null) ? _user.email : string.Empty; }
    }
    
    public LoginStatus    userRole
    {
        get { return (_user != null) ? _userRole : LoginStatus.NONE; }
    }
    
    /// <summary>
    /// Returns the stored flag only when no user is loaded or the role is not USER; a signed-in
    /// USER always reads false. Example: a User.xml that fails expiration verification makes
    /// LoadUser leave _user null with _userExpired true, so this returns true.
    /// </summary>
    public bool     userExpired
    {
        get { return (_user == null || _userRole != LoginStatus.USER) ? _userExpired : false; }
    }

    /// <summary>
    /// Returns a copy of the reef list. It returns an empty array when the user, license or list is
    /// missing, when the list is empty, or when its first entry is the empty string, which is the
    /// single-empty-entry case that the login handlers also clear.
    /// </summary>
    public string[]     userReefLicenses
    {
        get {
            return ( _user != null && user.license != null && user.license.reefs != null && user.license.reefs.Count > 0 && ! user.license.reefs[0].Equals(string.Empty) )
                    ? _user.license.reefs.ToArray()
                    : new string[0];
        }
    }
     
    /// <summary>
    /// Picks an index from 0 to Length-1 with a new System.Random built on each read.
    /// </summary>
    public string   bundleServerRandomUrl
    {
        get
        {
            System.Random   random = new System.Random();
		        return bundleServerUrls[random.Next(bundleServerUrls.Length)];
        }
    }

    public string   bundleServerPlattform
    {
        get
        {
            return "standalone";
        }
    }

    /// <summary>
    /// The result is the chosen mirror URL, a '/', then "standalone".
    /// </summary>
    public string   bundleServerRandomPlattformUrl
    {
        get
        {
            return bundleServerRandomUrl + '/' + bundleServerPlattform;
        }
    }
    
    /// <summary>
    /// Root of the per-user license tree inside the User folder used by GetUserPath.
    /// GetReefLicencePath and SaveReefLicence build on this string, and DeleteUserLicenses removes
    /// the whole tree.
    /// </summary>
    public static string  GetUserLicencesPath()
    {
        char directorySep = Path.DirectorySeparatorChar;
        string userPath = Application.persistentDataPath + directorySep + "User" + directorySep;
        string licensesPath = userPath + directorySep + "Licenses";
        
        return licensesPath;
    }
        
    /// <summary>
    /// Rejects the license at once when its user field differs from userId; string.Equals is
    /// ordinal, so case matters. Otherwise it rebuilds the signed text from the device id, user,
    /// type and key, encodes it as UTF-8, and checks the hex signature with SHA-1 under
    /// rsaParameters. Because the device identifier is part of the text, a license file copied from
    /// another device fails.
    /// </summary>
    public static bool  VerifyLicense(string licenseKey, string user, string licenseType, string signed, RSAParameters rsaParameters, string userId)
    {
        if ( ! user.Equals( userId ) )
        {
        Debug.Log("License of wrong user");
            return false;
        }

        try
        {
            RSACryptoServiceProvider csp = new RSACryptoServiceProvider();
            csp.ImportParameters(rsaParameters);

            // Example: device id "D", user "u1", type "reef" and key "K" give the signed text
            // "D+u1+reef+K".
            string dataStr = SystemInfo.deviceUniqueIdentifier + '+' + user + '+' + licenseType + '+' + licenseKey;
            byte[] dataBin = Encoding.UTF8.GetBytes(dataStr);
            // ReadLicense has already removed all whitespace from the signature lines, so the
            // string here is plain hex pairs.
            byte[] signedBin = _ConvertHexStringToBin(signed);

            return csp.VerifyData(dataBin, new SHA1CryptoServiceProvider(), signedBin);
        }
        catch (CryptographicException exc)
        {
            if (Debug.isDebugBuild)
                Debug.Log(exc.Message);
            return false;
        }
    }

    /// <summary>
    /// Parses one license block and verifies it. It skips lines until one contains "- BEGIN LICENSE
    /// -", takes user, type and key from the next three lines, and appends every later line, with
    /// whitespace removed, to the signature until a line containing "- END LICENSE -". It returns
    /// true only when the block closed with at least four body lines and VerifyLicense accepted it.
    /// The reader is closed on every path.
    /// </summary>
    public static bool  ReadLicense(TextReader textReader, License license, RSAParameters rsaParameters, string userId)
    {
        // Counts the body lines read since BEGIN. When END arrives it equals the number of lines
        // before END: user, type, key and one signature line give 4, the minimum accepted.
        int         lineCount   = 0;
        bool        verified    = false;

        try
        {
            // State machine. Open waits for BEGIN, License collects body lines, and Close has no
            // case, so every line after the first END is ignored and only the first block in the
            // text counts.
            LicenseFileState    licenseFileState = LicenseFileState.Open;

            string  line = textReader.ReadLine();
            while (line != null)
            {
                switch (licenseFileState)
                {
                    case LicenseFileState.Open:
                    {
                        // IndexOf finds the marker anywhere in the line, so surrounding dashes or
                        // other text are allowed.
                        int     startPos = line.IndexOf("- BEGIN LICENSE -");
                        if (0 <= startPos)
                        {
                            // Clear() with its default argument also resets licenseError, so an
                            // error left from earlier use of this License object is dropped when a
                            // new block starts.
                            license.Clear();
                            licenseFileState = LicenseFileState.License;
                        }
                    } break;

                    case LicenseFileState.License:
                    {
                        int     closingPos = line.IndexOf("- END LICENSE -");
                        if (0 <= closingPos)
                        {
                            licenseFileState    = LicenseFileState.Close;
                            // Fewer than four body lines cannot include a signature, so
                            // VerifyLicense is not called for such a block.
                            verified            = 4 <= lineCount;
                            // A short block whose type line starts with "Error" is treated as a
                            // server error message. That text is kept in licenseError before the
                            // fields are cleared below.
                            if ( ! verified && license.licenseType.StartsWith("Error") )
                            {
                                license.licenseError = license.licenseType;
                            }
                            if (verified)
                            {
                                verified = VerifyLicense(license.licenseKey, license.user, license.licenseType, license.licenseSigned, rsaParameters, userId);
                            }
                            if ( ! verified)
                            {
                                // Clear(false) wipes the parsed fields but keeps licenseError, so
                                // the caller can still read why the license failed.
                                license.Clear(false);
                            }
                        }
                        else
                        {
                            switch (lineCount)
                            {
                                case 0: license.user            = line.Trim(); break;
                                case 1: license.licenseType     = line.Trim(); break;
                                case 2: license.licenseKey      = line.Trim(); break;
                                // Every line from the fourth onward is appended, so a signature
                                // wrapped over several lines is joined into one hex string.
                                default:    license.licenseSigned   += _RemoveWhiteSpaceFromString(line); break;
                            }
                        }
                        lineCount = 1 + lineCount;
                    } break;
                }

                line = textReader.ReadLine();
            }
        }
        catch (Exception exc)
        {
            Debug.Log("Exception while reading licesne " + exc);
            verified = false;
        }

        // Closing here, after the try, means the caller's reader is closed on success and on
        // failure alike; callers must not reuse it.
        textReader.Close();

        return verified;
    }

    /// <summary>
    /// RSA-encrypts the UTF-8 password with the password public key and returns lowercase hex, two
    /// characters per byte. PKCS#1 v1.5 padding is random, so the same password gives a different
    /// string on each call.
    /// </summary>
    public static string    EncryptPassword(string password)
    {
        byte[]  encrBin = _EncryptWithPasswordKey(password);

        string  encrStr = _ConvertBinToHexString(encrBin);
        return encrStr;
    }

    public static bool  ValidateEmail(string email)
    {
        bool    isEmail = Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);

        return isEmail;
    }

	/// <summary>
	/// Returns true once the current UTC time is past the expiry minus 30 days, which includes
	/// dates already past. Example: an expiry 10 days away puts warningDate 20 days ago, so the
	/// result is true; an expiry 40 days away gives false. An unparseable date is caught and gives
	/// false.
	/// </summary>
	public static bool UserExpirationThirtyDay(UserExpiration userExpiration)
	{
		try
		{
			// Convert.ToDateTime parses with the current culture. The resulting value has no UTC
			// kind, and DateTime comparison ignores kind, so it is compared with UtcNow as if both
			// were UTC.
			DateTime	expireDate	= Convert.ToDateTime(userExpiration.date);
			DateTime	warningDate	= expireDate.Subtract(TimeSpan.FromDays(30));

			if (DateTime.UtcNow > warningDate)
			{
				return true;
			}
			return false;

		}
		catch (Exception exc)
		{
			if (Debug.isDebugBuild) { Debug.Log(exc.Message); }
			return false;
		}
	}

    /// <summary>
    /// Checks the server signature over the device id, "login" and the expiry date, then rejects
    /// the expiry if today's UTC date, formatted "yyyy-MM-dd", sorts after the date string. The
    /// expiry day itself still passes. Only CryptographicException is caught here; other errors
    /// propagate to LoadUser's catch.
    /// </summary>
    public static bool  VerifyUserExpiration(UserExpiration userExpiration, RSAParameters rsaParameters)
    {
        try
        {
            RSACryptoServiceProvider csp = new RSACryptoServiceProvider();
            csp.ImportParameters(rsaParameters);

            string expireStr = SystemInfo.deviceUniqueIdentifier + '+' + "login" + '+' + userExpiration.date;
            byte[] expireBin = System.Text.Encoding.UTF8.GetBytes(expireStr);

            // The verification text may be wrapped or spaced. All whitespace is removed before hex
            // decoding, as ReadLicense does for license signatures.
            string verifyStr = _RemoveWhiteSpaceFromString(userExpiration.verification);
            byte[] verifyBin = _ConvertHexStringToBin(verifyStr);

            bool    verified = csp.VerifyData(expireBin, new SHA1CryptoServiceProvider(), verifyBin);
            if (verified)
            {
                string  today = DateTime.UtcNow.ToString("yyyy-MM-dd");
                // The check is a string comparison, so it orders dates correctly only when the
                // stored date uses the same zero-padded yyyy-MM-dd form.
                if (0 < today.CompareTo(userExpiration.date))
                    verified = false;
            }

            return verified;
        }
        catch (CryptographicException exc)
        {
            if (Debug.isDebugBuild)
                Debug.Log(exc.Message);
            return false;
        }
    }

    /// <summary>
    /// Builds one ResponseError per /Errors/Error element and reads its Code and Message children
    /// by name. Unknown children are ignored, and a missing child leaves the default of 0 or null.
    /// A document with a different root gives an empty array, text that is not XML throws
    /// XmlException from LoadXml, and a non-numeric Code throws FormatException.
    /// </summary>
    public static ResponseError[]   ParseResponseErrorXML(string errorString)
    {
        List<ResponseError> errors = new List<ResponseError>();

        XmlDocument doc = new XmlDocument();
        // With XmlResolver set to null, the parser does not fetch external entities or DTDs named
        // in the server reply.
        doc.XmlResolver = null;
        doc.LoadXml(errorString);

        // Because of the absolute path, an <Error> element directly under the root <Errors> is
        // required; errors nested anywhere else are not collected.
        XmlNodeList errorNodes = doc.SelectNodes("/Errors/Error");
        foreach (XmlNode errorNode in errorNodes)
        {
            ResponseError   error = new ResponseError();

            foreach (XmlNode childNode in errorNode.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    switch (childNode.Name)
                    {
                        case "Code":    error.code      = Convert.ToInt32(childNode.InnerText); break;
                        case "Message": error.message   = childNode.InnerText; break;
                    }
                }
            }

            errors.Add(error);
        }
        return errors.ToArray();
    }

    /// <summary>
    /// Returns the text of the first Status element anywhere in the document, so a nested
    /// &lt;Status&gt; matches too. If no Status element exists it throws InvalidOperationException,
    /// which the request handlers use as the signal to read the reply as an error list. An empty
    /// &lt;Status/&gt; returns an empty string.
    /// </summary>
    public static string ParseStatusXML(string statusString)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(statusString);

        XmlNode node = doc.SelectSingleNode("//Status");
        if (node == null) node = doc.SelectSingleNode("/Status");

        if (node == null || node.NodeType != XmlNodeType.Element)
            throw new InvalidOperationException("Xml root node <Status> not found");

        return node.InnerText;
    }

    /// <summary>
    /// Starts the coroutine by its name, so the string must match _HttpCheckAppVersion exactly.
    /// Start calls this once per launch.
    /// </summary>
    public void CheckAppVersion()
    {
        StartCoroutine("_HttpCheckAppVersion");
    }

    /// <summary>
    /// Fetches appVersion.txt from the first mirror. When the server version is higher it sets
    /// appNeedsUpdate and passes the raw text to PopUpManager.versionToDownload; otherwise it
    /// clears the flag. A network error or empty reply leaves both untouched, and a malformed
    /// version text is caught and logged.
    /// </summary>
    protected IEnumerator _HttpCheckAppVersion()
    {
        WWW versionInfo = new WWW(bundleServerUrls[0] + "/appVersion.txt");
        // Yielding a WWW suspends the coroutine until the download finishes.
        while( ! versionInfo.isDone)
        {
            yield return versionInfo;
        }
        try
        {
            if( string.IsNullOrEmpty( versionInfo.error ) && ! string.IsNullOrEmpty( versionInfo.text ) )
            {
                // Example: "1.5.0" becomes 1.005000 and "1.10.2" becomes 1.010002, so minor
                // version 10 correctly sorts above minor version 5.
                float latestVersion = convertBuildVersionStringToInt(versionInfo.text);
                float currentVersion = convertBuildVersionStringToInt(BUILD_VERSION);
                Debug.Log("Latest Version: "+versionInfo.text+" ("+latestVersion+"), Current Version: "+BUILD_VERSION+" ("+currentVersion+")");
                // Only a strictly higher server version flags an update, so equal versions clear
                // appNeedsUpdate.
                if(latestVersion > currentVersion)
                {
                    PopUpManager.versionToDownload = versionInfo.text;
                    appNeedsUpdate = true;
                }
                else
                {
                    appNeedsUpdate = false;
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogError("Error downloading appVersion file: "+e);
        }
    }
    
    /// <summary>
    /// Turns "major.minor.patch" into the number major.mmmppp by left-padding minor and patch to
    /// three digits each. Trim on the patch part removes a trailing newline the server file may
    /// carry. A string with only one dot makes secondDecimalIndex -1, which gives Substring a
    /// negative length and throws; the caller's catch logs that.
    /// </summary>
    private float convertBuildVersionStringToInt(string versionString)
    {
        int firstDecimalIndex = versionString.IndexOf(".", 0);
        int secondDecimalIndex = versionString.IndexOf(".", firstDecimalIndex+1);
        string tempString = versionString.Substring(0, firstDecimalIndex+1)+versionString.Substring(firstDecimalIndex+1, secondDecimalIndex-firstDecimalIndex-1).PadLeft(3, '0')+versionString.Substring(secondDecimalIndex+1).Trim().PadLeft(3, '0');
        return float.Parse(tempString);
    }

    /// <summary>
    /// Httpping the password forgotten request.
    /// </summary>
    /// <returns>The password forgotten request.</returns>
    protected IEnumerator   _HttpPasswordForgottenRequest(string email, OnStatusSuccessListener OnStatus, OnStatusError onError)
    {
        // The request is serialised with the root <Login> and the elements Email, UUID and
        // Language, with the device identifier as UUID.
        PasswordForgottenRequest    login = new PasswordForgottenRequest();
        login.email         = email;
        login.uuid          = SystemInfo.deviceUniqueIdentifier;
        login.language      = GUIConfig.LangID;

        // StringWriterUtf8 makes XmlSerializer write encoding="utf-8" in the XML declaration
        // instead of the UTF-16 a plain StringWriter reports.
        StringWriter            stream      = new StringWriterUtf8();
        XmlSerializer           serializer  = new XmlSerializer(typeof(PasswordForgottenRequest));
        serializer.Serialize(stream, login);

        WWWForm                 httpPasswordForm    = new WWWForm();
        // The "method" field names the operation and the "xml" field carries the serialised
        // request; the other POST requests in this class use the same two fields.
        httpPasswordForm.AddField("method", "passwordforgotten");
        httpPasswordForm.AddField("xml", stream.ToString());

        Debug.Log( "Send html message (user login) : " + stream.ToString()
                                            + " ===  To: " + urlLicenseServerHttp);

        WWW httpPasswordRequest = new WWW(urlLicenseServerHttp, httpPasswordForm);
        yield return httpPasswordRequest;

        // A transport error reports code -1 with the WWW error text.
        if ( ! string.IsNullOrEmpty( httpPasswordRequest.error))
        {
            onError(-1, httpPasswordRequest.error);
        }
        else if ( ! string.IsNullOrEmpty(httpPasswordRequest.text))
        {
            string  status = null;

            // A Status element means success. Any other XML is read as an error list, and only the
            // first error is forwarded.
            try
            {
                status = ParseStatusXML(httpPasswordRequest.text);
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("ParseXML error:" + exc.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpPasswordRequest.text);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    if (Debug.isDebugBuild)
                        Debug.Log("Password Forgotten error: " + error.code + ' ' + error.message);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            // status stays null after a parse failure, so OnStatus runs only for a non-empty
            // Status text. An empty <Status/> calls neither callback.
            if ( ! string.IsNullOrEmpty(status))
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Password Forgotten success");

                OnStatus(status);
            }
        }
    }

    /// <summary>
    /// Sends the same request as _HttpPasswordForgottenRequest through BestHTTP. Send() starts the
    /// request, and yielding StartCoroutine on the HTTPRequest waits for it to finish before
    /// Exception and Response are read.
    /// </summary>
    protected IEnumerator   _HttpsPasswordForgottenRequest(string email, OnStatusSuccessListener OnStatus, OnStatusError onError)
    {
        PasswordForgottenRequest    login   = new PasswordForgottenRequest();
        login.email         = email;
        login.uuid          = SystemInfo.deviceUniqueIdentifier;
        login.language      = GUIConfig.LangID;

        StringWriter            stream      = new StringWriterUtf8();
        XmlSerializer           serializer  = new XmlSerializer(typeof(PasswordForgottenRequest));
        serializer.Serialize(stream, login);

        HTTPRequest  httpPasswordRequest     = new HTTPRequest(new Uri(urlLicenseServerHttps), HTTPMethods.Post, null);
        httpPasswordRequest.AddField("method", "passwordforgotten");
        httpPasswordRequest.AddField("xml", stream.ToString());

        Debug.Log( "Send html message (user login) : " + stream.ToString()
                                            + " ===  To: " + urlLicenseServerHttp);

        httpPasswordRequest.Send();
        Debug.Log( "Send http request to password reset" );
        yield return StartCoroutine( httpPasswordRequest );
        Debug.Log( "Returned from password reset" );

        // A set Exception means the transport failed; code -1 carries its message.
        if (httpPasswordRequest.Exception != null)
        {
            Debug.Log( "httpPasswordRequest.Exception=" + httpPasswordRequest.Exception.Message );
            //Error
            onError(-1, httpPasswordRequest.Exception.Message);
        }
        else if ( ! string.IsNullOrEmpty(httpPasswordRequest.Response.DataAsText))
        {
            Debug.Log( "String.IsNullOrEmpty(httpPasswordRequest.Response.DataAsText = " +  string.IsNullOrEmpty(httpPasswordRequest.Response.DataAsText) );
            string  status = null;

            try
            {
                Debug.Log( "Try" );
                status = ParseStatusXML(httpPasswordRequest.Response.DataAsText);
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("ParseXML error:" + exc.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpPasswordRequest.Response.DataAsText);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    if (Debug.isDebugBuild)
                        Debug.Log("Password Forgotten error: " + error.code + ' ' + error.message);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            if ( ! string.IsNullOrEmpty(status))
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Password Forgotten success. Status = " + status.ToString());

                OnStatus(status);
            }
        }
    }

    /// <summary>
    /// Https password forgotten request method.
    /// </summary>
    /// <param name="email">Email.</param>
    /// <param name="OnStatus">On status.</param>
    /// <param name="onError">On error.</param>
    public void HttpPasswordForgottenRequest(string email, OnStatusSuccessListener onStatus, OnStatusError onError)
    {
        // Picks the transport from useHTTPS and returns at once. Results arrive later on the main
        // thread through onStatus or onError from the started coroutine.
        if (useHTTPS)
        {
            StartCoroutine(_HttpsPasswordForgottenRequest(email, onStatus, onError));
        }
        else{
            StartCoroutine(_HttpPasswordForgottenRequest(email, onStatus, onError));
        }
    }

    /// <summary>
    /// Httpps the login request.
    /// </summary>
    /// <returns>The login request.</returns>
    protected IEnumerator   _HttpLoginRequest(string email, string password, OnUserSuccessListener onLogin, OnUserError onError, string requestMethod)
    {
        // Posts a LoginRequest under requestMethod, which HttpLoginRequest sets to "login", and
        // expects a User document back. On success it installs the user as a signed-in USER,
        // writes User.xml and starts requests for reef licenses missing on disk before calling
        // onLogin. An <Errors> reply forwards the first error.
        LoginRequest    login = new LoginRequest();
        login.email         = email;
        login.password      = password;
        login.uuid          = SystemInfo.deviceUniqueIdentifier;
        login.language      = GUIConfig.LangID;

        StringWriter    stream      = new StringWriterUtf8();
        XmlSerializer   serializer  = new XmlSerializer(typeof(LoginRequest));
        serializer.Serialize(stream, login);

        WWWForm httpLoginForm = new WWWForm();
        httpLoginForm.AddField("method", requestMethod);
        httpLoginForm.AddField("xml", stream.ToString());
		
		Debug.Log( "Sent html message (user login) : " + httpLoginForm.ToString() 
		                                    + " ===  To: " + urlLicenseServerHttp);
        
        WWW httpLoginRequest = new WWW(urlLicenseServerHttp, httpLoginForm);
        yield return httpLoginRequest;

        if ( ! string.IsNullOrEmpty( httpLoginRequest.error))
        {
            onError(-1, httpLoginRequest.error);
            
        }
        else if ( ! string.IsNullOrEmpty(httpLoginRequest.text))
        {
			if (Debug.isDebugBuild) { Debug.Log(httpLoginRequest.text); }
			
            User    newUser = null;

            try
            {

                StringReader    streamReader    = new StringReader(httpLoginRequest.text);

				Debug.Log( "Response from server:" + httpLoginRequest.text );

                // ReadUserAsXml throws InvalidOperationException when the reply root is not
                // <User>, which sends an <Errors> reply into the catch below.
                newUser = ReadUserAsXml(streamReader);
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
					Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpLoginRequest.text);
                if ( 0 < errors.Length )
                {
					string logMessage = string.Empty;
                    ResponseError   error = errors[0];
                
					// requestMethod only chooses the log wording. Both cases forward the same code
					// and message.
					switch (requestMethod)
					{
						case "login":
							logMessage = "Login error: " + error.code + ' ' + error.message;
						break;
						case "register":
							logMessage = "Registration error: " + error.code + ' ' + error.message;
						break;
					}
					
					if (Debug.isDebugBuild)
                        Debug.Log(logMessage);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            if (newUser != null)
            {
                // A list holding only one empty reef entry becomes an empty list, so its Count
                // reflects real reefs for later checks.
                if ( newUser.license != null && newUser.license.reefs != null && newUser.license.reefs.Count == 1 && newUser.license.reefs[0].Equals(string.Empty) )
                {
                    newUser.license.reefs.Clear();
                }

                // Order matters. _userRole must be USER before SaveUser, which only writes for
                // that role. _user must be set before DownloadMissingReefLicenses reads
                // user.license and user.id.
                _user       = newUser;
                _userRole   = LoginStatus.USER;
                _userExpired = false;
                SaveUser();
                DownloadMissingReefLicenses();

                // onLogin runs after the license requests have only been started, so licenses may
                // still be arriving when it is called.
                onLogin(newUser);
            }
        }
    }

    /// <summary>
    /// Https login request method.
    /// </summary>
    /// <param name="email">Email.</param>
    /// <param name="password">Password.</param>
    /// <param name="onLogin">On login.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator   _HttpsLoginRequest(string email, string password, OnUserSuccessListener onLogin, OnUserError onError, string requestMethod)
    {
        // Mirrors _HttpLoginRequest over BestHTTP, with the same state updates in the same order
        // on success. Here the error text is written with LogError instead of Log.
        LoginRequest    login           = new LoginRequest();
        login.email         = email;
        login.password      = password;
        login.uuid          = SystemInfo.deviceUniqueIdentifier;
        login.language      = GUIConfig.LangID;

        StringWriter    stream          = new StringWriterUtf8();
        XmlSerializer   serializer      = new XmlSerializer(typeof(LoginRequest));
        serializer.Serialize(stream, login);

        HTTPRequest     httpLoginRequest = new HTTPRequest(new Uri(urlLicenseServerHttps), HTTPMethods.Post, null);
        httpLoginRequest.AddField("method", requestMethod);
        httpLoginRequest.AddField("xml", stream.ToString());

        Debug.Log( "Send html message (user login)"
                                            + "\n To: " + urlLicenseServerHttps);

        httpLoginRequest.Send();
        yield return StartCoroutine( httpLoginRequest );

        if (httpLoginRequest.Exception != null)
        {
            //Error
            onError(-1, httpLoginRequest.Exception.Message);
        }
        else if ( ! string.IsNullOrEmpty(httpLoginRequest.Response.DataAsText))
        {
            //Parse result.
            User    newUser = null;
            try
            {
                StringReader    streamReader        = new StringReader(httpLoginRequest.Response.DataAsText);
                Debug.Log( "Response from server:\n" + httpLoginRequest.Response.DataAsText );
                newUser = ReadUserAsXml(streamReader);
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpLoginRequest.Response.DataAsText);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    switch (requestMethod)
					{
						case "login":
                            if (Debug.isDebugBuild)
                                Debug.LogError("Login error [code " + error.code + "]:\n" +  error.message);
						break;
						case "register":
                            if (Debug.isDebugBuild)
                                Debug.LogError("Registration error [code " + error.code + "]:\n" + error.message);
						break;
					}
					
					if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            if (newUser != null)
            {
                if ( newUser.license != null && newUser.license.reefs != null && newUser.license.reefs.Count == 1 && newUser.license.reefs[0].Equals(string.Empty) )
                {
                    newUser.license.reefs.Clear();
                }

                _user       = newUser;
                _userRole   = LoginStatus.USER;
                _userExpired = false;
                SaveUser();
                DownloadMissingReefLicenses();
                
                onLogin(newUser);
            }
        }
    }

    /// <summary>
    /// Https registration request method.
    /// </summary>
    /// <param name="nickname">Nickname.</param>
    /// <param name="email">Email.</param>
    /// <param name="password">Password.</param>
    /// <param name="onRegistered">On registered.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator   _HttpRegistrationRequest(string nickname, string email, string password, OnUserRegisterSuccessListener onRegistered, OnUserError onError)
    {
        // Posts a RegistrationRequest with method "register". Only the exact status text "Pending
        // EMail Confirmation" counts as success and calls onRegistered. Registration does not sign
        // the user in and does not touch _user.
        string requestMethod    = "register";

        RegistrationRequest login = new RegistrationRequest();
        login.nickName      = nickname;
        login.email         = email;
        login.password      = password;
        login.uuid          = SystemInfo.deviceUniqueIdentifier;
        login.language      = GUIConfig.LangID;

        StringWriter        stream      = new StringWriterUtf8();
        XmlSerializer       serializer  = new XmlSerializer(typeof(RegistrationRequest));
        serializer.Serialize(stream, login);

        WWWForm httpLoginForm = new WWWForm();
        httpLoginForm.AddField("method", requestMethod);
        httpLoginForm.AddField("xml", stream.ToString());

        WWW httpLoginRequest = new WWW(urlLicenseServerHttp, httpLoginForm);
        yield return httpLoginRequest;

        string  status  = string.Empty;

        if ( ! string.IsNullOrEmpty( httpLoginRequest.error))
        {
            onError(-1, httpLoginRequest.error);
        }
        else if ( ! string.IsNullOrEmpty(httpLoginRequest.text))
        {
            try
            {
                status = ParseStatusXML(httpLoginRequest.text);
				
				if (Debug.isDebugBuild)
					Debug.Log("status: " + status);
            }
            catch (Exception exc)
            {
                // Any exception is caught here, and onError is called once with code 999 before
                // the error list is parsed, so an error reply produces two onError calls: 999
                // first, then the server's code.
                if (exc != null && exc.InnerException != null)
				{
					if (Debug.isDebugBuild)
						Debug.Log(exc.InnerException.Message);
                    onError(999, exc.InnerException.Message);
				}
				else
				{
                    onError(999, "Registration error");
					if (Debug.isDebugBuild)
						Debug.Log("Something went wrong, registration error");
				}

                ResponseError[] errors = ParseResponseErrorXML(httpLoginRequest.text);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    string logMessage = "Registration error: " + error.code + ' ' + error.message;
					if (Debug.isDebugBuild)
						Debug.Log(logMessage);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            // status stays empty after a failure, so the else branch also runs after an error and
            // only logs.
            if (status.Equals("Pending EMail Confirmation"))
            {
                onRegistered();
            }
			else
			{
				if (Debug.isDebugBuild)
					Debug.Log("registration status is not what it is supposed to be");
			}
        }
    }

    /// <summary>
    /// Https validation request method.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    public void HttpsValidationRequest(   
        string userId, string price, string subs, string store,
        string tid, string pid, string rec,
        OnValidationSuccessListener onSuccess, OnValidationErrorListener onError)
    {
        // Always uses BestHTTP over HTTPS, whatever useHTTPS says.
        StartCoroutine(_HttpsValidationRequest(userId, price, subs, store, tid, pid, rec, onSuccess, onError));
    }

    /// <summary>
    /// Https validation request method.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator _HttpsValidationRequest
        (string userId, string price, string subs, string store, string tid, string pid, string rec,
        OnValidationSuccessListener onSuccess, OnValidationErrorListener onError)
    {
        // Sends the purchase details as a ValidationRequest with method "validatepayment": price,
        // store, transaction id, product id and receipt, with subs written to the Type element.
        ValidationRequest   valRequest          = new ValidationRequest();
        valRequest.userId       = userId;
        valRequest.uuid         = SystemInfo.deviceUniqueIdentifier;
        valRequest.price        = price;
        valRequest.store        = store;

        valRequest.tid          = tid;
        valRequest.pid          = pid;
        valRequest.rec          = rec;
        valRequest.type         = subs;

        StringWriter    stream          = new StringWriterUtf8();
        XmlSerializer   serializer      = new XmlSerializer(typeof(ValidationRequest));
        serializer.Serialize(stream, valRequest);

        HTTPRequest     httpvalRequest  = new HTTPRequest(new Uri(urlLicenseServerHttps), HTTPMethods.Post, null);
        httpvalRequest.AddField("method", "validatepayment");
        httpvalRequest.AddField("xml", stream.ToString());

        if (Debug.isDebugBuild)
            Debug.Log("Sending string for verification: " + stream.ToString());

        httpvalRequest.Send();
        yield return StartCoroutine( httpvalRequest );

        if (Debug.isDebugBuild)
            Debug.Log("Response: " + httpvalRequest.Response.DataAsText);

        string status   = string.Empty;

        if (httpvalRequest.Exception != null)
        {
            onError(-1, httpvalRequest.Exception.Message);
        }
        else if ( ! string.IsNullOrEmpty(httpvalRequest.Response.DataAsText))
        {
            try
            {
                status = ParseStatusXML(httpvalRequest.Response.DataAsText);

                if (Debug.isDebugBuild)
                    Debug.Log("status: " + status);
            }
            catch (Exception exc)
            {
                if (exc != null && exc.InnerException != null)
                {
                    if (Debug.isDebugBuild)
                        Debug.LogError(exc.InnerException.Message);
                }
                else
                {
                    if (Debug.isDebugBuild)
                        Debug.LogError("Something went wrong, validation error");
                }

                ResponseError[] errors = ParseResponseErrorXML(httpvalRequest.Response.DataAsText);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    string logMessage = "Validation error: " + error.code + ' ' + error.message;
                    if (Debug.isDebugBuild)
                        Debug.Log(logMessage);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            // Any non-empty status counts as success, whatever its text. An empty or unparsed
            // status reports -1 "status not ok", so an error reply reaches onError twice: first
            // with the server's own code, then with -1.
            if ( ! string.IsNullOrEmpty(status))
            {
                onSuccess();
            }
            else
            {
                onError(-1, "status not ok");
                if (Debug.isDebugBuild)
                    Debug.Log("validation status is not what it is supposed to be: " + status);
            }
        }
    }

    /// <summary>
    /// Https registration request method.
    /// </summary>
    /// <param name="nickname">Nickname.</param>
    /// <param name="email">Email.</param>
    /// <param name="password">Password.</param>
    /// <param name="onRegistered">On registered.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator   _HttpsRegistrationRequest(string nickname, string email, string password, OnUserRegisterSuccessListener onRegistered, OnUserError onError)
    {
        // Mirrors _HttpRegistrationRequest over BestHTTP. In the catch path no extra 999 error is
        // sent, so a server error reaches onError once.
        RegistrationRequest login       = new RegistrationRequest();
        login.nickName                  = nickname;
        login.email                     = email;
        login.password                  = password;
        login.uuid                      = SystemInfo.deviceUniqueIdentifier;
        login.language                  = GUIConfig.LangID;

        StringWriter        stream      = new StringWriterUtf8();
        XmlSerializer       serializer  = new XmlSerializer(typeof(RegistrationRequest));
        serializer.Serialize(stream, login);

        HTTPRequest         httpLoginRequest = new HTTPRequest(new Uri(urlLicenseServerHttps), HTTPMethods.Post, null);
        httpLoginRequest.AddField("method", "register");
        httpLoginRequest.AddField("xml", stream.ToString());

        httpLoginRequest.Send();
        yield return StartCoroutine( httpLoginRequest );

        string  status  = string.Empty;

        if (httpLoginRequest.Exception != null)
        {
            //Error
            onError(-1, httpLoginRequest.Exception.Message);
        }
        else if ( ! string.IsNullOrEmpty(httpLoginRequest.Response.DataAsText))
        {
            try
            {
                status  = ParseStatusXML(httpLoginRequest.Response.DataAsText);

				if (Debug.isDebugBuild)
					Debug.Log("status: " + status);
            }
            catch (Exception exc)
            {
                if (exc != null && exc.InnerException != null)
				{
					if (Debug.isDebugBuild)
						Debug.Log(exc.InnerException.Message);
				}
				else
				{
					if (Debug.isDebugBuild)
						Debug.Log("Something went wrong, registration error");
				}

                ResponseError[] errors = ParseResponseErrorXML(httpLoginRequest.Response.DataAsText);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    string logMessage = "Registration error: " + error.code + ' ' + error.message;
					if (Debug.isDebugBuild)
						Debug.Log(logMessage);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            if (status.Equals("Pending EMail Confirmation"))
            {
                onRegistered();
            }
			else
			{
				if (Debug.isDebugBuild)
					Debug.Log("registration status is not what it is supposed to be");
			}
        }
    }

    public void HttpLoginRequest(string email, string password, OnUserSuccessListener onLogin, OnUserError onError)
    {
        // Both transports pass "login" as requestMethod. Registration uses its own coroutines
        // instead of this path.
        if (useHTTPS)
        {
            StartCoroutine(_HttpsLoginRequest(email, password, onLogin, onError, "login"));
        }
        else{
            StartCoroutine(_HttpLoginRequest(email, password, onLogin, onError, "login"));
        }
    }
    
    public void HttpRegistrationRequest(string nickname, string email, string password, OnUserRegisterSuccessListener onRegister, OnUserError onError)
    {
        if (useHTTPS)
        {
            StartCoroutine(_HttpsRegistrationRequest(nickname, email, password, onRegister, onError));
        }
        else{
            StartCoroutine(_HttpRegistrationRequest(nickname, email, password, onRegister, onError));
        }
    }

    /// <summary>
    /// Fetches the user by id with method "getuser" and replaces _user with the reply. Unlike
    /// login, it leaves _userRole and _userExpired as they are, does not write User.xml, and does
    /// not clear a single empty reef entry.
    /// </summary>
    protected IEnumerator   _HttpUserRequest(string userId, OnUserSuccessListener onUser, OnUserError onError)
    {
        UserRequest     userRequest     = new UserRequest();
        userRequest.userId      = userId;
        userRequest.uuid        = SystemInfo.deviceUniqueIdentifier;

        StringWriter    stream          = new StringWriterUtf8();
        XmlSerializer   serializer      = new XmlSerializer(typeof(UserRequest));
        serializer.Serialize(stream, userRequest);

        WWWForm httpUserForm = new WWWForm();
        httpUserForm.AddField("method", "getuser");
        httpUserForm.AddField("xml", stream.ToString());

        WWW httpUserRequest = new WWW(urlLicenseServerHttp, httpUserForm);
        yield return httpUserRequest;

        if ( ! string.IsNullOrEmpty( httpUserRequest.error))
        {
            onError(-1, httpUserRequest.error);
        }
        else if ( ! string.IsNullOrEmpty(httpUserRequest.text))
        {
            User    newUser = null;

            try
            {
                StringReader    streamReader    = new StringReader(httpUserRequest.text);

                newUser                         = ReadUserAsXml(streamReader);
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpUserRequest.text);
                if ( 0 < errors.Length )
                {
                    ResponseError   error           = errors[0];
                    string          logMessage      = "GetUser error: " + error.code + ' ' + error.message + ':' + userId;
                    if (Debug.isDebugBuild)
                        Debug.Log(logMessage);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            if (newUser != null)
            {
                _user = newUser;

				if (Debug.isDebugBuild)
	                _user.Print();

                // Runs after _user is replaced, so the missing licenses are worked out from the
                // fresh reef list and the fresh id.
                DownloadMissingReefLicenses();
                                
                onUser(newUser);
            }
        }
    }

    /// <summary>
    /// Https voucher request.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="voucher">Voucher.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    public void HttpsVoucherRequest(string userId, string voucher, OnVoucherSuccessListener onSuccess, OnVoucherError onError)
    {
        // Always uses BestHTTP over HTTPS, whatever useHTTPS says.
        StartCoroutine(_HttpsVoucherRequest(userId, voucher, onSuccess, onError));
    }

    /// <summary>
    /// Httping the voucher request.
    /// </summary>
    /// <returns>The voucher request.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="voucher">Voucher.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator _HttpsVoucherRequest(string userId, string voucher, OnVoucherSuccessListener onSuccess, OnVoucherError onError)
    {
        // Posts a CashVoucher with method "cashvoucher". Success means only that the reply
        // contains a Status element; its text is not read.
        VoucherRequest     userRequest     = new VoucherRequest();
        userRequest.userId  = userId;
        userRequest.uuid    = SystemInfo.deviceUniqueIdentifier;
        userRequest.code    = voucher;

        StringWriter    stream          = new StringWriterUtf8();
        XmlSerializer   serializer      = new XmlSerializer(typeof(VoucherRequest));
        serializer.Serialize(stream, userRequest);

        HTTPRequest  httpUserRequest    = new HTTPRequest(new Uri(urlLicenseServerHttps), HTTPMethods.Post, null);
        httpUserRequest.AddField("method", "cashvoucher");
        httpUserRequest.AddField("xml", stream.ToString());

        Debug.Log("request to url: " + httpUserRequest.CurrentUri + " ");

        httpUserRequest.Send();

        if (Debug.isDebugBuild)
            Debug.Log("voucher sended");

        yield return StartCoroutine(httpUserRequest);

        if (Debug.isDebugBuild)
            Debug.Log("returned");

        // success starts true, and each failure branch below clears it, so onSuccess runs only
        // when ParseStatusXML returned normally.
        bool    success = true;

        if (httpUserRequest.Exception != null)
        {
            onError(-1, httpUserRequest.Exception.Message);
            success = false;
        }
        else if (httpUserRequest.Response != null && ! string.IsNullOrEmpty(httpUserRequest.Response.DataAsText))
        {
            try
            {
                ParseStatusXML(httpUserRequest.Response.DataAsText);
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("InvalidOperationException in voucher response");
                
                success = false;
                
                if (Debug.isDebugBuild && exc.InnerException != null)
                    Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpUserRequest.Response.DataAsText);
                if (0 < errors.Length)
                {

                    ResponseError error = errors[0];
                    string logMessage = "GetUser error: " + error.code + ' ' + error.message + ':' + userId;
                    if (Debug.isDebugBuild)
                        Debug.Log(logMessage);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }
        }
        else
        {
            if (Debug.isDebugBuild)
                Debug.Log("response voucher null or empty");

            success = false;
            
            // An empty or missing response is reported with the fixed code 2 and the text "error".
            onError(2, "error"); //HARDCODED!!!

        }


        if(success)
        {
            onSuccess();
        }
    }

    /// <summary>
    /// Https user request.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="onUser">On user.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator   _HttpsUserRequest(string userId, OnUserSuccessListener onUser, OnUserError onError)
    {
        // Same as _HttpUserRequest over BestHTTP, except that the new user is printed before it is
        // installed.
        UserRequest     userRequest     = new UserRequest();
        userRequest.userId      = userId;
        userRequest.uuid        = SystemInfo.deviceUniqueIdentifier;

        StringWriter    stream          = new StringWriterUtf8();
        XmlSerializer   serializer      = new XmlSerializer(typeof(UserRequest));
        serializer.Serialize(stream, userRequest);

        HTTPRequest     httpUserRequest  = new HTTPRequest(new Uri(urlLicenseServerHttps), HTTPMethods.Post, null);
        httpUserRequest.AddField("method", "getuser");
        httpUserRequest.AddField("xml", stream.ToString());

        httpUserRequest.Send();
        yield return StartCoroutine( httpUserRequest );

        if (httpUserRequest.Exception != null)
        {
            //Error
            onError(-1, httpUserRequest.Exception.Message);
        }
        else if ( ! string.IsNullOrEmpty(httpUserRequest.Response.DataAsText))
        {
            User    newUser = null;

            try
            {
                StringReader    streamReader    = new StringReader(httpUserRequest.Response.DataAsText);

                newUser                         = ReadUserAsXml(streamReader);
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpUserRequest.Response.DataAsText);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    string          logMessage      = "GetUser error: " + error.code + ' ' + error.message + ':' + userId;
                    if (Debug.isDebugBuild)
                        Debug.Log(logMessage);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            if (newUser != null)
            {
				if (Debug.isDebugBuild)
               		newUser.Print();
					
                // As in _HttpUserRequest, only _user changes; the role and the User.xml file stay
                // as they were.
                _user = newUser;
                DownloadMissingReefLicenses();

                onUser(newUser);
            }
        }
    }

    /// <summary>
    /// Https the user request.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="onUser">On user.</param>
    /// <param name="onError">On error.</param>
    public void HttpUserRequest(string userId, OnUserSuccessListener onUser, OnUserError onError)
    {
        if (useHTTPS)
        {
            StartCoroutine(_HttpsUserRequest(userId, onUser, onError));
        }
        else
        {
            StartCoroutine(_HttpUserRequest(userId, onUser, onError));
        }
    }

    /// <summary>
    /// Folder for User.xml and LoginData.xml under Application.persistentDataPath. SaveUser and
    /// SaveAutoLoginData create it when it is missing.
    /// </summary>
    public static string GetUserPath()
    {
        char directorySep = Path.DirectorySeparatorChar;
        string userPath = Application.persistentDataPath + directorySep + "User";

        return userPath;
    }

    /// <summary>
    /// Returns null when LoginData.xml is missing or cannot be read, without throwing. Debug builds
    /// log which of the two cases happened.
    /// </summary>
    public static LoginData LoadAutoLoginData()
    {
        LoginData   data = null;

        char directorySep = Path.DirectorySeparatorChar;
        string userPath = GetUserPath();
        string loginDataPath = userPath + directorySep + "LoginData.xml";
        try
        {
            StreamReader    streamReader    = new StreamReader(loginDataPath);
            XmlSerializer   serializer      = new XmlSerializer(typeof(LoginData));
            data = serializer.Deserialize(streamReader) as LoginData;
            streamReader.Close();
        }
        catch (FileNotFoundException)
        {
            if (Debug.isDebugBuild)
                Debug.Log("No LoginData.xml available: " + loginDataPath);
        }
        catch (Exception exc)
        {
            if (Debug.isDebugBuild)
                Debug.Log("LoginData.xml could not be read:" + exc.Message);
        }

        return data;
    }

    /// <summary>
    /// Overwrites LoginData.xml after creating the User folder if needed. File and serialisation
    /// exceptions propagate to the caller.
    /// </summary>
    public static void  SaveAutoLoginData(LoginData loginData)
    {
        char    directorySep    = Path.DirectorySeparatorChar;
        string  userPath        = GetUserPath();
        string  loginDataPath   = userPath + directorySep + "LoginData.xml";

        if ( ! Directory.Exists(userPath))
        {
            Directory.CreateDirectory(userPath);
        }

        StreamWriter    streamWriter    = new StreamWriter(loginDataPath);
        XmlSerializer   serializer      = new XmlSerializer(typeof(LoginData));
        serializer.Serialize(streamWriter, loginData);
        streamWriter.Close();
    }

    /// <summary>
    /// A missing file is not an error. Logout calls this first.
    /// </summary>
    public static void  DeleteAutoLoginData()
    {
        char    directorySep    = Path.DirectorySeparatorChar;
        string  userPath        = GetUserPath();
        string  loginDataPath   = userPath + directorySep + "LoginData.xml";

        if (File.Exists(loginDataPath))
        {
            File.Delete(loginDataPath);
        }
    }

    /// <summary>
    /// Serialisation errors are logged in debug builds and not rethrown, so SaveUser does not fail
    /// because of them.
    /// </summary>
    public static void  WriteUserAsXml(TextWriter stream, User user)
    {
        try
        {
            XmlSerializer   serializer  = new XmlSerializer(typeof(User));
            serializer.Serialize(stream, user);
        }
        catch (Exception exc)
        {
            if (Debug.isDebugBuild)
                Debug.Log("Error in WriteUserAsXml" + exc.Message);
        }
    }

    /// <summary>
    /// Throws InvalidOperationException for XML whose root is not &lt;User&gt; or that does not
    /// match the User layout. The network handlers rely on this exception to switch to error
    /// parsing.
    /// </summary>
    public static User  ReadUserAsXml(TextReader stream)
    {
        XmlSerializer   serializer  = new XmlSerializer(typeof(User));
        User            user        = serializer.Deserialize(stream) as User;

        return user;
    }

    /// <summary>
    /// Reads the reef's license file and verifies it for the current user id and this device. A
    /// missing file, a null user or any read error is caught and gives false.
    /// </summary>
    public bool UserHasValidReefLicense(string reefId)
    {
        try
        {
            StreamReader        textReader  = new StreamReader(GetReefLicencePath(reefId), Encoding.Default);
            License             license     = new License();

            // ReadLicense closes the StreamReader, including on failure.
            bool    verified = ReadLicense(textReader, license, rsaLicenseInfo, user.id);

            if (Debug.isDebugBuild)
            {
                if (verified)
                {
                    Debug.Log("User has valid license for reef : " + reefId);
                }
                else
                {
                    Debug.Log("User has NO valid license for reef : " + reefId);
                }
            }
            return verified;
        }
        catch (Exception exc)
        {
            Debug.Log(exc.Message);
            return false;
        }
    }

    public void SendLoginEvent()
    {
        FlurryEvents.OnLogin(_userRole);
    }

    /// <summary>
    /// Restores the user from User.xml. The user is accepted only if its expiration exists, its
    /// signature verifies for this device, and the date is not yet past. On success the role is
    /// USER, or USER_OFFLINE when LoginScreen.offlineLogin is set. A failed check drops the user
    /// and sets _userExpired, and a missing or unreadable file gives no user. Returns whether a
    /// user is now loaded.
    /// </summary>
    public bool LoadUser()
    {
        User    newUser     = null;
        bool    updateNeed  = false;
        LoginStatus newRole = LoginStatus.NONE;
        char    directorySep= Path.DirectorySeparatorChar;
        string  userPath    = GetUserPath();
        string  userFile    = userPath + directorySep + "User.xml";

        try
        {
            StreamReader    streamReader    = new StreamReader(userFile);

            newUser                         = ReadUserAsXml(streamReader);

            if( ! LoginScreen.offlineLogin)
            {
                newRole     = LoginStatus.USER;
            }
            else
            {
                newRole     = LoginStatus.USER_OFFLINE;
            }

            streamReader.Close();
            // A missing expiration element leaves expiration null, which counts as expired and
            // requires a fresh login.
            if(newUser.expiration == null || ! VerifyUserExpiration(newUser.expiration, rsaLicenseInfo) )
            {
                newUser     = null;
                newRole     = LoginStatus.NONE;
                updateNeed  = true;
            }
            else if( UserExpirationThirtyDay(newUser.expiration)
                     && ( (! PlayerPrefs.HasKey("ThirtyDayWarning")) || (! PlayerPrefs.GetString("ThirtyDayWarning").Equals("DONE")) ) )
            {
                // Reached only inside the last 30 days, and only while the preference is not
                // "DONE". Writing "DONE" right away makes this happen once, until the preference
                // is cleared.
                shouldDisplayThirtyDayWarning = true;
                PlayerPrefs.SetString("ThirtyDayWarning", "DONE");
            }
            else
            {
                shouldDisplayThirtyDayWarning = false;
            }

        }
        catch (FileNotFoundException)
        {
            if (Debug.isDebugBuild)
                Debug.Log("No User.xml available: " + userFile);
            newUser     = null;
            newRole     = LoginStatus.NONE;
        }
        catch (Exception exc)
        {
            if (Debug.isDebugBuild)
                Debug.Log("User.xml could not be read:" + exc.Message);
            newUser     = null;
            newRole     = LoginStatus.NONE;
        }

        _user           = newUser;
        _userRole       = newRole;
        _userExpired    = updateNeed;

        return (newUser != null);
    }

    public bool LoadGuestUser()
    {
        User    newUser     = null;
        LoginStatus newRole     = LoginStatus.NONE;

        // A missing Guest asset leaves textResource null. Reading .text then throws inside the
        // try, and the catch turns that into "no user".
        TextAsset   textResource    = Resources.Load("Guest") as TextAsset;
        try
        {
            StringReader    textReader  = new StringReader(textResource.text);

            newUser     = ReadUserAsXml(textReader);
            newRole     = LoginStatus.GUEST;

            if (Debug.isDebugBuild)
            {
                newUser.Print();
            }
        }
        catch (Exception exc)
        {
            if (Debug.isDebugBuild)
                Debug.Log("Guest.xml could not be read:" + exc.Message);
            newUser     = null;
            newRole     = LoginStatus.NONE;
        }

        _user       = newUser;
        _userRole   = newRole;

        return (newUser != null);
    }

    /// <summary>
    /// Writes User.xml only when userRole reads USER, so guests, offline users and the no-user
    /// state are never saved to disk.
    /// </summary>
    public void SaveUser()
    {
        if (userRole == LoginStatus.USER)
        {
            char    directorySep    = Path.DirectorySeparatorChar;
            string  userPath        = GetUserPath();
            string  userFile        = userPath + directorySep + "User.xml";

            if ( ! Directory.Exists(userPath))
            {
                Directory.CreateDirectory(userPath);
            }

            StreamWriter    streamWriter    = new StreamWriter(userFile);
            WriteUserAsXml(streamWriter, user);
            streamWriter.Close();
        }
    }

    public void DeleteUser()
    {
        char    directorySep    = Path.DirectorySeparatorChar;
        string  userPath        = GetUserPath();
        string  userFile        = userPath + directorySep + "User.xml";

        if (File.Exists(userFile))
        {
            File.Delete(userFile);
        }
    }

    /// <summary>
    /// Removes the auto-login data, the whole license folder and User.xml, then clears the
    /// in-memory state. Errors while deleting licenses are logged, while errors deleting the other
    /// two files propagate.
    /// </summary>
    public void Logout()
    {
        DeleteAutoLoginData();
        DeleteUserLicenses();
        DeleteUser();

        _user        = null;
        _userRole    = LoginStatus.NONE;
        _userExpired = false;
    }
    
    /// <summary>
    /// Deletes the license tree recursively. Exceptions are caught and logged, so Logout continues
    /// past this step.
    /// </summary>
    public void  DeleteUserLicenses()
    {
        if( Directory.Exists( GetUserLicencesPath() ) )
        {
            try
            {
                Directory.Delete( GetUserLicencesPath(), true );

                if( UnityEngine.Debug.isDebugBuild )
                    UnityEngine.Debug.Log( "licenses deleted" + GetUserLicencesPath() );
            }
            catch( Exception e )
            {
                UnityEngine.Debug.Log( "Exception in DeleteUserLicenses" + e.Message );
            }
        }
        else
        {
            if( UnityEngine.Debug.isDebugBuild )
                UnityEngine.Debug.Log( "license folder not found" + GetUserLicencesPath() );
        }
    }

    /// <summary>
    /// Example: reef id "EG_MPN001" maps to &lt;licenses root&gt;/Reefs/EG/EG_MPN001.license, the
    /// region folder being the text before the first underscore. An id without '_' makes
    /// _ExtractRegionFromReefId throw.
    /// </summary>
    public static string GetReefLicencePath(string reefId)
    {
        char    directorySep    = Path.DirectorySeparatorChar;
        string  licensesPath    = GetUserLicencesPath();

        string  licenseFile     = licensesPath 
                                  + directorySep + "Reefs"
                                  + directorySep + _ExtractRegionFromReefId(reefId)
                                  + directorySep + reefId + ".license";

        return licenseFile;
    }

    /// <summary>
    /// Lists the reef ids that have a license file on disk. It scans each region folder under Reefs
    /// for *.license and takes each file name without its extension. File contents are neither read
    /// nor verified.
    /// </summary>
    public static string[]  FetchUserReefLicensesOverview()
    {
        List<string>        overviewList    = new List<string>();

        char    directorySep    = Path.DirectorySeparatorChar;
        string  licensesPath    = GetUserLicencesPath();
        
        string  licenseReefDirPath = licensesPath + directorySep + "Reefs";

        if (Directory.Exists(licenseReefDirPath))
        {
            string[]    regionDirPaths  = Directory.GetDirectories(licenseReefDirPath);
            foreach (string regionDirPath in regionDirPaths)
            {
                string[]    licenseFilePaths    = Directory.GetFiles(regionDirPath, "*.license");
                foreach (string licenseFilePath in licenseFilePaths)
                {
                    int     folderEnd   = licenseFilePath.LastIndexOf(directorySep);
                    // Also checks '/', because paths can mix separators; the later of the two
                    // positions marks the end of the folder part.
                    int     folderEnd2  = licenseFilePath.LastIndexOf('/');
                    if (folderEnd2 > folderEnd)
                    {
                        folderEnd   = folderEnd2;
                    }
                    int     beg = (0 <= folderEnd) ? folderEnd + 1 : 0;

                    int     licenseEnd  = licenseFilePath.LastIndexOf(".license");
                    // A name without ".license" uses the rest of the path. A file named just
                    // ".license" gives licenseEnd equal to beg and is skipped by the next test.
                    if (licenseEnd < 0)
                    {
                        licenseEnd  = licenseFilePath.Length;
                    }
                    if (licenseEnd > beg)
                    {
                        string  reefId  = licenseFilePath.Substring(beg, licenseEnd - beg);
                        overviewList.Add(reefId);
                    }
                }
            }
        }

        return overviewList.ToArray();
    }

    /// <summary>
    /// Compares the user's reef list with the license files on disk and requests only the missing
    /// ones, in a single batch. Empty ids are skipped, and nothing is sent when every license is
    /// present. Presence is judged by file name alone, so a file counts as present whether or not
    /// it verifies.
    /// </summary>
    public void  DownloadMissingReefLicenses()
    {
        Dictionary<string, bool>    availableLicenses   = new Dictionary<string, bool>();

        string[]    licesnseReefs   = FetchUserReefLicensesOverview();

        foreach (string licenseReefId in licesnseReefs)
        {
            availableLicenses[licenseReefId]    = true;
        }

        List<string>    missingLicenses = new List<string>();
        if (user != null && user.license != null)
        {
            foreach (string userReefId in user.license.reefs)
            {
                if ( ! userReefId.Equals(string.Empty))
                {
                    if ( ! availableLicenses.ContainsKey(userReefId) || ! availableLicenses[userReefId])
                    {
                        missingLicenses.Add(userReefId);
                    }
                }
            }
        }

        if (0 < missingLicenses.Count)
        {
            // user.id is sent as the owner. The response handlers later check each license against
            // user.id again.
            HttpReefLicenseRequest(user.id, missingLicenses.ToArray());
        }
    }

    /// <summary>
    /// Writes the license text to the reef's path only if the resolved full path stays inside the
    /// licenses root, so a reef id containing ".." or separators that escape the root is refused.
    /// It then adds the reef to the in-memory user if it is not listed yet; User.xml is not
    /// rewritten here. All errors are logged, not thrown.
    /// </summary>
    public void SaveReefLicence(string reefId, string licenseStr)
    {
        try
        {
            // The trailing separator is trimmed and then exactly one is added, so the prefix test
            // cannot match a sibling folder whose name merely starts with "Licenses".
            string  licensesRoot = Path.GetFullPath(GetUserLicencesPath()).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string  licenseFile = Path.GetFullPath(GetReefLicencePath(reefId));
            if ( ! licenseFile.StartsWith(licensesRoot, StringComparison.Ordinal))
            {
                throw new ArgumentException("Invalid reef id: " + reefId);
            }
            string  dirPath     = Path.GetDirectoryName(licenseFile);
            if ( ! Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            File.WriteAllText(licenseFile, licenseStr);

            // HasReefLicense comes first because AddReefLicense appends without checking for
            // duplicates.
            if (_user != null && ! _user.HasReefLicense(reefId))
            {
                _user.AddReefLicense(reefId);
            }
        }
        catch (Exception exc)
        {
            Debug.Log("error while saving reef license: " + exc);
        }
    }

    /// <summary>
    /// Adds the buy reef license success listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void AddBuyReefLicenseSuccessListener(OnBuyReefLicenseSuccessListener listener)
    {
        _onBuyReefLicenseSuccess += listener;
    }

    /// <summary>
    /// Removes the buy reef license success listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void RemoveBuyReefLicenseSuccessListener(OnBuyReefLicenseSuccessListener listener)
    {
        _onBuyReefLicenseSuccess -= listener;
    }

    /// <summary>
    /// Ons the buy reef license success.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="credits">Credits.</param>
    /// <param name="reefIds">Reef identifiers.</param>
    private void    OnBuyReefLicenseSuccess(string userId, float credits, string reefId)
    {
        // Called by the buy coroutines after the caller's own onBuyLicense callback, and only when
        // that callback is not null.
        if (_onBuyReefLicenseSuccess != null)
        {
            _onBuyReefLicenseSuccess(userId, credits, reefId);
        }
    }

    /// <summary>
    /// Adds the reef license success listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void AddReefLicenseSuccessListener(OnReefLicenseSuccessListener listener)
    {
        _onReefLicenseSuccess += listener;
    }

    /// <summary>
    /// Removes the reef license success listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void RemoveReefLicenseSuccessListener(OnReefLicenseSuccessListener listener)
    {
        _onReefLicenseSuccess -= listener;
    }

    /// <summary>
    /// Ons the reef license success.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="reefIds">Reef identifiers.</param>
    public void OnReefLicenseSuccess(string userId, string[] reefIds)
    {
        if (_onReefLicenseSuccess != null)
        {
            _onReefLicenseSuccess(userId, reefIds);
        }
    }

    /// <summary>
    /// Adds the reef license error listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void AddReefLicenseErrorListener(OnReefLicenseErrorListener listener)
    {
        _onReefLicenseError += listener;
    }

    /// <summary>
    /// Removes the reef license error listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void RemoveReefLicenseErrorListener(OnReefLicenseErrorListener listener)
    {
        _onReefLicenseError -= listener;
    }

    /// <summary>
    /// Ons the reef license error.
    /// </summary>
    /// <param name="error">Error.</param>
    public void OnReefLicenseError(int errorCode, string error)
    {
        if (_onReefLicenseError != null)
        {
            _onReefLicenseError(errorCode, error);
        }
    }
    
    /// <summary>
    /// Http reef license request.
    /// </summary>
    /// <returns>The license request.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="reefIds">Reef identifiers.</param>
    protected IEnumerator _HttpReefLicenseRequest(string userId, string[] reefIds)
    {
        // Requests signed licenses for several reefs with method "getlicense". Each returned
        // license is checked for the current user and this device before it is saved, and
        // unverified ones are dropped without an error. If any verified, the user's credits take
        // the server value and OnReefLicenseSuccess lists only those ids. Failures go to the
        // OnReefLicenseError listeners rather than to a per-call callback.
        LicenseRequest    license     = new LicenseRequest();
        license.userId   = userId;
        license.uuid     = SystemInfo.deviceUniqueIdentifier;
        license.reefIds  = reefIds;

        StringWriter        stream      = new StringWriterUtf8();
        XmlSerializer       serializer  = new XmlSerializer(typeof(LicenseRequest));
        serializer.Serialize(stream, license);

        WWWForm     httpLicenseForm     = new WWWForm();
        httpLicenseForm.AddField("method", "getlicense");
        httpLicenseForm.AddField("xml", stream.ToString());

        WWW httpLicenseRequest = new WWW(urlLicenseServerHttp, httpLicenseForm);
        yield return httpLicenseRequest;

        // A transport failure reaches the global error listeners with code -1.
        if ( ! string.IsNullOrEmpty( httpLicenseRequest.error))
        {
            OnReefLicenseError(-1, httpLicenseRequest.error);
        }
        else if ( ! string.IsNullOrEmpty(httpLicenseRequest.text))
        {
            LicenseResponse    licenseResponse = null;

            try
            {
                StringReader    streamReader        = new StringReader(httpLicenseRequest.text);

                XmlSerializer   serializerResponse  = new XmlSerializer(typeof(LicenseResponse));
                licenseResponse                     = serializerResponse.Deserialize(streamReader) as LicenseResponse;
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpLicenseRequest.text);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    if (Debug.isDebugBuild)
                        Debug.Log("License error: " + error.code + ' ' + error.message);
                    OnReefLicenseError(error.code, error.message);
                }
            }

            if (licenseResponse != null)
            {
                List<string>    verifiedReefIds = new List<string>();
                
                foreach (ReefLicense reefLicense in licenseResponse.reefLicenses)
                {
                    License     licenseOut      = new License();
                    StringReader    textReader  = new StringReader(reefLicense.license);
                    // Verification uses user.id from the current user, not the userId argument, so
                    // each license must match whoever is signed in when the reply arrives.
                    bool        verified        = ReadLicense(textReader, licenseOut, rsaLicenseInfo, user.id);
                    if (verified)
                    {
                        //add reef id to local user;
                        try
                        {
                            SaveReefLicence(reefLicense.reefId, reefLicense.license);

                            verifiedReefIds.Add(reefLicense.reefId);
                        }
                        catch (Exception exc)
                        {
                            Debug.Log("Exception while trying to save license" + exc);
                        }
                    }
                }

                // Credits are updated only when at least one license verified. A reply with none
                // leaves the stored credits untouched.
                if (0 < verifiedReefIds.Count)
                {
                    if (_user != null)
                    {
                        _user.credits   = licenseResponse.credits;
                    }
                    OnReefLicenseSuccess(userId, verifiedReefIds.ToArray());
                }
            }
        }
    }
    
    /// <summary>
    /// Https reef license request.
    /// </summary>
    /// <returns>The https reef license request.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="reefIds">Reef identifiers.</param>
    protected IEnumerator _HttpsReefLicenseRequest(string userId, string[] reefIds)
    {
        // Same flow as _HttpReefLicenseRequest over BestHTTP, without the extra try around
        // SaveReefLicence; that method catches its own errors.
        LicenseRequest    license             = new LicenseRequest();
        license.userId      = userId;
        license.uuid        = SystemInfo.deviceUniqueIdentifier;
        license.reefIds     = reefIds;

        StringWriter    stream          = new StringWriterUtf8();
        XmlSerializer   serializer      = new XmlSerializer(typeof(LicenseRequest));
        serializer.Serialize(stream, license);

        HTTPRequest     httpLicenseRequest  = new HTTPRequest(new Uri(urlLicenseServerHttps), HTTPMethods.Post, null);
        httpLicenseRequest.AddField("method", "getlicense");
        httpLicenseRequest.AddField("xml", stream.ToString());

        httpLicenseRequest.Send();
        yield return StartCoroutine( httpLicenseRequest );

        if (httpLicenseRequest.Exception != null)
        {
            //Error
            OnReefLicenseError(-1, httpLicenseRequest.Exception.Message);
        }
        else if ( ! string.IsNullOrEmpty(httpLicenseRequest.Response.DataAsText))
        {
            LicenseResponse licenseResponse             = null;

            try
            {
                StringReader    streamReader            = new StringReader(httpLicenseRequest.Response.DataAsText);

                XmlSerializer   serializerResponse      = new XmlSerializer(typeof(LicenseResponse));
                licenseResponse                         = serializerResponse.Deserialize(streamReader) as LicenseResponse;
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpLicenseRequest.Response.DataAsText);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    if (Debug.isDebugBuild)
                        Debug.Log("License error: " + error.code + ' ' + error.message);
                    OnReefLicenseError(error.code, error.message);
                }
            }

            if (licenseResponse != null)
            {
                List<string>        verifiedReefIds = new List<string>();
                
                foreach (ReefLicense reefLicense in licenseResponse.reefLicenses)
                {
                    License     licenseOut      = new License();
                    StringReader textReader     = new StringReader(reefLicense.license);
                    bool        verified        = ReadLicense(textReader, licenseOut, rsaLicenseInfo, user.id);
                    if (verified)
                    {
                        SaveReefLicence(reefLicense.reefId, reefLicense.license);

                        verifiedReefIds.Add(reefLicense.reefId);
                    }
                }

                if (0 < verifiedReefIds.Count)
                {
                    if (_user != null)
                    {
                        _user.credits   = licenseResponse.credits;
                    }
                    OnReefLicenseSuccess(userId, verifiedReefIds.ToArray());
                }
            }
        }
    }

    /// <summary>
    /// Https the reef license request.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="reefIds">Reef identifiers.</param>
    public void HttpReefLicenseRequest(string userId, string[] reefIds)
    {
		// Also started automatically by DownloadMissingReefLicenses after login and after user
		// fetches. The outcome is reported only through the reef license listeners.
		if (Debug.isDebugBuild)
			Debug.Log("HttpReefLicenseRequest");
		
        if (useHTTPS)
        {
            StartCoroutine(_HttpsReefLicenseRequest(userId, reefIds));
        }
        else
        {
            StartCoroutine(_HttpReefLicenseRequest(userId, reefIds));
        }
    }

    /// <summary>
    /// Https request to edit the given user.
    /// </summary>
    /// <param name="user">User.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator _HttpEditUserRequest(User user, OnEditUserSuccessListener onSuccess, OnEditUserError onError)
    {
        // Sends the profile fields for user.id with method "edituser": nick name, organization,
        // certificate, AMV, tank and profile image. The returned User goes to onSuccess, but _user
        // is not replaced, so the caller decides whether to adopt it.
        EditRequest    editRequest  = new EditRequest();
        editRequest.userId          = user.id;
        editRequest.amv             = user.amv;
        editRequest.tank            = user.tank;
        editRequest.profileImage    = user.profileImage;
        editRequest.nickName        = user.nickName;
        editRequest.organization    = user.organization;
        editRequest.certificate     = user.certificate;
        editRequest.uuid            = SystemInfo.deviceUniqueIdentifier;

        StringWriter        stream          = new StringWriterUtf8();
        XmlSerializer       serializer      = new XmlSerializer(typeof(EditRequest));
        serializer.Serialize(stream, editRequest);

        WWWForm     httpUserForm    = new WWWForm();
        httpUserForm.AddField("method", "edituser");
        httpUserForm.AddField("xml", stream.ToString());

        WWW httpUserRequest = new WWW(urlLicenseServerHttp, httpUserForm);
        yield return httpUserRequest;

        if ( ! string.IsNullOrEmpty( httpUserRequest.error))
        {
            onError(-1, httpUserRequest.error);
        }
        else if ( ! string.IsNullOrEmpty(httpUserRequest.text))
        {
            User    newUser = null;

            try
            {
                StringReader    streamReader    = new StringReader(httpUserRequest.text);

                newUser                         = ReadUserAsXml(streamReader);
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpUserRequest.text);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    onError(error.code, error.message);
                }
            }

            if (newUser != null)
            {
                onSuccess(newUser);
            }
        }
    }

    /// <summary>
    /// Https request to edit the given user.
    /// </summary>
    /// <param name="user">User.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator _HttpsEditUserRequest(User user, OnEditUserSuccessListener onSuccess, OnEditUserError onError)
    {
        // Same request as _HttpEditUserRequest over BestHTTP. The Response is null-checked before
        // its text is read.
        EditRequest    editRequest  = new EditRequest();
        editRequest.userId          = user.id;
        editRequest.amv             = user.amv;
        editRequest.tank            = user.tank;
        editRequest.profileImage    = user.profileImage;
        editRequest.nickName        = user.nickName;
        editRequest.organization    = user.organization;
        editRequest.certificate     = user.certificate;
        editRequest.uuid            = SystemInfo.deviceUniqueIdentifier;

        StringWriter        stream          = new StringWriterUtf8();
        XmlSerializer       serializer      = new XmlSerializer(typeof(EditRequest));
        serializer.Serialize(stream, editRequest);

        HTTPRequest     httpUserRequest = new HTTPRequest(new Uri(urlLicenseServerHttps), HTTPMethods.Post, null);
        httpUserRequest.AddField("method", "edituser");
        httpUserRequest.AddField("xml", stream.ToString());
        // Only this request switches BestHTTP to its alternate SSL handler; the other HTTPS
        // requests here keep the library default.
        httpUserRequest.UseAlternateSSL = true;
        
        httpUserRequest.Send();
        yield return StartCoroutine( httpUserRequest );

        if (httpUserRequest.Exception != null)
        {
            if (Debug.isDebugBuild)
                Debug.Log ("exception" + httpUserRequest.Exception.Message);
            onError(-1, httpUserRequest.Exception.Message);
        }
        else if (httpUserRequest.Response != null && !string.IsNullOrEmpty(httpUserRequest.Response.DataAsText))
        {
            User    newUser = null;
            try
            {
                StringReader    streamReader    = new StringReader(httpUserRequest.Response.DataAsText);

                newUser                         = ReadUserAsXml(streamReader);
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpUserRequest.Response.DataAsText);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    onError(error.code, error.message);
                }
            }

            if (newUser != null)
            {
                onSuccess(newUser);
            }
        }
    }

    /// <summary>
    /// Https request to edit the given user.
    /// </summary>
    /// <param name="user">User.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    public void EditUserRequest(User user, OnEditUserSuccessListener onEditSuccess, OnEditUserError onError)
    {
        if (useHTTPS)
        {
            StartCoroutine(_HttpsEditUserRequest(user, onEditSuccess, onError));
        }
        else
        {
            StartCoroutine(_HttpEditUserRequest(user, onEditSuccess, onError));
        }
    }

    /// <summary>
    /// Reads every child node of the root &lt;Prices&gt; element as a count of hundredths and
    /// divides it by 100, keeping document order; for example, a child with text 499 gives 4.99.
    /// Child element names are not checked, and any non-numeric child throws FormatException from
    /// float.Parse.
    /// </summary>
    protected List<float> ParsePriceResponse(string response)
    {
        List<float> newPrices = new List<float>();
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(response);

        XmlNode node = doc.SelectSingleNode("/Prices");
        if (node == null || node.NodeType != XmlNodeType.Element)
        {
            throw new InvalidOperationException("Xml root node <Prices> not found");
        }
        if(node.HasChildNodes)
        {
            for(int i = 0; i < node.ChildNodes.Count; i++)
            {
                newPrices.Add( float.Parse(node.ChildNodes[i].InnerText) / 100f);
            }
        }

        return newPrices;
    }

    /// <summary>
    /// Https request to get prices, if user has credits, additional options available
    /// </summary>
    /// <param name="onPricesReady">On success.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator   _HttpsGetPricesRequest(OnGetPricesSuccessListener onPricesReady, OnGetPricesError onError)
    {
        // Posts a GetPricesRequest with method "getprices" over WWW to urlLicenseServerHttp,
        // whatever useHTTPS says. It reads user.id, so a user must be loaded. Success needs at
        // least one price. An error reply reports the server error and then code 2 "no prices
        // found", and an empty reply reports code 2.
        GetPricesRequest    pricesRequest   = new GetPricesRequest();
        pricesRequest.uuid                  = SystemInfo.deviceUniqueIdentifier;
        // The platform tag is sent in upper case, while bundleServerPlattform uses lower case.
        pricesRequest.plattform             = "STANDALONE";
        pricesRequest.userId                = user.id;

        StringWriter        stream          = new StringWriterUtf8();
        XmlSerializer       serializer      = new XmlSerializer(typeof(GetPricesRequest));
        serializer.Serialize(stream, pricesRequest);

        WWWForm     form    = new WWWForm();
        form.AddField("method", "getprices");
        form.AddField("xml", stream.ToString());

        WWW httpPriceReq    = new WWW(urlLicenseServerHttp, form);
        yield return httpPriceReq;

        if (!string.IsNullOrEmpty(httpPriceReq.error))
        {
            onError(-1, httpPriceReq.error);
        }
        else if (!string.IsNullOrEmpty(httpPriceReq.text))
        {
            List<float> prices = new List<float>();
            try
            {
                prices = ParsePriceResponse(httpPriceReq.text);
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("ParseXML error:" + exc.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpPriceReq.text);
                if (0 < errors.Length)
                {
                    ResponseError error = errors[0];
                    if (Debug.isDebugBuild)
                        Debug.Log("Get Prices error: " + error.code + ' ' + error.message);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            if(prices.Count > 0)
            {
                onPricesReady(prices);
            }
            else
            {
                onError(2, "no prices found");
            }
        }
        else
        {
            onError(2, "Response Text = null or 0 length");
        }
    }

    /// <summary>
    /// Https the promGetPricesRequest method.
    /// </summary>
    /// <param name="onPricesReady">On Success - returns list of floats.</param>
    /// <param name="onError">On error.</param>
    public void HttpGetPricesRequest(OnGetPricesSuccessListener onPricesReady, OnGetPricesError onError)
    {
        // The only entry point for prices. It always starts the WWW coroutine.
        StartCoroutine(_HttpsGetPricesRequest(onPricesReady, onError));
    }

    /// <summary>
    /// Asks the server, with method "deleteuuid", to remove this device identifier from user.id.
    /// The reply is read only as an error list: code 923 calls onDelete, and any other code goes to
    /// onError. Both calls sit inside the onError null check, and a reply with no errors calls
    /// neither callback.
    /// </summary>
    protected IEnumerator _HttpRemoveDeviceRequest(User user, OnDeleteSuccessListener onDelete, OnDeleteError onError)
    {
        DeleteRequest  deleteRequest  = new DeleteRequest();
        deleteRequest.reference       = user.id;
        deleteRequest.uuid            = SystemInfo.deviceUniqueIdentifier;

        StringWriter        stream          = new StringWriterUtf8();
        XmlSerializer       serializer      = new XmlSerializer(typeof(DeleteRequest));
        serializer.Serialize(stream, deleteRequest);

        WWWForm     httpRemoveForm    = new WWWForm();
        httpRemoveForm.AddField("method", "deleteuuid");
        httpRemoveForm.AddField("xml", stream.ToString());

        WWW httpRemoveRequest = new WWW(urlLicenseServerHttp, httpRemoveForm);
        yield return httpRemoveRequest;

        if (!string.IsNullOrEmpty(httpRemoveRequest.error))
        {
            onError(-1, httpRemoveRequest.error);
        }
        else if (!string.IsNullOrEmpty(httpRemoveRequest.text))
        {
            ResponseError[] errors = ParseResponseErrorXML(httpRemoveRequest.text);
            if ( 0 < errors.Length )
            {
                ResponseError error = errors[0];
                if (onError != null)
                {

                    // 923 is the one error code handled as success here.
                    if (error.code == 923)
                    {
                        onDelete();
                    }
                    else
                    {
                        if (Debug.isDebugBuild)
                            Debug.Log("UUID deletion error: " + error.code + ' ' + error.message);

                        onError(error.code, error.message);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Same flow as _HttpRemoveDeviceRequest over BestHTTP, with the same handling of code 923.
    /// </summary>
    protected IEnumerator _HttpsRemoveDeviceRequest(User user, OnDeleteSuccessListener onDelete, OnDeleteError onError)
    {
        DeleteRequest  deleteRequest  = new DeleteRequest();
        deleteRequest.reference       = user.id;
        deleteRequest.uuid            = SystemInfo.deviceUniqueIdentifier;

        StringWriter        stream          = new StringWriterUtf8();
        XmlSerializer       serializer      = new XmlSerializer(typeof(DeleteRequest));
        serializer.Serialize(stream, deleteRequest);

        HTTPRequest     httpRemoveRequest = new HTTPRequest(new Uri(urlLicenseServerHttps), HTTPMethods.Post, null);
        httpRemoveRequest.AddField("method", "deleteuuid");
        httpRemoveRequest.AddField("xml", stream.ToString());

        if (Debug.isDebugBuild)
            Debug.Log("xml sent: " + stream);

        if (Debug.isDebugBuild)
            Debug.Log(httpRemoveRequest.Uri);
        
        httpRemoveRequest.Send();
        yield return StartCoroutine(httpRemoveRequest);
        
        if (Debug.isDebugBuild)
            Debug.Log("resposne: " + httpRemoveRequest.Response.DataAsText);

        if (httpRemoveRequest.Exception != null)
        {
            onError(-1, httpRemoveRequest.Exception.Message);
        }
        else if ( ! string.IsNullOrEmpty(httpRemoveRequest.Response.DataAsText))
        {
            ResponseError[] errors = ParseResponseErrorXML(httpRemoveRequest.Response.DataAsText);
            if ( 0 < errors.Length )
            {
                ResponseError error = errors[0];
                if (onError != null)
                {
                    if (error.code == 923)
                    {
                        onDelete();
                    }
                    else
                    {
                        if (Debug.isDebugBuild)
                            Debug.Log("UUID deletion error: " + error.code + ' ' + error.message);
                        onError(error.code, error.message);
                    }
                }
            }
        }
    }

    public void HttpRemoveDeviceRequest(User user, OnDeleteSuccessListener onDelete, OnDeleteError onError)
    {
        if (useHTTPS)
        {
            StartCoroutine(_HttpsRemoveDeviceRequest(user, onDelete, onError));
        }
        else
        {
            StartCoroutine(_HttpRemoveDeviceRequest(user, onDelete, onError));
        }
    }

    /// <summary>
    /// Https request to buy the license for the given reef.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="reefId">Reef identifier.</param>
    /// <param name="onBuyLicense">On success.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator _HttpBuyReefLicenseRequest(string userId, string reefId, OnBuyReefLicenseSuccessListener onBuyLicense, OnReefLicenseErrorListener onError)
    {
        // Buys one reef license with method "buylicense". The reply has the same License layout as
        // the getlicense reply and is verified and saved the same way. On success the global
        // OnReefLicenseSuccess listeners fire first. Then onBuyLicense and the buy listeners
        // receive the server's user id, credits and the first verified reef id.
        BuyLicenseRequest    buyLicense  = new BuyLicenseRequest();
        buyLicense.userId   = userId;
        buyLicense.uuid     = SystemInfo.deviceUniqueIdentifier;
        buyLicense.reefId   = reefId;

        StringWriter        stream          = new StringWriterUtf8();
        XmlSerializer       serializer      = new XmlSerializer(typeof(BuyLicenseRequest));
        serializer.Serialize(stream, buyLicense);

        WWWForm     httpBuyLicenseForm  = new WWWForm();
        httpBuyLicenseForm.AddField("method", "buylicense");
        httpBuyLicenseForm.AddField("xml", stream.ToString());

        WWW httpBuyLicenseRequest = new WWW(urlLicenseServerHttp, httpBuyLicenseForm);
        yield return httpBuyLicenseRequest;

        if ( ! string.IsNullOrEmpty(httpBuyLicenseRequest.error))
        {
            onError(-1, httpBuyLicenseRequest.error);
        }
        else if ( ! string.IsNullOrEmpty(httpBuyLicenseRequest.text))
        {
            LicenseResponse    licenseResponse = null;

            try
            {
                StringReader    streamReader            = new StringReader(httpBuyLicenseRequest.text);

                XmlSerializer   serializerResponse      = new XmlSerializer(typeof(LicenseResponse));
                licenseResponse                         = serializerResponse.Deserialize(streamReader) as LicenseResponse;
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpBuyLicenseRequest.text);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    if (Debug.isDebugBuild)
                        Debug.Log("Buy license error: " + error.code + ' ' + error.message);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            if (licenseResponse != null)
            {
                List<string>    verifiedReefIds = new List<string>();
                
                foreach (ReefLicense reefLicense in licenseResponse.reefLicenses)
                {
                    License     licenseOut      = new License();
                    StringReader textReader     = new StringReader(reefLicense.license);
                    bool        verified        = ReadLicense(textReader, licenseOut, rsaLicenseInfo, user.id);
                    if (verified)
                    {
                        SaveReefLicence(reefLicense.reefId, reefLicense.license);

                        verifiedReefIds.Add(reefLicense.reefId);
                    }
                }

                if (0 < verifiedReefIds.Count)
                {
                    if (_user != null)
                    {
                        _user.credits = licenseResponse.credits;
                    }
                    OnReefLicenseSuccess(userId, verifiedReefIds.ToArray());
                    // The buy listeners run only when a caller callback is supplied, so passing
                    // null for onBuyLicense also silences them.
                    if (onBuyLicense != null)
                    {
                        onBuyLicense(licenseResponse.userId, licenseResponse.credits, verifiedReefIds[0]);
                        OnBuyReefLicenseSuccess(licenseResponse.userId, licenseResponse.credits, verifiedReefIds[0]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Https request to buy the license for the given reef, without prices, because free licences are buyable as well for theuser, who has credits.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="reefId">Reef identifier.</param>
    /// <param name="onBuyLicense">On success.</param>
    /// <param name="onError">On error.</param>
    protected IEnumerator _HttpsBuyReefLicenseRequest(string userId, string reefId, OnBuyReefLicenseSuccessListener onBuyLicense, OnReefLicenseErrorListener onError)
    {
        // Mirrors _HttpBuyReefLicenseRequest over BestHTTP, with the same order of listener calls
        // on success.
        BuyLicenseRequest    buyLicense  = new BuyLicenseRequest();
        buyLicense.userId   = userId;
        buyLicense.uuid     = SystemInfo.deviceUniqueIdentifier;
        buyLicense.reefId   = reefId;

        StringWriter            stream          = new StringWriterUtf8();
        XmlSerializer           serializer      = new XmlSerializer(typeof(BuyLicenseRequest));
        serializer.Serialize(stream, buyLicense);

        HTTPRequest     httpBuyLicenseRequest   = new HTTPRequest(new Uri(urlLicenseServerHttps), HTTPMethods.Post, null);
        httpBuyLicenseRequest.AddField("method", "buylicense");
        httpBuyLicenseRequest.AddField("xml", stream.ToString());

        httpBuyLicenseRequest.Send();
        yield return StartCoroutine( httpBuyLicenseRequest );

        if (httpBuyLicenseRequest.Exception != null)
        {
            onError(-1, httpBuyLicenseRequest.Exception.Message);
        }
        else if ( ! string.IsNullOrEmpty(httpBuyLicenseRequest.Response.DataAsText))
        {
            LicenseResponse    licenseResponse = null;

            try
            {
                StringReader    streamReader            = new StringReader(httpBuyLicenseRequest.Response.DataAsText);

                XmlSerializer   serializerResponse      = new XmlSerializer(typeof(LicenseResponse));
                licenseResponse                         = serializerResponse.Deserialize(streamReader) as LicenseResponse;
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild)
                    Debug.Log(exc.InnerException.Message);

                ResponseError[] errors = ParseResponseErrorXML(httpBuyLicenseRequest.Response.DataAsText);
                if ( 0 < errors.Length )
                {
                    ResponseError   error = errors[0];
                    if (Debug.isDebugBuild)
                        Debug.Log("Buy license error: " + error.code + ' ' + error.message);
                    if (onError != null)
                    {
                        onError(error.code, error.message);
                    }
                }
            }

            if (licenseResponse != null)
            {
                List<string>        verifiedReefIds = new List<string>();
                
                foreach (ReefLicense reefLicense in licenseResponse.reefLicenses)
                {
                    License     licenseOut      = new License();
                    StringReader textReader     = new StringReader(reefLicense.license);
                    bool        verified        = ReadLicense(textReader, licenseOut, rsaLicenseInfo, user.id);
                    if (verified)
                    {
                        SaveReefLicence(reefLicense.reefId, reefLicense.license);

                        verifiedReefIds.Add(reefLicense.reefId);
                    }
                }

                if (0 < verifiedReefIds.Count)
                {
                    if (_user != null)
                    {
                        _user.credits = licenseResponse.credits;
                    }

                    OnReefLicenseSuccess(userId, verifiedReefIds.ToArray());
                    if (onBuyLicense != null)
                    {
                        onBuyLicense(licenseResponse.userId, licenseResponse.credits, verifiedReefIds[0]);
                        OnBuyReefLicenseSuccess(licenseResponse.userId, licenseResponse.credits, verifiedReefIds[0]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Http Method to check a payment at an external payment provider.
    /// </summary>
    /// <param name="paymentRef">Payment reference.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    public void HttpCheckPayment(string paymentRef, OnPaymentSuccessListener onSuccess, OnPaymentErrorListener onError)
    {
        // Polls a payment's state with a GET to the license host plus
        // InAppShopManager.transactionStatusURL, with TransactionID in the query. paymentRef goes
        // into the URL as given, so it must already be URL-safe.
        if (useHTTPS)
        {
            StartCoroutine(_HttpsCheckPayment(paymentRef, onSuccess, onError));
        }
        else
        {
            StartCoroutine(_HttpCheckPayment(paymentRef, onSuccess, onError));
        }
    }

    /// <summary>
    /// Http request to check the given payment.
    /// </summary>
    /// <param name="paymentRef">Payment reference.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    private IEnumerator _HttpCheckPayment(string paymentRef, OnPaymentSuccessListener onSuccess, OnPaymentErrorListener onError)
    {
        // The reply is plain text, not XML. Only the exact text "Complete" calls onSuccess; every
        // other text, including "Pending" and "Canceled", goes to onError together with that text.
        WWW    httpCheckPaymentRequest = new WWW(urlLicenseServerHttp + InAppShopManager.transactionStatusURL + "?TransactionID=" + paymentRef);
        yield return httpCheckPaymentRequest;
        
        if( httpCheckPaymentRequest.error != null)
        {
            onError(paymentRef, httpCheckPaymentRequest.error);
        }
        else if (!string.IsNullOrEmpty(httpCheckPaymentRequest.text))
        {
            // A case-sensitive exact match, so surrounding whitespace or a trailing newline in the
            // reply falls into the default error branch.
            switch(httpCheckPaymentRequest.text)
            {
                case "no TransactionID given":
                onError(paymentRef, httpCheckPaymentRequest.text);
                break;
                case "Transaction not Found":
                onError(paymentRef, httpCheckPaymentRequest.text);
                break;
                case "Canceled":
                onError(paymentRef, httpCheckPaymentRequest.text);
                break;
                case "Pending":
                onError(paymentRef, httpCheckPaymentRequest.text);
                break;
                case "Complete":
                onSuccess(paymentRef);
                break;
                default:
                onError(paymentRef, httpCheckPaymentRequest.text);
                break;
            }
        }
        else
        {
            onError(paymentRef, "response null or empty");
        }        
    }

    /// <summary>
    /// Httpss the check payment.
    /// </summary>
    /// <returns>IEnumerator.</returns>
    /// <param name="paymentRef">Payment reference.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    private IEnumerator _HttpsCheckPayment(string paymentRef, OnPaymentSuccessListener onSuccess, OnPaymentErrorListener onError)
    {
        // Same GET and reply handling as _HttpCheckPayment over BestHTTP.
        HTTPRequest    httpCheckPaymentRequest = new HTTPRequest(new Uri(urlLicenseServerHttps + InAppShopManager.transactionStatusURL + "?TransactionID=" + paymentRef), HTTPMethods.Get, null);
        
		httpCheckPaymentRequest.Send();

        yield return StartCoroutine(httpCheckPaymentRequest);
        
        if(httpCheckPaymentRequest.Exception != null)
        {
            // Here the error text is Exception.ToString(), which includes the stack trace, not the
            // Message used by the other handlers.
            onError(paymentRef, httpCheckPaymentRequest.Exception.ToString());
        }
        else if (!string.IsNullOrEmpty(httpCheckPaymentRequest.Response.DataAsText))
        {
            switch(httpCheckPaymentRequest.Response.DataAsText)
            {
                case "no TransactionID given":
                onError(paymentRef, httpCheckPaymentRequest.Response.DataAsText);
                break;
                case "Transaction not Found":
                onError(paymentRef, httpCheckPaymentRequest.Response.DataAsText);
                break;
                case "Canceled":
                onError(paymentRef, httpCheckPaymentRequest.Response.DataAsText);
                break;
                case "Pending":
                onError(paymentRef, httpCheckPaymentRequest.Response.DataAsText);
                break;
                case "Complete":
                onSuccess(paymentRef);
                break;
                default:
                onError(paymentRef, httpCheckPaymentRequest.Response.DataAsText);
                break;
            }
        }
        else
        {
            onError(paymentRef, "response null or empty");
        }        
    }

    /// <summary>
    /// Https request to buy the license for the given reef, without prices, because free licences are buyable as well for theuser, who has credits.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="reefId">Reef identifier.</param>
    /// <param name="onBuy">On success.</param>
    /// <param name="onError">On error.</param>
    public void HttpBuyReefLicenseRequest(string userId, string reefId, OnBuyReefLicenseSuccessListener onBuy, OnReefLicenseErrorListener onError)
    {
        if (useHTTPS)
        {
            StartCoroutine(_HttpsBuyReefLicenseRequest(userId, reefId, onBuy, onError));
        }
        else
        {
            StartCoroutine(_HttpBuyReefLicenseRequest(userId, reefId, onBuy, onError));
        }
    }

    /// <summary>
    /// Linear search for the first item with the same id and the same type, using string equality;
    /// returns -1 when there is none. AddDownload does not reject duplicates, so when two entries
    /// are equal only the first is found, updated or removed.
    /// </summary>
    protected int _FindDownloadIndex(string itemType, string itemId)
    {
        int     downloadIndex   = -1;
        int     count           = _downloads.Count;
        for (int i = 0; i < count; ++i)
        {
            DownloadItem downloadItem   = _downloads[i];
            if (downloadItem.itemId == itemId && downloadItem.itemType == itemType)
            {
                downloadIndex   = i;
                break;
            }
        }
        return downloadIndex;
    }

    /// <summary>
    /// Determines if a download with the given item type and identifier is registered.
    /// </summary>
    /// <returns><c>true</c>, if download was registered, <c>false</c> otherwise.</returns>
    /// <param name="itemType">Item type.</param>
    /// <param name="itemId">Item identifier.</param>
    public bool HasDownload(string itemType, string itemId)
    {
        int     downloadIndex   = _FindDownloadIndex(itemType, itemId);

        return (0 <= downloadIndex);
    }

    /// <summary>
    /// Gets the number of downloads registered for the given type.
    /// </summary>
    /// <returns>The download count.</returns>
    /// <param name="itemType">Item type.</param>
    public int GetDownloadCount(string itemType)
    {
        // A null or empty itemType counts every item; otherwise only items of that type are
        // counted.
        int     totalCount  = _downloads.Count;

        if (string.IsNullOrEmpty(itemType))
        {
            return totalCount;
        }

        int     downloadCount   = 0;
        for (int i = 0; i < totalCount; ++i)
        {
            DownloadItem    downloadItem    = _downloads[i];
            if (downloadItem.itemType == itemType)
            {
                downloadCount += 1;
            }
        }
        return downloadCount;
    }

    /// <summary>
    /// Adds the download.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    /// <param name="itemId">Item identifier.</param>
    public void AddDownload(string itemType, string itemId)
    {
        // Starts at progress 0. The list is created if Awake has not created it yet, and the item
        // is appended even when the same type and id are already registered.
        DownloadItem    newDownload = new DownloadItem();
        newDownload.itemType    = itemType;
        newDownload.itemId      = itemId;
        newDownload.progress    = 0.0f;

        if (_downloads == null)
        {
            _downloads  = new List<DownloadItem>();
        }
        _downloads.Add(newDownload);
    }

    /// <summary>
    /// Removes the download.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    /// <param name="itemId">Item identifier.</param>
    public void RemoveDownload(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId)
    {
        // Removes only the first matching entry. An unknown pair is ignored, so removing twice is
        // harmless.
        int     downloadIndex   = _FindDownloadIndex(itemType, itemId);
        if (0 <= downloadIndex)
        {
            _downloads.RemoveAt(downloadIndex);
        }
    }

    /// <summary>
    /// Sets the download progress.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="progress">Progress.</param>
    public void SetDownloadProgress(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, float progress)
    {
        // Unknown pairs are ignored, so progress updates that arrive after removal are dropped.
        int     downloadIndex   = _FindDownloadIndex(itemType, itemId);
        if (0 <= downloadIndex)
        {
            _downloads[downloadIndex].progress  = progress;
        }
    }

    /// <summary>
    /// Gets the download progress.
    /// </summary>
    /// <returns>The download progress.</returns>
    /// <param name="itemType">Item type.</param>
    /// <param name="itemId">Item identifier.</param>
    public float GetDownloadProgress(string itemType, string itemId)
    {
        // An unregistered item reads 0, the same as an item that was just added.
        float   progress        = 0.0f;

        int     downloadIndex   = _FindDownloadIndex(itemType, itemId);
        if (0 <= downloadIndex)
        {
            progress    = _downloads[downloadIndex].progress;
        }
        return progress;
    }

    /// <summary>
    /// Gets the overall download progress.
    /// </summary>
    /// <returns>The overall download progress.</returns>
    public float GetDownloadsOverallProgress(string itemType)
    {
		// Plain average of each matching item's progress, not weighted by size: items at 0.2 and
		// 1.0 give 0.6, and no matching items give 0. Finished items are removed by the download
		// coroutine, so they drop out of the average.
		float   count       = 0.0f;
        float   total       = 0.0f;

        int     totalCount  = _downloads.Count;
        for (int i = 0; i < totalCount; ++i)
        {
            DownloadItem    downloadItem    = _downloads[i];
            if (string.IsNullOrEmpty(itemType) || downloadItem.itemType == itemType)
            {
                total   += downloadItem.progress;
                count   += 1.0f;
            }
        }
        return ((0.0f < count) ? (total / count) : 0.0f);
    }

    /// <summary>
    /// Adds the download start listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void AddDownloadStartListener(OnDownloadStartListener listener)
    {
        _onDownloadStart    += listener;
    }

    /// <summary>
    /// Removes the download start listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void RemoveDownloadStartListener(OnDownloadStartListener listener)
    {
        _onDownloadStart    -= listener;
    }

    /// <summary>
    /// Ons the download start.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    /// <param name="itemId">Item identifier.</param>
    public void OnDownloadStart(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId)
    {
        // The public raisers are invoked by _DownloadFromWWW from inside its coroutine, so
        // listeners run on the main thread during that frame's step.
        if (_onDownloadStart != null)
        {
            _onDownloadStart(itemType, reefBundleType, itemId);
        }
    }

    /// <summary>
    /// Adds the download progress listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void AddDownloadProgressListener(OnDownloadProgressListener listener)
    {
        _onDownloadProgress += listener;
    }

    /// <summary>
    /// Removes the download progress listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void RemoveDownloadProgressListener(OnDownloadProgressListener listener)
    {
        _onDownloadProgress -= listener;
    }

    /// <summary>
    /// Ons the download progress.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="progress">Progress.</param>
    public void OnDownloadProgress(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, float progress)
    {
        if (_onDownloadProgress != null)
        {
            _onDownloadProgress(itemType, reefBundleType, itemId, progress);
        }
    }

    /// <summary>
    /// Adds the download complete listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void AddDownloadCompleteListener(OnDownloadCompleteListener listener)
    {
        _onDownloadComplete += listener;
    }

    /// <summary>
    /// Removes the download complete listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void RemoveDownloadCompleteListener(OnDownloadCompleteListener listener)
    {
        _onDownloadComplete -= listener;
    }   

    /// <summary>
    /// Ons the download complete.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    /// <param name="itemId">Item identifier.</param>
    public void OnDownloadComplete(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, WWW itemDownload)
    {
        // Listeners receive the finished WWW object itself to read the payload from.
        if (_onDownloadComplete != null)
        {
            _onDownloadComplete(itemType, reefBundleType, itemId, itemDownload);
        }
    }

    /// <summary>
    /// Adds the download error listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void AddDownloadErrorListener(OnDownloadErrorListener listener)
    {
        _onDownloadError += listener;
    }

    /// <summary>
    /// Removes the download error listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void RemoveDownloadErrorListener(OnDownloadErrorListener listener)
    {
        _onDownloadError -= listener;
    }

    /// <summary>
    /// Ons the download error.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="itemUrl">Item URL.</param>
    /// <param name="error">Error.</param>
    public void OnDownloadError(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, string itemUrl, string error)
    {
        if (_onDownloadError != null)
        {
            _onDownloadError(itemType, reefBundleType, itemId, itemUrl, error);
        }
    }

    /// <summary>
    /// Adds the download cancel listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void AddDownloadCancelListener(OnDownloadCancelListener listener)
    {
        _onDownloadCancel += listener;
    }

    /// <summary>
    /// Removes the download cancel listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void RemoveDownloadCancelListener(OnDownloadCancelListener listener)
    {
        _onDownloadCancel -= listener;
    }

    /// <summary>
    /// Ons the download cancel.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    /// <param name="itemId">Item identifier.</param>
    public void OnDownloadCancel(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId)
    {
        if (_onDownloadCancel != null)
        {
            _onDownloadCancel(itemType, reefBundleType, itemId);
        }
    }

    /// <summary>
    /// Fetches itemUrl with WWW and reports on it each frame until it is done or cancelled. On
    /// cancel the WWW is disposed, the item removed and OnDownloadCancel raised. After the loop, an
    /// error raises OnDownloadError and removes the item, while success raises a final progress of
    /// 1 and then OnDownloadComplete.
    /// </summary>
    protected IEnumerator _DownloadFromWWW(string itemUrl, string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId)
    {
        WWW itemDownload    = new WWW(itemUrl);
        // OnDownloadStart fires right after the WWW is created, before any progress event.
        OnDownloadStart(itemType, reefBundleType, itemId);
        
        while ( ! itemDownload.isDone)
        {
            // Cancel is matched by id only, through two static flags that other classes set. A
            // cancel for a reef id stops a download of that id whatever its item type.
            if ((ReefDownloadList.cancel && itemId == ReefDownloadList.cancelItemId) || (LicenseManager.cancel && LicenseManager.reefId == itemId))
            {
                itemDownload.Dispose();

                RemoveDownload(itemType, reefBundleType, itemId);
                OnDownloadCancel(itemType, reefBundleType, itemId);

                break;
            }
            
            SetDownloadProgress(itemType, reefBundleType, itemId, itemDownload.progress);
            OnDownloadProgress(itemType, reefBundleType, itemId, itemDownload.progress);

            // Returning null resumes the coroutine on the next frame, so progress is polled once
            // per frame.
            yield return null;
        }

        try
        {
            if (!string.IsNullOrEmpty(itemDownload.error))
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Download error: " + itemDownload.error + '-' + itemType + '-' + itemId);
                // The error listeners run before the item is removed, so during the call they can
                // still find it registered.
                OnDownloadError(itemType, reefBundleType, itemId, itemUrl, itemDownload.error);
                RemoveDownload(itemType, reefBundleType, itemId);
            }
            else
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Download complete: " + itemType + '-' + itemId + " (" + itemUrl + ')');

                // Listeners see a final progress of exactly 1 before the completion event. The
                // item is removed only after the listeners have run, so GetDownloadProgress still
                // finds it during OnDownloadComplete.
                SetDownloadProgress(itemType, reefBundleType, itemId, 1f);
                OnDownloadProgress(itemType, reefBundleType, itemId, 1f);
                OnDownloadComplete(itemType, reefBundleType, itemId, itemDownload);

                RemoveDownload(itemType, reefBundleType, itemId);
            }
        }
        catch(NullReferenceException wwwError)
        {
            if (Debug.isDebugBuild)
                Debug.Log(wwwError);
        }
    }

    public void DownloadFromWWW(string itemUrl, string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId)
    {
        // The item is registered before the coroutine starts, so HasDownload and the progress
        // queries see it immediately.
        AddDownload(itemType, itemId);
        StartCoroutine(_DownloadFromWWW(itemUrl, itemType, reefBundleType, itemId));
    }

    //
    // Static Methods
    //

    private static string   _RemoveWhiteSpaceFromString(string str)
    {
        // Removes every run of whitespace anywhere in the string, not just at the ends; "ab 12\n
        // cd" becomes "ab12cd".
        string  removeWhiteSpacePattern   = @"\s+";
        return Regex.Replace(str, removeWhiteSpacePattern, string.Empty).Trim();
    }

    /// <summary>
    /// Decodes two hex digits per byte, in upper or lower case; "0aFF" gives the bytes 0x0A and
    /// 0xFF. An odd length makes the last Substring throw ArgumentOutOfRangeException, and a
    /// non-hex pair throws FormatException.
    /// </summary>
    private static byte[]   _ConvertHexStringToBin(string hexStr)
    {
        int     len     = hexStr.Length;
        byte[]  dataBin = new byte[len/2];
        for (int i = 0; i < len; i += 2)
        {
            string  hexCode = hexStr.Substring(i, 2);
            dataBin[i/2]    = (byte)( ( int.Parse(hexCode, System.Globalization.NumberStyles.HexNumber) ) );
        }
        return dataBin;
    }

    /// <summary>
    /// Lowercase output with two digits per byte, keeping a leading zero; the bytes 0x0A and 0xFF
    /// give "0aff".
    /// </summary>
    private static string   _ConvertBinToHexString(byte[] dataBin)
    {
        int         len = dataBin.Length;
        StringBuilder dataStr   = new StringBuilder(len * 2);
        for (int i = 0; i < len; i += 1)
        {
            dataStr.AppendFormat("{0:x2}", dataBin[i]);
        }
        return dataStr.ToString();
    }
    
    /// <summary>
    /// Encrypt with false uses PKCS#1 v1.5 padding. That caps the input at the key size in bytes
    /// minus 11, so a longer UTF-8 password throws CryptographicException.
    /// </summary>
    protected static byte[] _EncryptWithPasswordKey(string dataStr)
    {
        RSACryptoServiceProvider    csp         = new RSACryptoServiceProvider();
        csp.ImportParameters(_rsaPasswordInfo);

        byte[]      dataBin = Encoding.UTF8.GetBytes(dataStr);
        
        byte[]      encrBin = csp.Encrypt(dataBin, false);
        
        return encrBin;
    }

    /// <summary>
    /// Returns the text before the first underscore, so "EG_MPN001" gives "EG". With no underscore,
    /// IndexOf returns -1 and Substring throws.
    /// </summary>
    protected static string _ExtractRegionFromReefId(string reefId)
    {
        int     regionEnd   = reefId.IndexOf("_");
        string  regionId    = reefId.Substring(0, regionEnd);

        return regionId;
    }
    

	void CheckAssetsInStreamingAssets()
	{
        HashSet<string> reefIds = GetReefsInStreamingAssets();
        reefsInStreamingAssets = new List<string>();
        reefsInStreamingAssets.AddRange(reefIds);    
    }



    /// <summary>
    /// Starts from the current reefsInStreamingAssets. For each *.bundle file in the region's
    /// install folder whose name has at least three underscore-separated parts, it adds the first
    /// two parts joined by '_'. "EG_MPN001_x.bundle" adds "EG_MPN001", while "EG_MPN001.bundle"
    /// adds nothing. A missing folder returns the seed set unchanged.
    /// </summary>
    public HashSet<string>  GetReefsInStreamingAssets()
    {
        string                  reefInBundlesPath   = ReefConfig.InstallDataLocation.ReefsPath + regionId;
        DirectoryInfo           reefInBundlesDir    = new DirectoryInfo(reefInBundlesPath);
        HashSet<string>         licensedReefs       = new HashSet<string>(reefsInStreamingAssets);
        if ( ! reefInBundlesDir.Exists)
        {
            return licensedReefs;
        }

        FileInfo[]              reefBundles         = reefInBundlesDir.GetFiles("*.bundle");
        if (reefBundles.Length == 0)
        {
            // An existing but empty folder is logged as an error, and the seed set is returned.
            Debug.LogError("No reef bundles in StreamingAssets found: " + reefInBundlesPath);
        }
        foreach (FileInfo reefBundleFile in reefBundles)
        {
            string      reefBundleId    = reefBundleFile.Name;
            string[]    parts           = reefBundleId.Split('_');
            // A file name without any underscore throws IndexOutOfRangeException here, before the
            // length test runs.
            string      regionLicenseId = parts[0] + '_' + parts[1];
            if (parts.Length > 2)
            {
                licensedReefs.Add(regionLicenseId);
            }
        }
        return licensedReefs;

    }



    /// <summary>
    /// Exact, case-sensitive match against the list as it was last set. The folder is not scanned
    /// again.
    /// </summary>
    public bool IsReefInStreamingAssets(string reefId)
    {
        foreach (string shippedReefId in reefsInStreamingAssets)
        {
            if (reefId == shippedReefId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Exact, case-sensitive match against showcaseReefs.
    /// </summary>
    public bool IsAlwaysAccessibleReef(string reefId)
    {
        foreach (string showcaseReefId in showcaseReefs)
        {
            if (reefId == showcaseReefId)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Same test as HasDownload, with the arguments in the other order. It enumerates _downloads
    /// directly, so it needs Awake to have created the list.
    /// </summary>
    public bool GetIfReefIsDownloading(string reefId, string itemType)
    {
        foreach (DownloadItem download in _downloads)
        {
            if (download.itemType != itemType)
            {
                continue;
            }

            if(download.itemId == reefId)
            {
                return true;
            }
        }
        return false;
    }

    //--- MEMORY WARNING EVENT
    private void ReceivediOSMemoryWarning(string msg)
    {
        Debug.LogWarning("Application received Memory Warning!");
        System.GC.Collect();
    }
    
    //
    // MonoBehaviour
    //
    #region UNITY
    void    Awake()
    {
        if(Debug.isDebugBuild)
            Debug.Log("AppConfig AWAKE");
        
        // Keeps the screen from dimming for as long as the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        // Assigned first, so later code in this Awake and in other components can reach the
        // singleton through instance.
        SingletonBehaviour<AppConfig>.instance = this;
        
        if (releaseBuild)
        {
            Logger.Inject(ReleaseLogSettings);
        }
        else
        {
            Logger.Inject(DevelopmentLogSettings);
        }
        
        // With a blank User in place, getters such as userId return that object's null fields
        // rather than the empty-string fallback. userRole reads NONE because _userRole still holds
        // its default.
        User    defaultUser     = new User();
        _user                   = defaultUser;
        
        // With no stored language, a German system language selects "Deutsch" and every other
        // language selects "English". Both branches then apply AppSettings.langId through
        // GUIConfig.SetLanguageId.
        if(AppSettings.GetInstance().language != null)
        {  
            GUIConfig.SetLanguageId(AppSettings.GetInstance().langId);
        }
        else
        {
            if(Debug.isDebugBuild)
                Debug.Log("else in appsettings is running");
            
            if(Application.systemLanguage == SystemLanguage.German)
            {
                AppSettings.GetInstance().language = "Deutsch";
            }
            else if (Application.systemLanguage == SystemLanguage.English)
            {
                AppSettings.GetInstance().language = "English";
            }
            else
            {
                AppSettings.GetInstance().language = "English";
            }
            
            GUIConfig.SetLanguageId(AppSettings.GetInstance().langId);
        }
				
        // The object survives scene loads, so its state, listeners and running coroutines persist
        // across scene changes.
        DontDestroyOnLoad(gameObject);
        
        // Created here, after the singleton is assigned. Any list that AddDownload created before
        // Awake is replaced.
        _downloads              = new List<DownloadItem>();
        reefId                  = startReefId;
        
        FlurryEvents.UserStartedApp();
    }
	
    void Start()
    {
        // Start runs after Awake, so the mirror list and the singleton are ready when the version
        // check begins.
        CheckAppVersion();
        Resolution[]    resolutions     = Screen.resolutions;
        // Switches to fullscreen at the last entry of Screen.resolutions.
        Screen.SetResolution(resolutions[resolutions.Length - 1].width, resolutions[resolutions.Length - 1].height, true);
    }
    #endregion

    /// <summary>
    /// A class rather than a struct, so SetDownloadProgress can update an entry inside the list in
    /// place.
    /// </summary>
    public class DownloadItem
    {
        public string   itemType;
        public string   itemId;
        public float    progress;
    }

    /// <summary>
    /// License file state.
    /// </summary>
    protected enum LicenseFileState
    {
        Open,
        License,
        Close,
    }

    /// <summary>
    /// License (layout of a license file).
    /// </summary>
    public class License
    {
        /// <summary>
        /// Filled by ReadLicense line by line: user, type and key come from the first three body
        /// lines, and licenseSigned is the concatenated hex signature.
        /// </summary>
        public string   user;
        public string   licenseKey;
        public string   licenseType;
        public string   licenseSigned;
        /// <summary>
        /// Survives Clear(false) and then holds a short block's type line that starts with "Error".
        /// </summary>
        public string   licenseError;

        /// <summary>
        /// The default clears all five fields. ReadLicense passes false on failure to keep
        /// licenseError.
        /// </summary>
        public void Clear(bool clearError = true)
        {
            user            = string.Empty;
            licenseKey      = string.Empty;
            licenseType     = string.Empty;
            licenseSigned   = string.Empty;
            if (clearError)
            {
                licenseError    = string.Empty;
            }
        }
    }

    public class ReefLicense
    {
        /// <summary>
        /// One entry of a license reply: the reef id and the full license text block, which
        /// ReadLicense parses and SaveReefLicence stores unchanged.
        /// </summary>
        [XmlElement("Reef")]
        public string   reefId;

        [XmlElement("License")]
        public string   license;
    }

    [XmlRoot("LoginData")]
    public class LoginData
    {
        /// <summary>
        /// The element names differ from the field names (saveData, Username, Password). Renaming
        /// the fields keeps existing LoginData.xml files readable; changing the element names does
        /// not.
        /// </summary>
        [XmlElement("saveData")]
        public string   autoLogIn;

        [XmlElement("Username")]
        public string   username;

        [XmlElement("Password")]
        public string   encrPassword;
    }

    public class UserLicense
    {
        /// <summary>
        /// Maps &lt;Reefs&gt;&lt;Reef&gt;id&lt;/Reef&gt;...&lt;/Reefs&gt;. An empty &lt;Reef/&gt;
        /// element becomes an empty string, which the login handlers and userReefLicenses treat
        /// specially.
        /// </summary>
        [XmlArray("Reefs"), XmlArrayItem("Reef")]
        public List<string>     reefs;

        /// <summary>
        /// Each reef is followed by ", ", including the last one, so ["A","B"] gives "A, B, ". A
        /// null list throws.
        /// </summary>
        public override string ToString()
        {
            string  userLicense = string.Empty;
            foreach(string reef in reefs)
            {
                userLicense += reef;
                userLicense += ", ";
            }

            return userLicense;
        }
    }

    public class UserExpiration
    {
        /// <summary>
        /// VerifyUserExpiration compares date as a string with "yyyy-MM-dd", and
        /// UserExpirationThirtyDay parses it with Convert.ToDateTime. verification holds the hex
        /// signature, and whitespace in it is allowed.
        /// </summary>
        [XmlElement("Date")]
        public string   date;

        [XmlElement("Verification")]
        public string   verification;
    }

    /// <summary>
    /// Shape of the login, getuser and edituser replies, of User.xml and of the Guest resource. id
    /// maps to &lt;Reference&gt;.
    /// </summary>
    [XmlRoot("User")]
    public class User
    {
        [XmlElement("Reference")]
        public string   id;

        [XmlElement("Email")]
        public string   email;

        [XmlElement("NickName")]
        public string   nickName;

        [XmlElement("Credits")]
        public float    credits;

        [XmlElement("License")]
        public UserLicense  license;

        [XmlElement("ProfileImage")]
        public string   profileImage;

        [XmlElement("AMV")]
        public string   amv;

        [XmlElement("Tank")]
        public string   tank;

        [XmlElement("Organization")]
        public string   organization;

        [XmlElement("Certificate")]
        public string   certificate;
       
        [XmlElement("Expiration")]
        public UserExpiration   expiration;

        [XmlElement("UUID")]
        public string uuid;

        public bool HasReefLicense(string reefId)
        {
            // Always false when id is "000" or when no reef list exists; otherwise an exact,
            // case-sensitive match.
            if (id != "000" && license != null && license.reefs != null)
            {
                foreach (string licenseReef in license.reefs)
                {
                    if (licenseReef == reefId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the license object and its list on demand and appends without a duplicate check;
        /// SaveReefLicence calls HasReefLicense first.
        /// </summary>
        public void AddReefLicense(string reefId)
        {
            if (license == null)
            {
                license         = new UserLicense();
                license.reefs   = new List<string>();
            }
            if (license.reefs == null)
            {
                license.reefs   = new List<string>();
            }

            license.reefs.Add(reefId);
        }

        public float TankCapacity {
            get { return ProfileInfoScreen.TANK_VALUES[tank] ; }
        }

		/// <summary>
		/// Logs only in debug builds. license prints its reef list through UserLicense.ToString,
		/// while expiration has no ToString override and prints its type name.
		/// </summary>
		public void Print()
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("User - amv: " + amv
				          + ", certificate: " + certificate
				          + ", credits: " + credits
				          + ", email: " + email
				          + ", expiration: " + expiration
				          + ", id: " + id
				          + ", license: " + license
				          + ", nickname: " + nickName
				          + ", organization: " + organization
				          + ", profileImage: " + profileImage
				          + ", tank: " + tank
                          + ", uuid: " + uuid
				);
			}
		}
    }

    /// <summary>
    /// LoginRequest, RegistrationRequest and PasswordForgottenRequest all use the root
    /// &lt;Login&gt;. The "method" form field tells them apart, not the XML root.
    /// </summary>
    [XmlRoot("Login")]
    public class LoginRequest
    {
        [XmlElement("Email")]
        public string   email;

        [XmlElement("Password")]
        public string   password;

        [XmlElement("UUID")]
        public string   uuid;
        
        [XmlElement("Language")]
        public string   language;        
    }

    [XmlRoot("Login")]
    public class RegistrationRequest
    {
        [XmlElement("NickName")]
        public string   nickName;

        [XmlElement("Email")]
        public string   email;

        [XmlElement("Password")]
        public string   password;

        [XmlElement("UUID")]
        public string   uuid;

        [XmlElement("Language")]
        public string   language;    
    }

    [XmlRoot("Login")]
    public class PasswordForgottenRequest
    {
        [XmlElement("Email")]
        public string   email;

        [XmlElement("UUID")]
        public string   uuid;

        [XmlElement("Language")]
        public string   language;    
    }

    /// <summary>
    /// Same root as the full User reply, but it carries only Reference and UUID.
    /// </summary>
    [XmlRoot("User")]
    public class UserRequest
    {
        [XmlElement("Reference")]
        public string   userId;

        [XmlElement("UUID")]
        public string   uuid;
    }

    /// <summary>
    /// Every field is a string and is sent exactly as the caller passed it to
    /// HttpsValidationRequest.
    /// </summary>
    [XmlRoot("ValidationRequest")]
    public class ValidationRequest
    {
        [XmlElement("Reference")]
        public string   userId;

        [XmlElement("UUID")]
        public string   uuid;

        [XmlElement("Price")]
        public string   price;

        [XmlElement("Store")]
        public string   store;

        [XmlElement("Type")]
        public string   type;

        [XmlElement("PID")]
        public string   pid;

        [XmlElement("TID")]
        public string   tid;

        [XmlElement("Rec")]
        public string   rec;
    }

    /// <summary>
    /// Sent only by _HttpsVoucherRequest, with the voucher text in VoucherCode.
    /// </summary>
    [XmlRoot("CashVoucher")]
    public class VoucherRequest
    {
        [XmlElement("Reference")]
        public string   userId;

        [XmlElement("UUID")]
        public string   uuid;

        [XmlElement("VoucherCode")]
        public string   code;
    }

    /// <summary>
    /// Carries only the editable profile fields plus Reference and UUID. Email, credits and
    /// licenses are not part of the edit.
    /// </summary>
    [XmlRoot("User")]
    public class EditRequest
    {
        [XmlElement("Reference")]
        public string   userId;

        [XmlElement("NickName")]
        public string   nickName;

        [XmlElement("Organization")]
        public string   organization;

        [XmlElement("Certificate")]
        public string   certificate;

        [XmlElement("AMV")]
        public string   amv;

        [XmlElement("Tank")]
        public string   tank;

        [XmlElement("ProfileImage")]
        public string   profileImage;

        [XmlElement("UUID")]
        public string   uuid;
    }

    /// <summary>
    /// The root name is lower case, and the platform element is spelled Plattform.
    /// </summary>
    [XmlRoot("getprices")]
    public class GetPricesRequest
    {
        [XmlElement("Reference")]
        public string   userId;

        [XmlElement("Plattform")]
        public string   plattform;

        [XmlElement("UUID")]
        public string   uuid;
    }

    /// <summary>
    /// Used by both device-removal coroutines, with the user id in Reference and this device's
    /// identifier in UUID.
    /// </summary>
    [XmlRoot("DeleteUUID")]
    public class DeleteRequest
    {
        [XmlElement("Reference")]
        public string   reference;

        [XmlElement("UUID")]
        public string   uuid;
    }

    /// <summary>
    /// reefIds serialises as &lt;Reefs&gt;&lt;Reef&gt;id&lt;/Reef&gt;...&lt;/Reefs&gt;.
    /// BuyLicenseRequest shares the &lt;License&gt; root but sends a single &lt;Reef&gt; element.
    /// </summary>
    [XmlRoot("License")]
    public class LicenseRequest
    {
        [XmlElement("Reference")]
        public string   userId;

        [XmlElement("UUID")]
        public string   uuid;

        [XmlArray("Reefs"), XmlArrayItem("Reef")]
        public string[] reefIds;
    }

    [XmlRoot("License")]
    public class BuyLicenseRequest
    {
        [XmlElement("Reference")]
        public string   userId;

        [XmlElement("UUID")]
        public string   uuid;

        [XmlElement("Reef")]
        public string   reefId;
    }

    /// <summary>
    /// Filled by hand in ParseResponseErrorXML, not by XmlSerializer, so these attributes record
    /// the element names but do not drive the parsing.
    /// </summary>
    public class ResponseError
    {
        [XmlElement("Code")]
        public int      code;

        [XmlElement("Message")]
        public string   message;
    }

    /// <summary>
    /// Reply to getlicense and buylicense: the user reference, the new credit balance, and the reef
    /// licenses with each reef id paired with its license text.
    /// </summary>
    [XmlRoot("License")]
    public class LicenseResponse
    {
        [XmlElement("Reference")]
        public string   userId;

        [XmlElement("Credits")]
        public float    credits;

        [XmlArray("Reefs")]
        [XmlArrayItem("Reef")]
        public ReefLicense[]    reefLicenses;
    }

    /// <summary>
    /// Overriding Encoding makes XmlSerializer write encoding="utf-8" in the declaration of each
    /// request.
    /// </summary>
    public class StringWriterUtf8 : StringWriter
    {
        public override Encoding Encoding {
          get {
            return Encoding.UTF8;
          }
        }
    }

    /// <summary>
    /// NONE is 0, so an unset _userRole reads as no user. USER is the only role that SaveUser
    /// writes to disk.
    /// </summary>
    public enum     LoginStatus
    {
        NONE = 0,
        GUEST,
        USER,
        USER_OFFLINE,
        TRIALADMIN
    }

    /// <summary>
    /// Callback signatures. The error delegates with an int code receive -1 for transport failures
    /// and the server's Code for error replies; some handlers also send the fixed codes 2 or 999.
    /// </summary>
    public delegate void OnBuyReefLicenseSuccessListener(string userId, float credits, string reefId);
    public delegate void OnDeleteError(int errorCode, string error);
    public delegate void OnDeleteSuccessListener();
    public delegate void OnDownloadCancelListener(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId);
    public delegate void OnDownloadCompleteListener(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, WWW itemDownload);
    public delegate void OnDownloadErrorListener(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, string itemUrl, string error);
    public delegate void OnDownloadProgressListener(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, float progress);
    public delegate void OnDownloadStartListener(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId);
    public delegate void OnEditUserError(int errorCode, string error);
    public delegate void OnEditUserSuccessListener(User user);
    public delegate void OnGetPricesError(int errorCode, string error);
    public delegate void OnGetPricesSuccessListener(List<float> prices);
    /// <summary>
    /// Payment errors carry the reference and the raw reply text, such as "Pending", instead of a
    /// numeric code.
    /// </summary>
    public delegate void OnPaymentErrorListener(string paymentRef, string error);
    public delegate void OnPaymentSuccessListener(string paymentRef);
    public delegate void OnReefLicenseErrorListener(int errorCode, string error);
    public delegate void OnReefLicenseSuccessListener(string userId, string[] reefIds);
    public delegate void OnStatusError(int errorCode, string error);
    public delegate void OnStatusSuccessListener(string status);
    public delegate void OnUserError(int errorCode, string error);
    public delegate void OnUserRegisterSuccessListener();
    public delegate void OnUserSuccessListener(User user);
    public delegate void OnValidationErrorListener(int errorCode, string error);
    public delegate void OnValidationSuccessListener();
    public delegate void OnVoucherError(int errorCode, string message);
    public delegate void OnVoucherSuccessListener();
    
    public enum Scenes 
    {
        AppGuidance,
        RegionMap,
        Overview,
        DiveMode,
        BigBrotherMedRes,
        BigBrotherHighRes,
        None = -1
    }
}
