/*
 * Sends app events from one static entry point to several analytics services: Unity Analytics
 * custom events, Google Analytics through GoogleAnalyticsV3.instance, Facebook app events through
 * FB, and a Flurry parameter dictionary. Public On*, User* and Send* methods build event names,
 * labels and parameter maps, then pass them to private per-service helpers. These helpers drop the
 * call when their service is not ready. Parameters are assembled in static dictionaries shared by
 * every call, so each method clears and refills them just before sending. Screen load times need
 * OnStartToLoadScreen to run before the matching OnEnter method.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using WbTools;

/// <summary>
/// This script is our API to ensure, that all events are sent 
/// in a consistent order to Flurry, Google Analytics and Facebook
/// plus UnityAnalytics for evaluation.
/// </summary>
public static class FlurryEvents
{
	public static string FlurryAndroidAPIKey = "YOUR_FLURRY_ANDROID_API_KEY";
	public static string FlurryIOSAPIKey = "YOUR_FLURRY_IOS_API_KEY";
	public static string UnityAPIKey = "YOUR_UNITY_ANALYTICS_APP_ID";

	/// <summary>
	/// Screen identifiers that the OnEnter methods pass to GA_LogScreen.
	/// </summary>
	public static string FLURRY_USER_REGION = "Screen_RegionMap";
	public static string FLURRY_USER_GUIDANCE = "Screen_Overview";
	public static string FLURRY_USER_DIVING = "Screen_DiveMode";

	public static string SCREEN_LOGIN = "Screen_Login";
	public static string SCREEN_REGISTRATION = "Screen_Registration";
	public static string SCREEN_PAYMENT = "Screen_Payment";
	public static string SCREEN_GALLERY = "Screen_Gallery";

	/// <summary>
	/// Used as the Unity Analytics event name and as the Google Analytics category for every button
	/// click.
	/// </summary>
	public static string FLURRY_USER_CLICK = "User_Click";
	
	public static string FLURRY_SYSTEM_DOWNLOAD = "System_Download";
	/// <summary>
	/// Used as the Unity Analytics event name and the Google Analytics category in SystemError.
	/// </summary>
	public static string FLURRY_SYSTEM_ERROR = "System_Error";
	
	/// <summary>
	/// ErrorTypeToString turns each value into a Google Analytics category. Only ShopSystem has a
	/// name; any other value gives an empty string.
	/// </summary>
	public enum ErrorType
	{
		ShopSystem,
	}

	/// <summary>
	/// Google Analytics categories, passed as the first argument of GA_LogEvent.
	/// </summary>
	public const string CAT_DATA_ERROR = "Data_Error";
	public const string CAT_USER_ACTION = "User_Action";
	public const string CAT_SYSTEM_ACTION = "System_Action";

	/// <summary>
	/// Google Analytics actions, used under CAT_USER_ACTION by the event methods below.
	/// </summary>
	public const string ACTION_LOGIN = "Login";
	public const string ACTION_ENTER_REEF = "Enter_Reef";
	public const string ACTION_ACTIVATE_REEF = "Activate_Reef";
	public const string ACTION_DOWNLOAD_REEF = "Download_Reef";
	public const string ACTION_VIEW_IMAGE = "View_Image";
	public const string ACTION_REDEEM_VOUCHER = "Redeem_Voucher";
	public const string ACTION_SWITCH_REEF_SHADER = "Switch_ReefShader";
	public const string ACTION_CANCEL_REGISTRATION = "Cancel_Registration";
	public const string ACTION_REGISTER = "Register";
	public const string ACTION_VIEW_TERMSOFUSE = "View_TermsOfUse";
	public const string ACTION_INITIATED_CHECKOUT = "Initiated_Checkout";

	public const string EVENT_DOWNLOAD = "Download";
	
	/// <summary>
	/// Pairs a scene name with the real time at which its load began. Measure returns the seconds
	/// elapsed since then: a start of 3.0 read at 5.5 gives 2.5.
	/// </summary>
	class LoadingEntry 
	{
		public string asset;
		public float startTime;

		public float Measure() 
		{
			return RealTime() - startTime;
		}
	}
	/// <summary>
	/// Holds at most one pending load. A new OnStartToLoadScreen replaces it, and it is cleared
	/// only when the matching OnEnter method measures it.
	/// </summary>
	private static LoadingEntry loadingScreen;
	private static float startTime;
	/// <summary>
	/// The integer value of the scene last entered through OnEnterRegionMap, OnEnterOverview or
	/// OnEnterDiveMode.
	/// </summary>
	private static int LastLoggedLevelIndex = 0;
	/// <summary>
	/// The Flurry parameter map. GenerateFlurryDataPair and SystemError rebuild it for each event.
	/// </summary>
	private static Dictionary<string, string> dataPair = new Dictionary<string, string>();
	/// <summary>
	/// The parameter map for UnityAnalytics.CustomEvent. It is cleared before each click or error
	/// event fills it.
	/// </summary>
	private static Dictionary<string, object> dataPairUnity = new Dictionary<string, object>();
	private static Dictionary<string, object> dataPairUnityTimed = new Dictionary<string, object>();
	#region Initialization handling
	
	/// <summary>
	/// Starts the flurry analytics. Needs to be called on startup only!
	/// </summary>
	public static void UserStartedApp()
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log ("User Started App - Start capturing Flurry, FB and UnityAnalytics events!");
		}
		
		// Start UnityAnalytics session
		UnityAnalytics.StartSDK (UnityAPIKey);
		// StartSDK runs first with the app id; the start event then follows with no parameters.
		UnityAnalytics.CustomEvent ("User started App", null);
	}

	public static void UserQuitApp()
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log ("User Quit App - Stop capturing Flurry, FB and UnityAnalytics events!");
		}
		
		UnityAnalytics.CustomEvent ("User quit App", null);
	}
	#endregion
	/// <summary>
	/// Time.realtimeSinceStartup keeps counting while Time.timeScale is 0, so load timings are
	/// wall-clock seconds.
	/// </summary>
	private static float RealTime()
	{
		return Time.realtimeSinceStartup;
	}
	public static void OnStartToLoadScreen(AppConfig.Scenes screen)
	{
		// The scene is stored as its enum name. OnEnterRegionMap and OnEnterOverview compare
		// against that string later.
		loadingScreen = new LoadingEntry() { asset = screen.ToString(), startTime = RealTime() };
	}

	#region General event handling
	public static void OnEnterRegionMap()
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log ("User Loaded Region map - captured Flurry, FB and UnityAnalytics event!");
		}
		
		// Log UnityAnalytics event
		UnityAnalytics.CustomEvent ("User loaded Scene", null);

		// Measures only when the pending load is for this scene. A load started for another scene
		// stays pending.
		if (loadingScreen != null && loadingScreen.asset == AppConfig.Scenes.RegionMap.ToString()) {
			GA_LogScreenLoadingTime (AppConfig.Scenes.RegionMap, loadingScreen.Measure ());
			loadingScreen = null;
		}

		// Log Google Analytics event
		GA_LogScreen (FLURRY_USER_REGION);
		LastLoggedLevelIndex = (int)AppConfig.Scenes.RegionMap;
	}

	public static void SendUnityAnalyticsEvent(string eventName)
	{
		UnityAnalytics.CustomEvent (eventName, null);
	}
	public static void OnEnterOverview()
	{
		UnityEngine.Debug.Log ("User Loaded Guidance tool / overview - captured Flurry, FB and UnityAnalytics event!");

		if (loadingScreen != null && loadingScreen.asset == AppConfig.Scenes.Overview.ToString()) {
			GA_LogScreenLoadingTime (AppConfig.Scenes.Overview, loadingScreen.Measure ());
			loadingScreen = null;
		}

		GA_LogScreen (FLURRY_USER_GUIDANCE);
		LastLoggedLevelIndex = (int)AppConfig.Scenes.Overview;
	}
	
	public static void OnEnterDiveMode()
	{
		GA_LogScreen (FLURRY_USER_DIVING);

		// Only clears the Flurry map; no Flurry event is built for dive mode.
		GenerateFlurryDataPair ();
		LastLoggedLevelIndex = (int)AppConfig.Scenes.DiveMode;
	}

	#endregion
	#region GoogleAnalytics only events
	public static void OnRegister()
	{
		string label = "Mac OSX";
		
		// Log Facebook Analytics event register
		FB_LogEvent("fb_mobile_complete_registration");
		
		// Log Google Analytics event
		GA_LogEvent (CAT_USER_ACTION, ACTION_REGISTER, label, 0);
	}
	/// <summary>
	/// Flurry receives Button and ReefID parameters, while Google Analytics receives the reef id as
	/// its label.
	/// </summary>
	public static void OnEnterReef(string reefId)
	{
		// The array is read as key, value pairs: Button maps to RegionMap_ReefClick, and ReefID
		// maps to reefId.
		GenerateFlurryDataPair (new string[] { "Button", "RegionMap_ReefClick", "ReefID", reefId });
		Flurry_LogEvent (FLURRY_USER_CLICK, dataPair);
		
		// Log Google Analytics event
		GA_LogEvent (CAT_USER_ACTION, ACTION_ENTER_REEF, reefId, 0);
	}
	/// <summary>
	/// The only reef event sent with value 1; the others send 0.
	/// </summary>
	public static void OnActivateReef(string reefId)
	{	
		// Log Google Analytics event
		GA_LogEvent (CAT_USER_ACTION, ACTION_ACTIVATE_REEF, reefId, 1);
	}
	public static void OnDownload(string action, string id)
	{
		// Log Google Analytics event
		GA_LogEvent (CAT_SYSTEM_ACTION, action, id, 0);
	}
	/// <summary>
	/// The Google Analytics label joins both ids with "+": reef "r7" and image "a.jpg" give
	/// "r7+a.jpg".
	/// </summary>
	public static void OnViewImage(string imageName, string reefId)
	{
		GenerateFlurryDataPair (new string[] { "Button", "ReefMediaViewer_ReefImage", "Image", imageName, "Reef", reefId });
		Flurry_LogEvent (FLURRY_USER_CLICK, dataPair);
		
		// Log Google Analytics event
		GA_LogEvent (CAT_USER_ACTION, ACTION_VIEW_IMAGE, (reefId + "+" + imageName), 0);
	}
	public static void OnRedeemedVoucher(string voucherCode)
	{
		// Log Google Analytics event
		GA_LogEvent (CAT_USER_ACTION, ACTION_REDEEM_VOUCHER, voucherCode, 0);
	}
	public static void OnReefShaderSwitch(Overview.ReefShaderMode reefShaderMode)
	{
		// Log Google Analytics event
		GA_LogEvent (CAT_USER_ACTION, ACTION_SWITCH_REEF_SHADER, reefShaderMode.ToString(), 0);
	}
	public static void OnLogin(AppConfig.LoginStatus loginStatus)
	{
		// The enum name is lowercased, so a status named Success is sent as "success".
		GA_LogEvent (CAT_USER_ACTION, ACTION_LOGIN, loginStatus.ToString().ToLower(), 0);
	}
	
	public static void OnEnterLoginScreen()
	{
		GA_LogScreen (SCREEN_LOGIN);
	}
	
	public static void OnEnterRegistrationScreen()
	{
		GA_LogScreen (SCREEN_REGISTRATION);
	}
	
	public static void OnEnterPaymentScreen()
	{
		GenerateFlurryDataPair (new string[] { "Button", "AllMaps_Header_Payment" });
		Flurry_LogEvent (FLURRY_USER_CLICK, dataPair);
		
		// Log Google Analytics event
		GA_LogScreen (SCREEN_PAYMENT);
	}
	
	/// <summary>
	/// A null imageName is stored as the value of the "Name" key. Dictionary values may be null.
	/// </summary>
	public static void OnEnterGallery(string imageName = null)
	{
		GenerateFlurryDataPair (new string[] { "Button", "GuidanceTool_ReefImage", "Name", imageName });
		Flurry_LogEvent (FLURRY_USER_CLICK, dataPair);
		
		// Log Google Analytics event
		GA_LogScreen (SCREEN_GALLERY);
	}
	/// <summary>
	/// The caller's category becomes the Google Analytics action, under the fixed category
	/// CAT_DATA_ERROR.
	/// </summary>
	public static void SendDataError(string category, string subject)
	{
		// Log Google Analytics event
		GA_LogEvent (CAT_DATA_ERROR, category, subject, 0);
	}
	#endregion
	#region Generic user interaction events
	/// <summary>
	/// Send event to capture clicks of a button without any additional info
	/// </summary>
	/// <param name="buttonName">Button name.</param>
	public static void UserClicked(string buttonName)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log ("User clicked on button " + buttonName + " - captured Flurry, FB and UnityAnalytics event!");
		}

		// Log Flurry event
		Flurry_UserClicked (buttonName);

		// Log UnityAnalytics event
		dataPairUnity.Clear();
		dataPairUnity.Add ("Button", buttonName);
		UnityAnalytics.CustomEvent (FLURRY_USER_CLICK, dataPairUnity);

		GA_LogEvent (FLURRY_USER_CLICK, buttonName, string.Empty);
	}
	public static void UserClicked(string buttonName, bool sentOnce)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log ("User clicked on button " + buttonName + " - captured Flurry, FB and UnityAnalytics event!");
		}

		// A PlayerPrefs key, "EventSave" plus the button name, marks a click as reported. With
		// sentOnce true, events go out only while that key is absent, so they are sent once across
		// sessions. With false, they always go out. The key is written in both cases.
		if (!PlayerPrefs.HasKey ("EventSave" + buttonName) || sentOnce == false)
		{
			PlayerPrefs.SetString("EventSave" + buttonName, "wasSent");

			// Log Flurry event
			Flurry_UserClicked (buttonName);

			// Log UnityAnalytics event
			dataPairUnity.Clear();
			dataPairUnity.Add ("Button", buttonName);
			UnityAnalytics.CustomEvent (FLURRY_USER_CLICK, dataPairUnity);

			GA_LogEvent (FLURRY_USER_CLICK, buttonName, string.Empty);
		}
	}
	/// <summary>
	/// Send event to capture clicks of a button including one key/value pair
	/// </summary>
	public static void UserClicked(string buttonName, string key, string value)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log("User clicked on button " + buttonName + "Key/Value = " + key + " / " + value + " - captured Flurry, FB and UnityAnalytics event!");
		}

		// Log Flurry event
		Flurry_UserClicked (buttonName, key, value);

		// Log UnityAnalytics event
		dataPairUnity.Clear ();
		// Unity Analytics receives the button name as the key and only the value. The caller's key
		// reaches Flurry and the Google Analytics label ("key=value").
		dataPairUnity.Add (buttonName, value);
		UnityAnalytics.CustomEvent (FLURRY_USER_CLICK, dataPairUnity);

		GA_LogEvent (FLURRY_USER_CLICK, buttonName, JoinKeyValues(key, value));
	}

	/// <summary>
	/// Send event to capture clicks of a button including two key/value pairs
	/// </summary>
	public static void UserClicked(string buttonName, string key2, string value2, string key3, string value3)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log("User clicked on button " + buttonName + "Keys/Values/Keys/Values = " + key2 + " / " + value2 + ", " + key3 + " / " + value3 + " - captured Flurry, FB and UnityAnalytics event!");
		}
		
		// Log Flurry event
		Flurry_UserClicked (buttonName, key2, value2, key3, value3);

		dataPairUnity.Clear ();
		// Unity Analytics receives the whole four-string array as one parameter value under the
		// button name.
		dataPairUnity.Add(buttonName, new string[] { key2, value2, key3, value3});
		UnityAnalytics.CustomEvent (FLURRY_USER_CLICK, dataPairUnity);

		// Both pairs form one label: keys a and b with values 1 and 2 give "a=1;b=2".
		GA_LogEvent (FLURRY_USER_CLICK, buttonName, JoinKeyValues(key2, value2, key3, value3));
	}
	#endregion
	#region Flurry handling
	private static void Flurry_LogEvent(string eventName, Dictionary<string, string> parameters)
	{
	}

	/// <summary>
	/// "Button" is always the first key. A caller key equal to "Button", or two equal caller keys,
	/// makes Dictionary.Add throw ArgumentException.
	/// </summary>
	private static void Flurry_UserClicked(string buttonName)
	{
		GenerateFlurryDataPair (new string[] { "Button", buttonName });

		Flurry_LogEvent (FLURRY_USER_CLICK, dataPair);
	}
	
	private static void Flurry_UserClicked(string buttonName, string key, string value)
	{
		GenerateFlurryDataPair (new string[] { "Button", buttonName, key, value });
		
		Flurry_LogEvent (FLURRY_USER_CLICK, dataPair);
	}
	
	private static void Flurry_UserClicked(string buttonName, string key1, string value1, string key2, string value2)
	{
		GenerateFlurryDataPair (new string[] { "Button", buttonName, key1, value1, key2, value2 });
		
		Flurry_LogEvent (FLURRY_USER_CLICK, dataPair);
	}
	#endregion
	#region Error handling
	public static void SystemError(string source, string errorLevel, string errorDescription)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log("User experienced system error " + errorDescription + " - captured Flurry, FB and UnityAnalytics event!");
		}

		// The same three fields are written to the Flurry map and the Unity map. Google Analytics
		// receives them as an event label and as an exception description.
		dataPair.Clear();
		dataPair.Add ("Source", source);
		dataPair.Add ("Level", errorLevel);
		dataPair.Add ("Description", errorDescription);

		// Log UnityAnalytics event
		dataPairUnity.Clear();
		dataPairUnity.Add ("Source", source);
		dataPairUnity.Add ("Level", errorLevel);
		dataPairUnity.Add ("Description", errorDescription);
		UnityAnalytics.CustomEvent (FLURRY_SYSTEM_ERROR, dataPairUnity);

		// Log Google Analytics event
		GA_LogEvent (FLURRY_SYSTEM_ERROR, errorLevel, ("Source=" + source + ";Error=" + errorDescription));
		// The exception counts as fatal only when errorLevel equals "Fatal" exactly; the
		// comparison is case-sensitive.
		GA_LogError ("Error=" + errorDescription + ";Source=" + source + ";Level=" + errorLevel, errorLevel == "Fatal");
	}
	
	private static string ErrorTypeToString(ErrorType errorType)
	{
		switch (errorType)
		{
		case ErrorType.ShopSystem:
			return "Error_Shop";
			
		default:
			break;
		}
		return string.Empty;
	}

	public static void SendError(ErrorType errorType, string eventId, string errorItem)
	{
		// Log Google Analytics event
		GA_LogEvent (ErrorTypeToString (errorType), eventId, errorItem);
	}
	#region Shop / purchasing error handling
	public static void SendEvent(string category, string action, string label, long value = 0)
	{
		// Log Google Analytics event
		GA_LogEvent (category, action, label, value);
	}
	/// <summary>
	/// A null item is reported as "Item=null" instead of reading its Id.
	/// </summary>
	public static void SendPurchaseException(PurchaseState errorState, PurchasableItem errorItem)
	{
		if (errorItem != null)
		{
			GA_LogError ("PurchaseState=" + errorState + ";Item=" + errorItem.Id, false);
		}
		else
		{
			GA_LogError ("PurchaseState=" + errorState + ";Item=null", false);
		}
	}
	#endregion
	#endregion
	#region Purchase events
	/// <summary>
	/// Revenue is the given price, and tax and shipping are sent as 0.
	/// </summary>
	public static void SendTransactionEvent(string transactionId, string affiliation, double price)
	{
		// Log Google Analytics event
		GA_LogTransaction (new TransactionHitBuilder()
			.SetTransactionID (transactionId)
		    .SetAffiliation (affiliation)
		    .SetRevenue (price)
		    .SetTax (0.0)
		    .SetShipping (0.0));
	}
	
	/// <summary>
	/// Each call reports one unit of the product.
	/// </summary>
	public static void SendPurchaseEvent(string transactionId, string productName, string productSKU, string category, float price, string currencyCode)
	{
		// Rounds to two decimals before sending, so 4.999 becomes 5.0. Math.Round rounds exact
		// midpoints to the even digit by default.
		price = (float)Math.Round (price, 2);
		// Log Google Analytics event
		GA_LogPurchase (new ItemHitBuilder()
		    .SetTransactionID (transactionId)
		    .SetName (productName)
		    .SetSKU (productSKU)
		    .SetCategory (category)
		    .SetPrice(price)
		    .SetCurrencyCode (currencyCode)
		    .SetQuantity (1));
	}
	
	/// <summary>
	/// Sent to Google Analytics with the product name as label, and to Facebook with the product
	/// under the "Item" parameter.
	/// </summary>
	public static void SendCheckoutEvent(string productName)
	{
		// Log Google Analytics event
		GA_LogEvent (CAT_USER_ACTION, ACTION_INITIATED_CHECKOUT, productName, 0);

		// Log Facebook Analytics event
		FB_LogEvent("fb_mobile_initiated_checkout", 0.0f,
		            new Dictionary<string, object>() {
						{ "Item", productName }
					});
	}
	#endregion
	#region Google Analytics handling
	/// <summary>
	/// Writes a debug line when Logger.X.Analytics is true. The hit is sent only if
	/// GoogleAnalyticsV3.instance exists; otherwise it is dropped without error.
	/// </summary>
	private static void GA_LogScreen(string screenId)
	{
		if (Logger.X.Analytics)
		{
			UnityEngine.Debug.Log ("Google Analytics: LogScreen - screenId: " + screenId);
		}
		
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogScreen (screenId);
		}
	}
	
	private static void GA_LogError(string error, bool isFatal = false)
	{
		if (Logger.X.Analytics)
		{
			UnityEngine.Debug.Log ("Google Analytics: LogException - error: " + error + ", fatal: " + isFatal);
		}
		
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogException (error, isFatal);
		}
	}
	private static void GA_LogEvent(string category, string action, string label, long value = 0)
	{
		if (Logger.X.Analytics)
		{
			UnityEngine.Debug.Log ("Google Analytics: LogEvent - category: " + category + 
			                       ", action: " + action + ", label: " + label + ", value: " + value);
		}
		
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogEvent (category, action, label, value);
		}
	}
	
	private static void GA_LogTransaction(TransactionHitBuilder transaction)
	{
		if (Logger.X.Analytics)
		{
			UnityEngine.Debug.Log ("Google Analytics: LogTransaction - id: " + transaction.GetTransactionID() + " (" +
			                       transaction.GetAffiliation() + "), revenue: " + transaction.GetRevenue() + transaction.GetCurrencyCode());
		}
		
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogTransaction (transaction);
		}
	}
	
	private static void GA_LogPurchase(ItemHitBuilder purchase)
	{
		if (Logger.X.Analytics)
		{
			UnityEngine.Debug.Log ("Google Analytics: LogItem - name: " + purchase.GetName() + " (" 
			                       + purchase.GetCategory() + "), sku: " + purchase.GetSKU() 
			                       + ", price: " + purchase.GetPrice() + " " + purchase.GetCurrencyCode());
		}
		
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogItem (purchase);
		}
	}

	/// <summary>
	/// Writes the timing to the Unity log when Logger.X.Analytics is true and calls no Google
	/// Analytics method.
	/// </summary>
	private static void GA_LogScreenLoadingTime(AppConfig.Scenes screen, float seconds)
	{
		if (Logger.X.Analytics)
		{
			UnityEngine.Debug.Log ("Google Analytics (not sent): GA_LogScreenLoadingTime - screen: " + screen + ", seconds: " + seconds);
		}
	}

	/// <summary>
	/// Passes whole seconds to LogTiming under the same log and instance checks as the other
	/// helpers.
	/// </summary>
	private static void GA_LogTiming(string category, int seconds, string timingName, string timingLabel)
	{
		if (Logger.X.Analytics)
		{
			UnityEngine.Debug.Log ("Google Analytics: LogTiming - category: " + category + 
			                       ", seconds: " + seconds + ", name: " + timingName + ", label: " + timingLabel);
		}
		
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogTiming (category, seconds, timingName, timingLabel);
		}
	}
	#endregion

	#region Facebook Analytics handling
	/// <summary>
	/// Dropped without error until FB.IsInitialized is true. A null value and null parameters are
	/// passed through unchanged.
	/// </summary>
	public static void FB_LogEvent(string eventMessage, float? value = null, Dictionary<string, object> parameters = null)
	{
		if (FB.IsInitialized)
		{
			FB.AppEvents.LogEvent (eventMessage, value, parameters);
		}
	}
	#endregion
	#region Flurry datapair handling
	private static void GenerateFlurryDataPair()
	{
		// Clear old Dictionary
		dataPair.Clear ();
	}
	private static void GenerateFlurryDataPair(string[] keyValuePairs)
	{
		GenerateFlurryDataPair ();

		// Integer division pairs the entries, so a trailing unpaired element is ignored: 5 entries
		// give 2 pairs.
		for (int i = 0; i < (keyValuePairs.Length / 2); i++)
		{
			dataPair.Add (keyValuePairs[(i*2)], keyValuePairs[(i*2) + 1]);
		}
	}
	#endregion
	/// <summary>
	/// Separates pairs with ";" and joins each key to its value with "=".
	/// </summary>
	private static string JoinKeyValues(params string[] keyvalues)
	{
		return JoinKeyValuesExt(";","=",keyvalues);
	}

	private static string JoinKeyValuesExt(string attrSep, string assSep, params string[] keyvalues)
	{
		// A non-empty array needs at least two entries, since keyvalues[1] is read at once. A
		// trailing odd entry is skipped: ("a","1","b","2","c") gives "a=1;b=2". A null value adds
		// nothing after "=".
		if (keyvalues.Length > 0) 
		{
			StringBuilder sb = new StringBuilder();
	
			int i = 0;
			sb.Append(keyvalues[i] + assSep + keyvalues[i + 1]);
			i += 2;
			
			for(; i + 1 < keyvalues.Length; i += 2) 
			{
				sb.Append(attrSep + keyvalues[i] + assSep + keyvalues[i + 1]);
			}
			return sb.ToString();
		} 
		else 
		{
			return string.Empty;
		}
	}
}
