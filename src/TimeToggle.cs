/*
 * Controls the scene's time of day: morning, noon or afternoon. SetDayTime jumps to a given time,
 * and OnToggleClicked cycles morning, noon, afternoon and back to morning. Both show exactly one
 * of three time layers and then call OnDayTimeChange. That method stores the time string in
 * Overview.STR_TIMEOFDAY, updates the label, sky hour and icon through SetValues, and notifies
 * static listeners. Start begins at noon and registers OnLanguageChange so the label is
 * re-localised when dialogs change; OnDestroy removes it.
 */
using UnityEngine;
using System;
using System.Reflection;

public class TimeToggle : MonoBehaviour {
	
	public TOD_Sky sky;

	public delegate void OnDayTimeChangeListener(string dayTime);
	/// <summary>
	/// Static, so the listeners are shared by every TimeToggle and stay registered until removed.
	/// </summary>
	public static OnDayTimeChangeListener _onDayTimeChange;

	public UISprite icon;
	public UILabel timeLabel; 

	public enum TimeOfDay {
		morning,
		noon,
		afternoon
	}
	private string currentDayTime;
	private TimeOfDay currentTimeOfDay;

	void Start () {
		// Start sets noon without changing layer visibility; only the label, sky, icon and
		// listeners are updated.
		currentDayTime = Overview.STR_CURRENT_NOON;
		currentTimeOfDay = TimeOfDay.noon;
		OnDayTimeChange();
		ReefLocalization.AddOnSetDialogsCompleteListener( OnLanguageChange );
	}

	public void OnDestroy (){
		ReefLocalization.RemoveOnSetDialogsCompleteListener( OnLanguageChange );
	}

	public void OnLanguageChange()
	{
		// Refreshes only the label text; the sky and the icon are left untouched.
		switch (currentTimeOfDay) {
			// A null label is skipped, so the component also works without one.
			case TimeOfDay.morning:		if(timeLabel != null){ timeLabel.text = ReefLocalization.GetDialog("morning").ToUpper(); } 	break;
			case TimeOfDay.noon:		if(timeLabel != null){ timeLabel.text = ReefLocalization.GetDialog("noon").ToUpper(); } 	break;
			case TimeOfDay.afternoon:	if(timeLabel != null){ timeLabel.text = ReefLocalization.GetDialog("afternoon").ToUpper(); } 	break;
		}
	}
	
	public static void AddOnDayTimeChangeListener(OnDayTimeChangeListener listener)
	{
		_onDayTimeChange += listener;
	}
	
	public static void RemoveOnDayTimeChangeListener(OnDayTimeChangeListener listener)
	{
		_onDayTimeChange -= listener;
	}

	private void OnDayTimeChange()
	{
		Overview.STR_TIMEOFDAY = currentDayTime;
		SetValues();
		if( _onDayTimeChange != null )
		{
			// Listeners receive the Overview time string, not the TimeOfDay value.
			_onDayTimeChange(currentDayTime);
		}
	}

	public void SetValues()	
	{
		// Sets the sky hour to 8 for morning, 12 for noon and 16 for afternoon. It picks the icon
		// sprite and writes the same sprite name into both the hover and normal sprites of any
		// SwitchObjectsColour.
		switch (currentTimeOfDay) {
			case TimeOfDay.morning:
				if(timeLabel != null){ timeLabel.text = ReefLocalization.GetDialog("morning").ToUpper(); }
				// The null check lets the component run without a sky.
				if(sky != null){ sky.Cycle.Hour = 8f; }
				if(icon != null){ 
					icon.spriteName = "ico_sun_rise"; 
					SwitchObjectsColour sw = icon.GetComponent<SwitchObjectsColour>();
					if(sw != null){ sw.hoverSprite = "ico_sun_rise"; sw.normalSprite = "ico_sun_rise"; }
				}
				break;
			case TimeOfDay.afternoon:
				if(timeLabel != null){ timeLabel.text = ReefLocalization.GetDialog("afternoon").ToUpper(); }
				if(sky != null){ sky.Cycle.Hour = 16f; }
				if(icon != null){ 
					icon.spriteName = "ico_night_diving"; 
					SwitchObjectsColour sw = icon.GetComponent<SwitchObjectsColour>();
					if(sw != null){ sw.hoverSprite = "ico_night_diving"; sw.normalSprite = "ico_night_diving"; }
				}	
				break;
			case TimeOfDay.noon:
				if(timeLabel != null){ timeLabel.text = ReefLocalization.GetDialog("noon").ToUpper(); }
				if(sky != null){ sky.Cycle.Hour = 12f; }
				if(icon != null){ 
					icon.spriteName = "ico_sun";
					SwitchObjectsColour sw = icon.GetComponent<SwitchObjectsColour>();
					if(sw != null){ sw.hoverSprite = "ico_sun"; sw.normalSprite = "ico_sun"; }
				}	
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Sets the time directly, makes exactly one of the three time layers visible, then runs the
	/// shared update.
	/// </summary>
	public void SetDayTime(TimeOfDay dayTime)
	{
		currentTimeOfDay = dayTime;
		switch (dayTime) {
			case TimeOfDay.morning:
				currentDayTime = Overview.STR_CURRENT_MORNING;
				GOTools.setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, true);
				GOTools.setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
				GOTools.setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
				break;
			case TimeOfDay.noon:	
				currentDayTime = Overview.STR_CURRENT_NOON;
				GOTools.setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
				GOTools.setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, true);
				GOTools.setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
				break;
			case TimeOfDay.afternoon:
				currentDayTime = Overview.STR_CURRENT_AFTERNOON;
				GOTools.setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
				GOTools.setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
				GOTools.setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, true);
				break;
		}
		OnDayTimeChange();
	}
	
	public void OnToggleClicked()
	{
		Debug.Log(GetType().Name+" - "+MethodInfo.GetCurrentMethod());
		// Advances one step: morning to noon, noon to afternoon, and afternoon back to morning.
		switch (currentTimeOfDay) {
			case TimeOfDay.afternoon:
				currentDayTime = Overview.STR_CURRENT_MORNING;
				currentTimeOfDay = TimeOfDay.morning;
				GOTools.setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, true);
				GOTools.setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
				GOTools.setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
				break;
			case TimeOfDay.noon:
				currentDayTime = Overview.STR_CURRENT_AFTERNOON;
				currentTimeOfDay = TimeOfDay.afternoon;
				GOTools.setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
				GOTools.setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
				GOTools.setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, true);
				break;
			case TimeOfDay.morning:
				currentDayTime = Overview.STR_CURRENT_NOON;
				currentTimeOfDay = TimeOfDay.noon;
				GOTools.setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
				GOTools.setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, true);
				GOTools.setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
				break;
			default:
				break;
		}
		OnDayTimeChange();
	}
}
