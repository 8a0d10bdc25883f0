/*
 * Keeps a static, name-keyed palette of UI colours and the current language code, and passes
 * language changes on to static listeners. When a GUIConfig component wakes, the first one becomes
 * the singleton, the palette is appended to the shared static list, and SetLanguageId is
 * subscribed to Settings' language-change event. OnDestroy removes that subscription. A language
 * change coming from Settings is stored in LangID before GUIConfig's own listeners are fired, so
 * UI code can subscribe here rather than to Settings. GetColourValue looks up the palette by exact
 * name, so it finds entries only after an Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIConfig : MonoBehaviour {

	//	keeps track of what language is currently set
	public static  string LangID = "de";
	/// <summary>
	/// Shared by all instances. It is empty until AddColours runs, and nothing in this class
	/// removes entries. Lookups scan it in insertion order, so if a name appears more than once,
	/// the earliest entry is returned.
	/// </summary>
	public static List<ColourVector> colours = new List<ColourVector>();

	/// <summary>
	/// Multicast delegate that is null while nobody is subscribed. Because it is public, code can
	/// also assign it directly, which replaces every existing subscriber instead of adding one.
	/// </summary>
	public static OnLanguageChangeListener _onLanguageChange;

	/// <summary>
	/// Delegate += combines invocation lists, so adding the same listener twice makes it run twice
	/// on each change.
	/// </summary>
	public static void AddOnLanguageChangeListener(OnLanguageChangeListener listener){
		_onLanguageChange += listener;
	}
	/// <summary>
	/// Delegate -= removes the last matching occurrence. Removing a listener that was never added
	/// changes nothing, and removing the only one sets the field back to null.
	/// </summary>
	public static void RemoveOnLanguageChangeListener(OnLanguageChangeListener listener){
		_onLanguageChange -= listener;
	}
	/// <summary>
	/// The null check is needed because invoking a delegate with no subscribers throws a
	/// NullReferenceException. Listeners receive no arguments and are expected to read LangID for
	/// the new code.
	/// </summary>
	public static void OnLanguageChange(){
		if (_onLanguageChange != null){
			_onLanguageChange();
		}		
	}


	//singleton instance
	private static GUIConfig _instance;
	/// <summary>
	/// Returns null until some GUIConfig has run Awake, and after that it returns the first
	/// component that woke.
	/// </summary>
	public static GUIConfig instance{
		get { return _instance; }
	}


	void Awake (){
		
		// Only the first instance to wake is stored. Later instances are not rejected and still
		// run the rest of Awake.
		if (_instance == null) {
			_instance = this;
		}
		// Fills the static palette, which GetColourValue depends on. Anything that asks for a
		// colour before this point gets magenta back.
		AddColours();
		// This is how Settings' language changes reach LangID. SetLanguageId is static, so each
		// instance subscribes the same method.
		Settings.AddOnLanguageChangeListener(SetLanguageId);
	}		
	
	void  OnDestroy (){
		// Matches the subscription made in Awake, so each instance adds the handler once and
		// removes it once, and the handler stops being called once no live instance holds a
		// subscription.
		Settings.RemoveOnLanguageChangeListener(SetLanguageId);
	}
	
	/// <summary>
	/// Listeners take no parameters and return nothing. The new language is read from LangID, not
	/// passed in.
	/// </summary>
	public delegate void OnLanguageChangeListener();
	
	/// <summary>
	/// Linear scan using string ==, which is an ordinal, case-sensitive comparison. For example,
	/// "buttonGrey" returns (46/255, 52/255, 54/255, 1), while "ButtonGrey" matches nothing. A null
	/// s matches no entry, because every stored name is non-null. Because Color is a struct, the
	/// caller gets a copy and cannot change the stored value through it.
	/// </summary>
	public static Color GetColourValue(string s){
		foreach (ColourVector c in colours) {
			if (c.name == s) {
				return c.colour;
			}
		}
		// Returned for an unknown name, a misspelled name or an empty list, which makes a missing
		// key visible on screen instead of throwing.
		return Color.magenta;
	}
	/// <summary>
	/// Assigns before notifying so that listeners reading LangID see the new code. There is no
	/// check for an unchanged value, so setting the same code again still fires every listener.
	/// </summary>
	public static void SetLanguageId(string s){
		LangID = s;
		GUIConfig.OnLanguageChange();
	}
	
	/// <summary>
	/// Plain pairing of a lookup key and a colour. Its fields are public and the list is public, so
	/// code holding an entry can change what later lookups return.
	/// </summary>
	public class ColourVector
	{
		public string name;
		public Color colour;		
		
		/// <summary>
		/// Stores both values as given, with no checks for a null name or a name that already
		/// exists in the list.
		/// </summary>
		public ColourVector(string n, Color c){
			name = n;
			colour = c;
		}
	}
	
	/// <summary>
	/// Entries use two notations. Some divide a whole Color of 0–255 values by 255, and others pass
	/// per-channel fractions that are already in the 0–1 range.
	/// </summary>
	private void AddColours(){
		// Dividing a Color by 255 divides each channel. Here that gives r = 3/255 ≈ 0.012, g =
		// 218/255 ≈ 0.855, b = 1 and a = 1.
		colours.Add(new ColourVector("buttonBlueHover", new Color(3,218,255,255)/255));
		colours.Add(new ColourVector("buttonBlueNormal", new Color(42,221,231,255)/255));
		// Each channel is converted on its own here: 115f/255f ≈ 0.451, with alpha written
		// directly as 1.
		colours.Add(new ColourVector("buttonInactive", new Color(115f/255f,116f/255f,117f/255f, 1)));
		colours.Add(new ColourVector("buttonActive", new Color(255,225,225,255)/255));
		colours.Add(new ColourVector("ico_north", new Color(108,144,152,255)/255));
		colours.Add(new ColourVector("white", new Color(255,255,255,255)/255));
		
		colours.Add(new ColourVector("headerBackground", new Color(35,40,42,255)/255));
		
		colours.Add(new ColourVector("loginBG", new Color(255,0,0,255)/255));
		colours.Add(new ColourVector("loginBGActive", new Color(132,187,1,255)/255));
		colours.Add(new ColourVector("loginBGHover", new Color(255,35,20,255)/255));
		// These values are already normalized and are not divided: white at 75% opacity.
		colours.Add(new ColourVector("autoSearchLine", new Color(1,1,1,0.75f)));
		colours.Add(new ColourVector("lightBlue", new Color(114,143,153,255)/255));
		colours.Add(new ColourVector("darkBlue", new Color(33,90,106,255)/255));
		colours.Add(new ColourVector("buttonYellow", new Color(220,171,0,255)/255));
		colours.Add(new ColourVector("buttonYellowLight", new Color(230,191,0,255)/255));
		colours.Add(new ColourVector("buttonGrey", new Color(46,52,54,255)/255));
		colours.Add(new ColourVector("buttonDark", new Color(30,32,34,255)/255));
		colours.Add(new ColourVector("buttonCyan", new Color(7,162,170,255)/255));
		colours.Add(new ColourVector("buttonTextLightGrey", new Color(134,134,134,255)/255));
		// 35/255f divides an int by a float and yields about 0.137. If both operands were ints,
		// 35/255 would truncate to 0, so every fractional literal in this method keeps one float
		// operand.
		colours.Add(new ColourVector("iconBackground", new Color(35/255f,40/255f,42/255f,1)));
		
		colours.Add(new ColourVector("iconDarkBlue", new Color(0, 133f/255f, 156f/255f, 1)));
		// Same RGB as iconDarkBlue but with alpha 0.4, so it appears as a translucent version of
		// that colour.
		colours.Add(new ColourVector("iconLightBlue", new Color(0, 133f/255f,156f/255f, 0.4f)));

		colours.Add(new ColourVector("textBox", new Color(219f/255f,219f/255f,219f/255f, 1)));
		colours.Add(new ColourVector("inputText", new Color(35/255f,40/255f,42/255f, 0.5f)));

		colours.Add(new ColourVector("dialogBackground", new Color(0,0,0, 0.8f)));
		colours.Add(new ColourVector("mediaViewerBackground", new Color(0,0,0, 0.8117647f))); 
		colours.Add(new ColourVector("logRegBrightBlue", new Color(197/255f,223/255f,232/255f, 1)));
		// Alpha is 0, so this colour draws fully transparent even though its RGB channels are set.
		colours.Add(new ColourVector("checkBoxRegister", new Color(197/255f,223/255f,232/255f, 0)));
		colours.Add(new ColourVector("logRegLightBlue", new Color(114/255f,143/255f,153/255f, 1)));
		colours.Add(new ColourVector("logRegDarkBlue", new Color(0, 133f/255f, 156f/255f, 1)));
		colours.Add(new ColourVector("markedText", new Color(0, 133f/255f, 156f/255f, 0.5f)));
		
		colours.Add(new ColourVector("labelDeactivated", new Color(89f/255f,89f/255f,89f/255f, 1f)));
		colours.Add(new ColourVector("alertOrange", new Color(234f/255f,89f/255f,1f/255f, 1f)));
		colours.Add(new ColourVector("alertBackground", new Color(232f/255f,232f/255f,232f/255f, 0.65f)));
		colours.Add(new ColourVector("alertText", new Color(1f/255f,1f/255f,1f/255f, 1f)));
		colours.Add(new ColourVector("correctEntry", new Color(73f/255f,163f/255f,37f/255f, 1f)));
		// Channels are given directly as 0–1 fractions rather than as n/255 expressions.
		colours.Add(new ColourVector("alertButtonNormal", new Color(0.788235294f, 0.262745098f, 0.215686275f, 1)));
		colours.Add(new ColourVector("alertButtonHover", new Color(1, 85f/255f,17f/255f, 1)));
		colours.Add(new ColourVector("hintButtonNormal", new Color(114f/255f,156f/255f,2f/255f, 1)));
		colours.Add(new ColourVector("hintButtonHover", new Color(151f/255f,206/255f,4f/255f, 1)));
		colours.Add(new ColourVector("laterButtonNormal", new Color(211/255f,211/255f,211/255f, 0.4f)));
		colours.Add(new ColourVector("laterButtonHover", new Color(211/255f,211/255f,211/255f, 1f)));


		colours.Add(new ColourVector("listItemBackgroundActive", new Color(103f/255f,118f/255f,126/255f, 0.9f)));
		colours.Add(new ColourVector("listItemBackgroundInActive", new Color(82f/255f,97f/255f,105f/255f, 0.9f)));

		colours.Add(new ColourVector("inputBackgroundActive", new Color(1f,1f,1f, 1f)));
		colours.Add(new ColourVector("inputBackgroundDeActive", new Color(95f/255f,110f/255f,120/255f, 1f)));

		colours.Add(new ColourVector("autoCompleteListTextDeActive", new Color(204f/255f,222f/255f,231f/255f, 1f)));
		colours.Add(new ColourVector("autoCompleteListTextActive", new Color(204f/255f,222f/255f,231f/255f, 1f)));
		colours.Add(new ColourVector("autoCompleteInputText", new Color(255f/255f,255f/255f,255f/255f, 1f)));
		colours.Add(new ColourVector("autoCompleteCaretColor", new Color(163f/255f,183f/255f,193/255f, 1f)));

		colours.Add(new ColourVector("popUpBackground", new Color(53f/255f, 63f/255f, 68f/255f, 1f)));
		colours.Add(new ColourVector("popUpButton", new Color(35f/255f, 40f/255f, 42f/255f, 1f)));
		colours.Add(new ColourVector("popUpButtonArea", new Color(43f/255f, 55f/255f, 60/255f, 1f)));

		colours.Add(new ColourVector("paymentNormal", new Color(27f/255f,157f/255f,167f/255f, 1f)));
		colours.Add(new ColourVector("paymentNormalDisabled", new Color(188f/255f,188f/255f,188/255f, 1f)));
		colours.Add(new ColourVector("paymentHover", new Color(15f/255f,194f/255f,208f/255f, 1f)));
		// Same values as paymentNormalDisabled. The two names are separate keys, so changing one
		// does not change the other.
		colours.Add(new ColourVector("paymentDisabled", new Color(188f/255f,188f/255f,188/255f, 1f)));
		colours.Add(new ColourVector("paymentHeadline", new Color(27f/255f,185f/255f,197f/255f, 1f)));
		colours.Add(new ColourVector("paymentTextWhite", new Color(1f,1f,1f, 1f)));
		colours.Add(new ColourVector("paymentTextGrey", new Color(161f/255f,161f/255f,161f/255f, 1f)));
		colours.Add(new ColourVector("paymentBackground1", new Color(20f/255f,31f/255f,38f/255f, 1f)));
		colours.Add(new ColourVector("paymentBackground2", new Color(30f/255f,42f/255f,48f/255f, 1f)));
		colours.Add(new ColourVector("paymentBackground3", new Color(50f/255f,60f/255f,67/255f, 1f)));
		colours.Add(new ColourVector("paymentSpecial", new Color(1f,237f/255f,0, 1f)));
		
		// Alpha 80f/255f ≈ 0.314 over black. The next entry uses 100f/255f ≈ 0.392 for a darker
		// overlay.
		colours.Add(new ColourVector("shadowOverlay", new Color(0f/255f,0f/255f,0f/255f, 80f/255f)));
		colours.Add(new ColourVector("shadowOverlayLeft", new Color(0f/255f,0f/255f,0f/255f, 100f/255f)));
		
		colours.Add(new ColourVector("bottomBackground", new Color(41f/255f, 44f/255f, 46f/255f, 0.95f)));
		colours.Add(new ColourVector("bottomBGSolid", new Color(26f/255f, 30f/255f, 31f/255f, 1f)));
		// Alpha written as a percentage: 25f/100f = 0.25.
		colours.Add(new ColourVector("bottomContainerBG", new Color(50/255f,58/255f,62/255f, 25f/100f)));
		
		colours.Add(new ColourVector("bottomSeparatorH", new Color(84/255f,99/255f,106/255f, 1f)));
		colours.Add(new ColourVector("bottomSeparatorV", new Color(37/255f,39/255f,41/255f, 45f/100f)));
		colours.Add(new ColourVector("bottomAlphaMask", new Color(37/255f,39/255f,41/255f, 1f)));
		colours.Add(new ColourVector("iconInactive", new Color(84/255f,99/255f,106/255f, 1f)));
		colours.Add(new ColourVector("iconActive", new Color(152/255f,172/255f,181/255f, 1f)));
		// Channels given as precomputed fractions, with alpha 1.
		colours.Add(new ColourVector("challengeInactive", new Color(0.298039216f, 0.388235294f, 0.419607843f, 1)));
		colours.Add(new ColourVector("challengeActive1", new Color(0.352941176f, 0.615686275f, 0, 1)));
		colours.Add(new ColourVector("challengeActive2", new Color(0.690196078f, 0.345098039f, 0.145098039f, 1)));
		colours.Add(new ColourVector("challengeActive3", new Color(0.823529412f, 0.196078431f, 0.054901961f, 1)));
		
		colours.Add(new ColourVector("bottomButton", new Color(20f/255f, 31f/255f, 38f/255f, 1f)));
		colours.Add(new ColourVector("bottomDive", new Color(1f, 1f, 1f, 1f)));
		// Several bottom* entries are identical opaque white under different names, so each can be
		// retuned separately without affecting the others.
		colours.Add(new ColourVector("bottomDiveH", new Color(1f, 1f, 1f, 1f)));
		colours.Add(new ColourVector("bottomDownloading", new Color(1f, 1f, 1f, 1f)));
		colours.Add(new ColourVector("bottomDownloadingH", new Color(1f, 1f, 1f, 1f)));
		colours.Add(new ColourVector("bottomDownloadBar", new Color(132f/255f, 187f/255f, 1f/255f, 1f)));
		colours.Add(new ColourVector("bottomDownloadBarBG", new Color(70f/255f, 83f/255f, 8f/255f, 1f)));
		colours.Add(new ColourVector("bottomIcon", new Color(1f, 1f, 1f, 1f)));
		colours.Add(new ColourVector("bottomActivate", new Color(1f, 1f, 1f, 1f)));
		colours.Add(new ColourVector("bottomActivateH", new Color(1f, 1f, 1f, 1f)));
		colours.Add(new ColourVector("bottomActivateIcon", new Color(228f/255f, 189f/255f, 31f/255f, 1f)));
		colours.Add(new ColourVector("bottomSafariH", new Color(1f, 1f, 1f, 1f)));
		colours.Add(new ColourVector("bottomSafariBG", new Color(41f/255f, 53f/255f, 56f/255f, 0.3f)));
		colours.Add(new ColourVector("bottomBarHeaderBG", new Color(43f/255f, 55f/255f, 60f/255f, 1f)));
		colours.Add(new ColourVector("bottomBarTextActive", new Color(255f/255f, 255f/255f, 255f/255f, 1f)));
		colours.Add(new ColourVector("bottomBarBGActive", new Color(33f/255f, 34f/255f, 36f/255f, 1f)));
		colours.Add(new ColourVector("tabBackground", new Color(35/255f,40/255f,42/255f, 1)));
		colours.Add(new ColourVector("tabIconActive", new Color(90/255f,157f/255f,0/255f, 1)));
		colours.Add(new ColourVector("tabSeparator", new Color(63/255f,69/255f,79/255f, 1f)));
		// The key is spelled "separatorLine". The "seperatorLine" entries further down are
		// different keys, and because lookup is exact, a caller must use the exact spelling.
		colours.Add(new ColourVector("separatorLine", new Color(114/255f,143/255f,153/255f, 1f)));

		colours.Add(new ColourVector("iconActive2", new Color(197/255f,223/255f,232/255f, 1f)));
		colours.Add(new ColourVector("iconInactive2", new Color(76/255f, 99f/255f, 107/255f, 1f)));


		colours.Add(new ColourVector("bottomBarValueText", new Color(144/255f,173/255f,183/255f, 1f)));
		colours.Add(new ColourVector("bottomBarDataText", new Color(197/255f,223/255f,232/255f, 1f)));
		colours.Add(new ColourVector("bottomBarInfoText", new Color(255/255f,255/255f,255/255f, 1f)));
		
		colours.Add(new ColourVector("mapMarkerLocked", new Color(220f/255f,171f/255f,0f,1f)));
		colours.Add(new ColourVector("mapMarkerR2Download", new Color(132f/255f,187f/255f,1f/255f, 1f)));
		colours.Add(new ColourVector("mapMarkerDownloading", new Color(70f/255f,93f/255f,8f/255f, 1f)));
		colours.Add(new ColourVector("mapMarkerReady", new Color(132f/255f,187f/255f,1f/255f, 1f)));
		colours.Add(new ColourVector("mapMarkerText", new Color(0f/255f,0f/255f,0f/255f, 1f)));
		colours.Add(new ColourVector("mapMarkerTextSelect", new Color(255f/255f,255f/255f,255f/255f, 1f)));
		colours.Add(new ColourVector("mapMarkerIcon", new Color(25f/255f,30f/255f,34f/255f, 1f)));
		colours.Add(new ColourVector("mapMarkerSelect", new Color(112f/255f,159f/255f,1f/255f, 1f)));
		colours.Add(new ColourVector("mapMarkerInActive", new Color(114f/255f,114f/255f,114f/255f, 1f)));
		colours.Add(new ColourVector("mapMarkerHover", new Color(132f/255f,187f/255f,1f/255f, 1f)));
		colours.Add(new ColourVector("mapMarkerLockedHover", new Color(255f/255f,198f/255f,0f, 1f)));
		
		
		colours.Add(new ColourVector("downloadBG1", new Color(35f/255f,40f/255f,42f/255f, 0.4f)));
		colours.Add(new ColourVector("downloadBG2", new Color(35f/255f,40f/255f,42f/255f, 0.8f)));
		colours.Add(new ColourVector("downloadBG3", new Color(30f/255f, 34f/255f, 36f/255f, 0.9f)));
		colours.Add(new ColourVector("downloadText", new Color(152/255f,172/255f,181/255f, 1f)));
		colours.Add(new ColourVector("downloadSeparator", new Color(114/255f,143/255f,153/255f, 1f)));
		
		colours.Add(new ColourVector("cityLabel", new Color(198/255f, 223/255f, 232/255f, 1f)));
		colours.Add(new ColourVector("iconLabel", new Color(129f/255f, 155f/255f, 166/255f, 1f)));
		colours.Add(new ColourVector("countryLabel", new Color(129f/255f, 155f/255f, 166/255f, 0.3f)));

		colours.Add(new ColourVector("profileSpecSeparator", new Color(137f/255f, 165f/255f, 175/255f, 1f)));
		colours.Add(new ColourVector("profileText", new Color(144f/255f, 173f/255f, 183/255f, 1f)));
		colours.Add(new ColourVector("profileTextEdit", new Color(255f/255f, 255f/255f, 255/255f, 1f)));
		colours.Add(new ColourVector("profileList", new Color(123f/255f, 142f/255f, 150/255f, 0.9f)));
		// 20/100f = 0.2 alpha. The f on the divisor keeps it from being integer division, which
		// would give 0.
		colours.Add(new ColourVector("profileListHighlight", new Color(38/255f,48/255f,52/255f, 20/100f)));
		colours.Add(new ColourVector("profileTextBGLight", new Color(57/255f,73/255f,78/255f, 42/100f)));
		colours.Add(new ColourVector("profileBackground", new Color(38/255f,48/255f,52/255f, 93/100f)));
		colours.Add(new ColourVector("profileSeparator", new Color(76f/255f, 99f/255f, 107/255f, 1f)));
		colours.Add(new ColourVector("profileButtonBG", new Color(35/255f,40/255f,42/255f, 1)));
		colours.Add(new ColourVector("profileBottmBG", new Color(30/255f,34/255f,36/255f, 0.4f)));


		colours.Add(new ColourVector("shaderBackground", new Color(35/255f,40/255f,42/255f, 1)));
		colours.Add(new ColourVector("shaderIcon", new Color(27/255f,157/255f,167/255f, 1)));
		colours.Add(new ColourVector("shaderBGInactive", new Color(35/255f,40/255f,42/255f, 0.8f)));
		colours.Add(new ColourVector("shaderIconInactive", new Color(75/255f,99/255f,107/255f, 1)));
		colours.Add(new ColourVector("shaderTitle", new Color(122/255f,142/255f,151/255f, 1)));
		colours.Add(new ColourVector("shaderTitleBG", new Color(72/255f,107/255f,122/255f, 1f)));

		colours.Add(new ColourVector("lmHeader", new Color(197/255f,223/255f,232/255f, 1f)));
		colours.Add(new ColourVector("lmBGLeft", new Color(38/255f,48/255f,52/255f, 0.7f)));
		colours.Add(new ColourVector("lmRegionSeparator", new Color(76/255f, 99/255f, 107/255f, 1)));
		colours.Add(new ColourVector("lmRegionBG", new Color(35/255f, 40/255f, 42/255f, 0.7f)));
		colours.Add(new ColourVector("lmArrow", new Color(94/255f, 112/255f, 119/255f, 1)));
		colours.Add(new ColourVector("lmIcon", new Color(122/255f, 141/255f, 150/255f, 1)));
		colours.Add(new ColourVector("lmRegionText", new Color(144/255f, 173/255f, 183/255f, 1)));
		colours.Add(new ColourVector("lmReefCount", new Color( 76/255f,  94/255f, 100/255f, 1)));
		colours.Add(new ColourVector("lmSubregionSelected", new Color(35/255f, 40/255f, 42/255f, 1)));
		colours.Add(new ColourVector("lmSubregionTextS", new Color( 255/255f, 255/255f, 255/255f, 1)));
		colours.Add(new ColourVector("lmActivate", new Color(252/255f, 189/255f, 13/255f, 1)));
		colours.Add(new ColourVector("lmDive", new Color(92/255f,156/255f, 26/255f, 1)));
		colours.Add(new ColourVector("lmDownloadBar", new Color(116/255f, 195f/255f, 28f/255f, 1)));
		colours.Add(new ColourVector("lmDownload", new Color(0, 133f/255f, 156f/255f, 1)));
		colours.Add(new ColourVector("lmText", new Color(197/255f, 223/255f, 232/255f, 1)));
		colours.Add(new ColourVector("lmReefText", new Color(218/255f, 243/255f, 252/255f, 1)));

		colours.Add(new ColourVector("backgroundLeft", new Color(38/255f, 48/255f, 52/255f, 0.7f)));
		colours.Add(new ColourVector("backgroundLeftHighlighted", new Color(57/255f, 73/255f, 78/255f, 0.4f)));
		// A distinct key from "separatorLine", with a different colour. Each spelling returns its
		// own entry.
		colours.Add(new ColourVector("seperatorLine", new Color(76/255f, 99/255f, 107/255f, 1)));
		colours.Add(new ColourVector("seperatorLine2", new Color(114/255f, 143/255f, 153/255f, 1)));
		colours.Add(new ColourVector("settingItemBg", new Color(35/255f, 40/255f, 42/255f, 0.7f)));
		colours.Add(new ColourVector("settingItemFontColor", new Color(114/255f, 143/255f, 153/255f, 1)));
		colours.Add(new ColourVector("inactiveImperial", new Color(53/255f, 64/255f, 68/255f, 1)));
		colours.Add(new ColourVector("languageLabelFontColorActive", new Color(255/255f, 255/255f, 255/255f, 1)));
		colours.Add(new ColourVector("languageLabelFontColorInActive", new Color(95/255f, 110/255f, 120/255f, 1)));
		colours.Add(new ColourVector("languagePopupListColorHighlighted", new Color(38f/255f,48f/255f,52f/255f, 20/100f)));
		colours.Add(new ColourVector("languagePopupListColor", new Color(122f/255f, 142f/255f, 151/255f, 0.9f)));
		colours.Add(new ColourVector("listArrowActive", new Color(255/255f, 255/255f, 255/255f, 1)));
		colours.Add(new ColourVector("listArrowInActive", new Color(27/255f, 157/255f, 167/255f, 1)));

		colours.Add(new ColourVector("settingsHeaderText", new Color(197/255f,223/255f,232/255f, 1)));
		colours.Add(new ColourVector("settingsIcon", new Color(59/255f,90/255f,105/255f, 1)));
		colours.Add(new ColourVector("settingsItem1FontColorActive", new Color(255/255f, 255/255f, 255/255f, 1)));
		colours.Add(new ColourVector("settingsItem1FontColorInActive",new Color(204/255f, 222/255f, 231/255f, 1)));
		// Alpha 0 makes this text colour fully transparent.
		colours.Add(new ColourVector("versionText", new Color(144/255f, 173/255f, 183/255f, 0)));
		colours.Add(new ColourVector("radioButtonSpriteInactive", new Color(255/255f, 255/255f, 255/255f, 0.6f)));
		colours.Add(new ColourVector("radioButtonSpriteActive", new Color(255/255f, 255/255f, 255/255f, 1)));
		colours.Add(new ColourVector("radioButtonTextInActive", new Color(204/255f, 222/255f, 231/255f, 0.6f)));
		colours.Add(new ColourVector("radioButtonTextActive", new Color(204/255f, 222/255f, 231/255f, 1)));

		colours.Add(new ColourVector("urlOceanMaps", new Color(9f/255f, 155f/255f, 163/255f, 1)));
		colours.Add(new ColourVector("loadingText", new Color(150f/255f, 150f/255f, 150/255f, 1)));

		// 0/255f evaluates to 0, and 50/100f gives half opacity.
		colours.Add(new ColourVector("timeSeasonBackground", new Color(0/255f, 64f/255f, 128f/255f, 50/100f)));
		colours.Add(new ColourVector("timeSeasonBorder", new Color(255f/255f, 255f/255f, 255/255f, 40/100f)));
		colours.Add(new ColourVector("timeSeasonText", new Color(255f/255f, 255f/255f, 255/255f, 75/100f)));
		colours.Add(new ColourVector("tourPopupListColorHighlighted", new Color(38f/255f,48f/255f,52f/255f, 20/100f)));
		colours.Add(new ColourVector("tourPopupListColor", new Color(122f/255f, 142f/255f, 151/255f, 0.7f)));
		colours.Add(new ColourVector("tourFontColor", new Color(255f/255f, 255/255f, 255/255f, 1)));
		colours.Add(new ColourVector("tourLineColor", new Color(255f/255f, 255/255f, 255/255f, 1)));
		// The name "gray" is a separate key from any "grey" spelling. It is mid-grey at 0.9 alpha.
		colours.Add(new ColourVector("gray", new Color(123f/255f, 123f/255f, 123/255f, 0.9f)));       

		colours.Add(new ColourVector("multiBackground", new Color(35/255f,40/255f,42/255f, 1)));
		// Alpha 0.5 applied to a blue, unlike its neighbours, which are opaque.
		colours.Add(new ColourVector("multiFont", new Color(28/255f,134/255f,248/255f, 0.5f)));
		// Last entry. Names added in this method only become available through GetColourValue once
		// an Awake has run.
		colours.Add(new ColourVector("multiSpeed", new Color(255/255f,255/255f,255/255f, 1f)));
	}
}
