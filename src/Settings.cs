/*
 * Drives the settings screen. At Start it fills the language popup and the toggles from
 * AppSettings. When the user edits them, it writes the changes back to AppSettings. It broadcasts
 * language and quality changes through static delegates that other components subscribe to,
 * including this screen's own quality label. Quality cycles through 1 to 3. In scene 3, opening
 * and closing the screen hides and shows the diving tool unless the license manager is active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

public class Settings: MonoBehaviour
{
	
	public UIPopupList popUpListLanguages;
	public UIToggle musicToggle;
	public UIToggle soundToggle;
	public UIToggle notificationToggle;
	public UIToggle loadingTimeTipsToggle;

	public UIToggle measurementToggle1;
	public UIToggle measurementToggle2;
	
	public UILabel versionLabel;
	public UILabel languageRegionLabel;

	public UILabel qualityLabel;

	private static string HOMEPAGE_URL = "https://www.divesite.example";
	private static string FORUM_URL = "https://forum.divesite.example";

	/// <summary>
	/// Display names for the popup. They are also the values stored in AppSettings.language,
	/// because SetLanguageStartValue and OnLanguageChange compare the two directly.
	/// </summary>
	private List<string> languageIDs;
	/// <summary>
	/// Becomes true one second after Start through Invoke. Until then the music, sound, tip,
	/// notification and measurement handlers do nothing, including any calls raised while Start
	/// sets the toggles.
	/// </summary>
	private bool initialized = false;

	public GameObject goLicenseManager;
	
	
	/// <summary>
	/// The delegate is static, so subscribers stay registered across Settings instances until they
	/// remove themselves. OnChange invokes it.
	/// </summary>
	public static OnLanguageChangeListener _onLanguageChange;	
	public delegate void OnLanguageChangeListener(string langId);		
	public static void AddOnLanguageChangeListener(OnLanguageChangeListener listener)
	{
		_onLanguageChange += listener;
	}
	
	public static void RemoveOnLanguageChangeListener(OnLanguageChangeListener listener)
	{
		_onLanguageChange -= listener;
	}

	//new quality change listener
	
	public static OnQualityChangeListener _onQualityChange;	
	/// <summary>
	/// onStartUp is true only when Start shows the stored quality. SetQuality and QualityClicked
	/// pass false.
	/// </summary>
	public delegate void OnQualityChangeListener(int quality, bool onStartUp);		
	public static void AddOnQualityChangeListener(OnQualityChangeListener listener)
	{
		_onQualityChange += listener;
	}
	
	public static void RemoveOnQualityChangeListener(OnQualityChangeListener listener)
	{
		_onQualityChange -= listener;
	}

	private static void OnQualityChange(int quality, bool atStartup){
		if (Debug.isDebugBuild) Debug.Log("Changing quality to " + quality);

		if (_onQualityChange != null)
		{
			_onQualityChange(quality, atStartup);
		}
	}
	
	
	/// <summary>
	/// Listeners receive AppSettings' langId rather than the langId argument.
	/// </summary>
	private void OnChange(string langId)	
	{
		if (_onLanguageChange != null)
		{
			_onLanguageChange(AppSettings.GetInstance().langId);
		}
	}
	
	public class Version{
		[XmlElement]
		public string version;
	}


	void Start()
	{
		// The list must exist before SetLanguagePopUpList fills it. The popup items must be in
		// place before SetLanguageStartValue selects the stored one.
		languageIDs = new List<string>();
		SetLanguagePopUpList();
		SetLanguageStartValue();
		SetToggles();
		SetVersion();

		Invoke("SetInitialized", 1f);

		divingTool = GameObject.Find("Diving Tool");

		AddOnQualityChangeListener(SetQualityLabel);

		//LOAD STARTUP QUALITY
		if (AppSettings.GetInstance().quality > 0 && AppSettings.GetInstance().quality <= 3)
		{
			// A stored quality of 1 to 3 only updates the label, with atStartup true. Any other
			// value, such as 0, is reset to 1 through SetQuality, which saves it and notifies
			// every quality listener.
			SetQualityLabel(AppSettings.GetInstance().quality, true);
		}
		else
		{
			SetQuality(1);
		}
	}

	void OnDestroy ()
	{
		// Removes the static subscription so the label of a destroyed screen is no longer updated.
		RemoveOnQualityChangeListener(SetQualityLabel);
	}



	private void SetInitialized()
	{
		initialized = true;
	}

	private void SetVersion()
	{
		versionLabel.text = AppConfig.instance.BUILD_VERSION;
	}
	
	private void SetLanguagePopUpList()
	{
		if(popUpListLanguages != null)
		{
			// The two names are added only to an empty list. Start creates a fresh list, so each
			// Start adds both.
			if(languageIDs.Count <= 0)
			{
				languageIDs.Add("Deutsch");
				languageIDs.Add("English");
			}
			
			foreach(string languageId in languageIDs)
			{
				popUpListLanguages.AddItem(languageId);
			}
		}
	}
	
	private void SetToggles()
	{
		if(musicToggle != null)
		{
			musicToggle.value = AppSettings.GetInstance().music;
		}
		
		if(soundToggle != null)
		{
			soundToggle.value = AppSettings.GetInstance().sound;
		}
		
		if(notificationToggle != null)
		{
			notificationToggle.value = AppSettings.GetInstance().notifications;
		}
		if(loadingTimeTipsToggle != null)
		{
			loadingTimeTipsToggle.value = AppSettings.GetInstance().divingTips;
		}

		if(measurementToggle1 != null && measurementToggle2 != null)
		{
			// Any stored value other than metric selects the second toggle. For metric the toggles
			// keep their editor state.
			if(!AppSettings.GetInstance().measurement.Equals("metric")){
				measurementToggle1.value = false;
				measurementToggle2.value = true;

				SetActiveColorRadio(measurementToggle2, true);
				SetActiveColorRadio(measurementToggle1, false);
			}
		}
			
		
		// Produces, for example, English, a separator, the localized measurement name and a
		// trailing space.
		languageRegionLabel.text = AppSettings.GetInstance().language + " | " + ReefLocalization.GetDialog(AppSettings.GetInstance().measurement) + " ";

		
	}
	
	private void SetLanguageStartValue()
	{
		// The stored language is selected only if it exactly matches one of the popup names.
		if(languageIDs.Count > 0 && languageIDs.Contains(AppSettings.GetInstance().language))
		{
			popUpListLanguages.value = AppSettings.GetInstance().language;
			popUpListLanguages.gameObject.GetComponent<UILabel>().text = popUpListLanguages.value;
		}
	}
	
			
	public void OnLanguageChange()
	{
		// Runs only for a real change, so re-selecting the current language notifies no listeners.
		if(popUpListLanguages.value != AppSettings.GetInstance().language)
		{
			popUpListLanguages.gameObject.GetComponent<UILabel>().text = popUpListLanguages.value;

			AppSettings.GetInstance().language = popUpListLanguages.value;
			OnChange(popUpListLanguages.value);
			
			if(languageRegionLabel != null)
			{
				languageRegionLabel.text = AppSettings.GetInstance().language + " | " + ReefLocalization.GetDialog(AppSettings.GetInstance().measurement) + " ";
			}
		}
	}

	public void UrlClicked()
	{
		Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

		FlurryEvents.UserClicked("UrlClicked");
		Application.OpenURL(HOMEPAGE_URL);
	}

	public void ForumClicked()
	{
		FlurryEvents.UserClicked("ForumClicked");

		Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
		Application.OpenURL(FORUM_URL);
	}

	/// <summary>
	/// Plays or pauses the AudioSource on Region Camera, and does nothing if that object or source
	/// is missing. It changes neither AppSettings nor AudioController.
	/// </summary>
	public void HandleMusic(bool on)
	{
		GameObject regionCamera = GameObject.Find("Region Camera");


		AudioSource audioSource = null;
		if(regionCamera != null)
		{
			audioSource = regionCamera.GetComponent<AudioSource>();
		}

		if(on)
		{
			if(audioSource != null && !audioSource.isPlaying)
			{
				audioSource.Play();
			}

		}else{
			if(audioSource != null)
			{
				audioSource.Pause();
			}
		}
	}
		
	public void OnMusicChange()
	{
		Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
		if(initialized)
		{
			if(musicToggle != null)
			{
				// Stores the setting and forwards the toggle value to AudioController only when it
				// differs from the stored one.
				if(musicToggle.value != AppSettings.GetInstance().music)
				{
					AppSettings.GetInstance().music = musicToggle.value;
					AudioController.GetInstance().MuteMusic(musicToggle.value);
				}
			}
		}
	}
	
	public void OnSoundChange()
	{
		Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
		
		if(initialized)
		{
			if(soundToggle != null)
			{
				if(soundToggle.value != AppSettings.GetInstance().sound)
				{
					AppSettings.GetInstance().sound = soundToggle.value;
					AudioController.GetInstance().MuteSound(soundToggle.value);
				}
			}
		}
	}



	/// <summary>
	/// Static, so it can be called without a settings screen. It stores the value without a range
	/// check and raises the quality event with atStartup false.
	/// </summary>
	public static void SetQuality(int quality)
	{
		AppSettings.GetInstance().quality = quality;

		OnQualityChange(quality, false);
	}

	public void QualityClicked()
	{
		
		if (Debug.isDebugBuild) Debug.Log("quality clicked");
		FlurryEvents.UserClicked("qualitySetting");
		// Cycles 1 to 2 to 3 and back to 1. A stored 3 or anything higher wraps to 1.
		if (AppSettings.GetInstance().quality >= 3)
		{
			AppSettings.GetInstance().quality = 1;
		}
		else
		{
			AppSettings.GetInstance().quality++;
		}
		
		OnQualityChange(AppSettings.GetInstance().quality, false);
	}

	private void SetQualityLabel(int quality, bool atStartUp) {

		// Values outside 1 to 3 show the low label, matching the reset to 1 in Start.
		switch (quality) {
			case 1: qualityLabel.text = ReefLocalization.GetDialog("low"); break;

			case 2: qualityLabel.text = ReefLocalization.GetDialog("medium"); break;

			case 3: qualityLabel.text = ReefLocalization.GetDialog("high"); break;

			default: qualityLabel.text = ReefLocalization.GetDialog("low"); break;
		}
	}


	public void OnDivingTipChange()
	{
		Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
		if(initialized)
		{
			if(loadingTimeTipsToggle != null)
			{
				if(loadingTimeTipsToggle.value != AppSettings.GetInstance().divingTips)
				{
					AppSettings.GetInstance().divingTips = loadingTimeTipsToggle.value;
				}
			}
		}
	}
		
	public void OnNotificationChange()
	{
		Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
		if(initialized)
		{
			if(notificationToggle != null)
			{
				if(notificationToggle.value != AppSettings.GetInstance().notifications)
				{
					AppSettings.GetInstance().notifications = notificationToggle.value;
				}
			}
		}
	}

	/// <summary>
	/// Recolours a radio toggle by switching the colour keys on the SetObjectsColour of the toggle
	/// and of its first child label. Either part is skipped when that component is missing.
	/// </summary>
	private void SetActiveColorRadio(UIToggle t, bool active)
	{
		//change sprite color
		if(t != null)
		{
			SetObjectsColour soc = t.gameObject.GetComponent<SetObjectsColour>();
			
			if(soc != null)
			{
				if(active)
				{
					soc.colour = "radioButtonSpriteActive";
				}
				else
				{ 
					soc.colour = "radioButtonSpriteInactive";
				}
				soc.SetColours();
			}
		
			//change label color
			UILabel lbl = t.gameObject.GetComponentInChildren<UILabel>();
			if(lbl != null)
			{
				SetObjectsColour label_soc = lbl.gameObject.GetComponent<SetObjectsColour>();
				if(label_soc != null)
				{
					if(active)
					{ 
						label_soc.colour = "radioButtonTextActive";
					}
					else
					{ 
						label_soc.colour = "radioButtonTextInActive";
					}
					label_soc.SetColours();
				}
			}
		}
	}


	public void OnMeasurementChange(string name)
	{
		// Looks up the active toggle of NGUI group 1. If there is none, or the screen is not yet
		// initialized, nothing changes.
		UIToggle t1 = UIToggle.GetActiveToggle(1);
		if(initialized && t1 != null)
		{
			Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
			// The display name is turned back into its dialog key. Only the key metric counts as
			// metric; every other key activates the second radio.
			string measurement = ReefLocalization.GetDialogKey(name);
			AppSettings.GetInstance().measurement = measurement;
			
			if(measurement.Equals("metric"))
			{
				SetActiveColorRadio(measurementToggle1, true);
				SetActiveColorRadio(measurementToggle2, false);
			}
			else
			{
				SetActiveColorRadio(measurementToggle2, true);
				SetActiveColorRadio(measurementToggle1, false);
			}
			languageRegionLabel.text = AppSettings.GetInstance().language + " | " + ReefLocalization.GetDialog(AppSettings.GetInstance().measurement) + " ";
		}
	}
			
	
	private GameObject divingTool;
	private GameObject m_leftjoystick;
	private GameObject m_rightJoystick;
	/// <summary>
	/// Relies on divingTool, which Start finds. In scene 3 the tool is hidden unless a license
	/// manager object is assigned and active.
	/// </summary>
	public void OnOpenSettings()
	{
		if(Application.loadedLevel==3){
			if(goLicenseManager==null || goLicenseManager.activeSelf==false){
				divingTool.SetActive(false);
			}
		}
	}

	public void OnCloseSettings()
	{
		if(Application.loadedLevel==3){
			if(goLicenseManager==null || goLicenseManager.activeSelf==false){
				divingTool.SetActive(true);
			}
		}
	}
}
