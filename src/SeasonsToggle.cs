/*
 * Cycles a season state from spring to summer to autumn to winter and back to spring on each
 * click. Each change updates an icon sprite and an upper-case localized label and, when changeSky
 * is set, the date of the sky cycle, then notifies static listeners. Start places the sky at the
 * reef bundle's coordinates when one is found and subscribes to language changes so the label is
 * re-localized. OnDestroy removes that subscription.
 */
using UnityEngine;
 
public class SeasonsToggle : MonoBehaviour {
	public UILabel seasonsText;
	public bool changeSky;
	public UISprite icon;
	
	public delegate void OnSeasonChangeListener(Overview.SeasonState season);
	public static OnSeasonChangeListener _onSeasonChange;
		
	public Overview.SeasonState currentSeasonState;
	public TOD_Sky sky;
		
	
	void Start(){
		// Start always begins in spring with changeSky on, whatever the inspector set.
		currentSeasonState = Overview.SeasonState.spring;
		changeSky = true;
		SetSkyLocation();
		ReefLocalization.AddOnSetDialogsCompleteListener(new ReefLocalization.OnSetDialogsCompleteListener(OnLanguageChange));
		if(seasonsText != null){
			seasonsText.text = ReefLocalization.GetDialog("spring").ToUpper();
		}
	}
	
	public void SetSkyLocation(){
		GameObject appConfigObject = GameObject.Find("App Config");
		if(appConfigObject != null){
			
			ReefBundle reefBundle = appConfigObject.GetComponent<ReefBundle>();
			if(reefBundle != null && reefBundle.reef != null){
				sky.Cycle.Latitude = (float)reefBundle.reef.lat;
				sky.Cycle.Longitude = (float)reefBundle.reef.lon;
				// The UTC offset is one hour per 15 degrees of longitude, so longitude 150 gives
				// 10. The sky must be assigned for this branch.
				sky.Cycle.UTC = sky.Cycle.Longitude * 24f / 360f;
			}
		}
	}
		
	public void OnDestroy(){
		// Removing a new delegate instance works because delegate equality compares target and
		// method.
		ReefLocalization.RemoveOnSetDialogsCompleteListener(new ReefLocalization.OnSetDialogsCompleteListener(OnLanguageChange));		
	}
	
	/// <summary>
	/// Re-reads the current season's dialog so the label follows the chosen language.
	/// </summary>
	public void OnLanguageChange(){
		switch(currentSeasonState){
			case Overview.SeasonState.spring:
				seasonsText.text = ReefLocalization.GetDialog("spring").ToUpper();
				break;
			case Overview.SeasonState.summer:
				seasonsText.text = ReefLocalization.GetDialog("summer").ToUpper();
				break;
			case Overview.SeasonState.autumn:
				seasonsText.text = ReefLocalization.GetDialog("autumn").ToUpper();
				break;
			case Overview.SeasonState.winter:
				seasonsText.text = ReefLocalization.GetDialog("winter").ToUpper();
				break;		
		}
	}
	
	public static void AddOnSeasonChangeListener(OnSeasonChangeListener listener){
		_onSeasonChange += listener;
	}	
	public static void RemoveOnSeasonChangeListener(OnSeasonChangeListener listener){
		_onSeasonChange -= listener;
	}
	
	/// <summary>
	/// SetValues runs first so listeners receive the state after the icon, label and sky are
	/// updated.
	/// </summary>
	public void OnSeasonChange(){
		SetValues();
		
		if(_onSeasonChange != null){
			_onSeasonChange(currentSeasonState);
		}
	}
	
	/// <summary>
	/// Every season sets day 15 and a month: summer 7, autumn 10, winter 1, spring 4. The null
	/// checks let the icon, label and sky each be absent.
	/// </summary>
	public void SetValues(){
		switch(currentSeasonState){
			case Overview.SeasonState.summer:
				if(icon != null){
					icon.spriteName = "ico_sun";
				}if(seasonsText != null){
					seasonsText.text = ReefLocalization.GetDialog("summer").ToUpper();
				}
				if(sky != null){
					if(changeSky){
						sky.Cycle.Day = 15;
						sky.Cycle.Year = 2015;
						sky.Cycle.Month = 7;
					}
					
				}
				break;
			case Overview.SeasonState.autumn:
				if(icon != null){
					icon.spriteName = "ico_autumn";
				}if(seasonsText != null){
					seasonsText.text = ReefLocalization.GetDialog("autumn").ToUpper();
				}
				if(sky != null){
					if(changeSky){
						sky.Cycle.Day = 15;
						sky.Cycle.Year = 2015;
						sky.Cycle.Month = 10;
					}
				}
				break;
			case Overview.SeasonState.winter:
				if(icon != null){
					icon.spriteName = "ico_winter";
				}if(seasonsText != null){
					seasonsText.text = ReefLocalization.GetDialog("winter").ToUpper();
				}
				if(sky != null){
					if(changeSky){
						sky.Cycle.Day = 15;
						sky.Cycle.Year = 2015;
						sky.Cycle.Month = 1;
					}
					
				}
				break;
			case Overview.SeasonState.spring:
				if(icon != null){
					icon.spriteName = "ico_spring";
					SwitchObjectsColour swop = icon.GetComponent<SwitchObjectsColour>();
					if(swop != null){
						swop.normalSprite = icon.spriteName;
						swop.hoverSprite = icon.spriteName;
					}
				}
				if(seasonsText != null){
					seasonsText.text = ReefLocalization.GetDialog("spring").ToUpper();
				}
				if(sky != null){
					if(changeSky){
						sky.Cycle.Day = 15;
						sky.Cycle.Year = 2015;
						sky.Cycle.Month = 4;
					}
				}
				break;
			default:
					break;
		}
		// Copies the new sprite name into the SwitchObjectsColour normal and hover sprites so both
		// states show the new icon.
		if(icon != null){
			SwitchObjectsColour swop = icon.GetComponent<SwitchObjectsColour>();
			if(swop != null){
				swop.normalSprite = icon.spriteName;
				swop.hoverSprite = icon.spriteName;
			}
		}
	}
		
	
	public void OnSwitchSeasonClicked(){
		Debug.Log(this.GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
		
		// An unknown state stays unchanged, but OnSeasonChange still runs.
		switch(currentSeasonState){
			case Overview.SeasonState.spring:
					currentSeasonState =  Overview.SeasonState.summer;
				break;
			case Overview.SeasonState.summer:
					currentSeasonState =  Overview.SeasonState.autumn;
				break;
			case Overview.SeasonState.autumn:
					currentSeasonState =  Overview.SeasonState.winter;
				break;
			case Overview.SeasonState.winter:
					currentSeasonState =  Overview.SeasonState.spring;
				break;
			default:
				break;
		}
		OnSeasonChange();
	}
}
