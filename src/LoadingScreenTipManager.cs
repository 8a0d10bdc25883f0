/*
 * Picks a random loading-screen tip number and shows or hides that tip in whichever of two
 * loading-screen containers exists in the current scene. RandomizeTip reads the tip count from the
 * localized dialogs, falling back to 40, and stores the chosen number in static state.
 * ShowLoadingScreenTip turns that number into the dialog key loadingTimePopupTip plus the number.
 * Call RandomizeTip first to get a fresh tip; without it the last number, starting at 1, is shown
 * again. Both display methods find the Texture child and its lblText, quickTipsIcon and
 * textureDarken children by object name.
 */
using System;
using UnityEngine;

public static class LoadingScreenTipManager
{

    /// <summary>
    /// Upper bound for tip numbers. RandomizeTip resets it and reads it again on every call, and it
    /// becomes 40 when the localized count can't be parsed.
    /// </summary>
    private static int MaxNumberOfTipsInStringsXML = 40;

    /// <summary>
    /// 1-based number of the tip last chosen. RandomizeTip and ShowLoadingScreenTip share it, so
    /// showing without randomizing repeats the previous tip.
    /// </summary>
    private static int currentTipNumber = 1;


    /// <summary>
    /// Randomized the tip number, but stay withing the tip number boundries given in the tip strings XML
    /// </summary>
    public static void RandomizeTip() {
        MaxNumberOfTipsInStringsXML = 40;
        try{
            // The count arrives as localized text. A non-numeric value throws FormatException,
            // which the handler below turns back into the default of 40.
            MaxNumberOfTipsInStringsXML = int.Parse(ReefLocalization.GetDialog("loadingTimeTipCount"));
        }
        catch(FormatException e){
            if(Debug.isDebugBuild){
                Debug.LogError("LoadingScreenTipManager::RandomizeTip could not convert XML string to int. " + e.Message);
            }
            MaxNumberOfTipsInStringsXML = 40;
        }
        // Keeps the previous number so the loop redraws until it gets a different one. For
        // example, with an old tip of 7 and a count of 40, each draw of 7 is retried.
        int oldTipNumber = currentTipNumber;
        do{
            // Random.Range with ints excludes the upper bound, so count + 1 draws the tips 1 to
            // count. With a single tip there is no other one to draw, so the loop stops at once.
            currentTipNumber = UnityEngine.Random.Range(1, MaxNumberOfTipsInStringsXML + 1);
        }
        while(currentTipNumber == oldTipNumber && MaxNumberOfTipsInStringsXML > 1);
    }


    /// <summary>
    /// Shows the loading screen tip.
    /// </summary>
    public static void ShowLoadingScreenTip() {
        // Looks in the guidance-tool container first and the region-map container second. If
        // neither exists it logs an error, in debug builds only, and returns without changing any
        // UI.
        GameObject goTipContainer = GameObject.Find("UI Root/UIGuidanceTool/LoadingScreen/Container");
		
		// hotfix for UI guidance tool in region map scene:
		if(goTipContainer == null) {
			goTipContainer = GameObject.Find("UI Root/UIRegionMap/LoadingScreen/Container");
			if(goTipContainer == null) {
				if(Debug.isDebugBuild){
            		Debug.LogError("Could not find root object UI UI Root/UIRegionMap/LoadingScreen/Container. Cannot set diving tip texts.");
				}
            	return;
        	}
		}
        GameObject texture = null; ;
        // Only direct children are scanned. If several are named Texture, the last one found is
        // used.
        foreach (Transform child in goTipContainer.transform) {
            if (child.gameObject.name == "Texture") {
                texture = child.gameObject;
            }
        }
        if (texture != null) {
            GameObject lblText = null;
            GameObject icon = null;
            GameObject textureDarken = null;
            foreach (Transform child in texture.transform) {
                if (child.gameObject.name == "lblText") {
                    lblText = child.gameObject;
                }
                if (child.gameObject.name == "quickTipsIcon") {
                    icon = child.gameObject;
                }
                if (child.gameObject.name == "textureDarken") {
                    textureDarken = child.gameObject;
                }
            }
            // Each of the three children is optional and is skipped when missing. When divingTips
            // is on, the label is activated and gets the current tip text, and the icon and
            // darkening overlay are shown. When it is off, the label text is emptied but the
            // label's active state is left alone, and the other two are hidden.
            if (lblText)
            {
                UILabel tipText = lblText.GetComponent<UILabel>();
                if (AppSettings.GetInstance().divingTips)
                {
                    lblText.SetActive(true);
                    // For example, tip number 3 reads the dialog loadingTimePopupTip3.
                    tipText.text = ReefLocalization.GetDialog("loadingTimePopupTip" + currentTipNumber);
                }
                else
                {
                    tipText.text = string.Empty;
                }
            }

            if (icon)
            {
                if (AppSettings.GetInstance().divingTips)
                {
                    icon.gameObject.SetActive(true);
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }

            if (textureDarken)
            {
                if (AppSettings.GetInstance().divingTips)
                {
                    textureDarken.gameObject.SetActive(true);
                }
                else
                {
                    textureDarken.gameObject.SetActive(false);
                }
            }
        }
    }


    /// <summary>
    /// Hides the loading screen tip.
    /// </summary>
    public static void HideLoadingScreenTip() {
        // Uses the same two-container lookup as ShowLoadingScreenTip, but in debug builds it also
        // warns before trying the region-map path.
        GameObject goTipContainer = GameObject.Find("UI Root/UIGuidanceTool/LoadingScreen/Container");
		if(goTipContainer == null){
			if(Debug.isDebugBuild){
				Debug.LogWarning("Could not find root object UI Root/UIGuidanceTool/LoadingScreen/Container, searching for UI Root/UIRegionMap/LoadingScreen/Container...");
			}
			// hotfix for UI guidance tool in region map scene:
			goTipContainer = GameObject.Find("UI Root/UIRegionMap/LoadingScreen/Container");
			if(goTipContainer == null) {
				if(Debug.isDebugBuild){
            		Debug.LogError("Could not find root object UI UI Root/UIRegionMap/LoadingScreen/Container. Cannot set diving tip texts.");
				}
            	return;
        	}
		}
        GameObject texture = null;
        foreach (Transform child in goTipContainer.transform) {
            if (child.gameObject.name == "Texture") {
                texture = child.gameObject;
				if(Debug.isDebugBuild){
					Debug.Log("Found UI Root/UIGuidanceTool/LoadingScreen/Container/Texture");
				}
            }
        }
        if (texture != null) {
            GameObject lblText = null;
            GameObject icon = null;
            GameObject textureDarken = null;
            // Runs in one pass: once lblText has been seen, its text is cleared on that iteration
            // and every later one, and the icon and overlay are hidden as they are found. Unlike
            // the show path, this ignores the divingTips setting.
            foreach (Transform child in texture.transform) {
                if (child.gameObject.name == "lblText") {
                    lblText = child.gameObject;
                }
                if (lblText) {
                    UILabel tipText = lblText.GetComponent<UILabel>();
                    tipText.text = string.Empty;
                }
                if (child.gameObject.name == "quickTipsIcon")
                {
                    icon = child.gameObject;
                    icon.SetActive(false);
                }
                if (child.gameObject.name == "textureDarken")
                {
                    textureDarken = child.gameObject;
                    textureDarken.SetActive(false);
                }
            }
        }
    }
}
