/*
 * Fills an NGUI popup list with the localized tour titles of the loaded high-res reef, and opens
 * or closes tours when an entry is picked. Item 0 is the "hide tours" entry, and item i maps to
 * tourIds[i - 1], so the two lists stay one apart. Start subscribes to bundle-load completion.
 * OnReefBundleComplete then resets state, builds the list, schedules the start tour and subscribes
 * to language changes, which rebuild the list. mInit is false while the list is rebuilt, so
 * OnValueChanged ignores any change that arrives in the meantime.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopUpListTours : MonoBehaviour
{
	public UILabel 				tourLabel;

    private ReefBundle reefBundle;
	private ReefConfig.Reef 	reef;

	public UIPopupList 		popUpList;

	List<string> 		        tourIds;

    private int chosenIndex = 0;

	bool 						mInit = false;

    private void Start()
    {
        GameObject appConfigObject = GameObject.Find("App Config");
        if (appConfigObject != null)
        {
            reefBundle = appConfigObject.GetComponent<ReefBundle>();
            // Without an "App Config" object nothing is subscribed and the list stays empty.
            reefBundle.AddLoadBundleCompleteListener(new ReefBundle.OnLoadBundleCompleteListener(OnReefBundleComplete));
        }
    }

    public void OnReefBundleComplete(ReefBundle.ReefBundleTypes type, ReefConfig.Reef reef, string reefId)
    {
        if (type == ReefBundle.ReefBundleTypes.HighResReefBundle)
        {
            mInit = false;
            chosenIndex = 0;

            tourIds = new List<string>();

            this.reef = reef;
            LoadContent();

            mInit = true;

            // Invoke finds SelectStartTour by its name string, so renaming the method silently
            // stops the start tour from being selected.
            Invoke("SelectStartTour", 0.5f);

            GUIConfig.AddOnLanguageChangeListener(new GUIConfig.OnLanguageChangeListener(OnLanguageChange));
        }
    }

    public void SelectStartTour()
    {
        if (Overview.tourAtStart != null && !Overview.tourAtStart.Equals(string.Empty))
        {
            SelectTour(Overview.tourAtStart);
        }
    }


    public void OnDestroy()
    {
        GUIConfig.RemoveOnLanguageChangeListener(new GUIConfig.OnLanguageChangeListener(OnLanguageChange));
        if (reefBundle != null)
        {
            reefBundle.RemoveLoadBundleCompleteListener(new ReefBundle.OnLoadBundleCompleteListener(OnReefBundleComplete));
        }
    }

    public void OnLanguageChange()
    {
        LoadContent();
    }

    public void LoadContent()
	{
        mInit = false;

		if (reef != null && popUpList != null)
		{
			popUpList.Clear ();

            tourIds.Clear();
            popUpList.AddItem(ReefLocalization.GetDialog("hideTours"));

            foreach (ReefConfig.Tour tour in reef.staticTours)
            {
                ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(tour.languages, GUIConfig.LangID);
                popUpList.AddItem(languageContent.title);
                tourIds.Add(tour.id);
            }
		}

        // chosenIndex is kept across rebuilds, so after a language change the label shows the same
        // entry in the new language.
        if (tourLabel != null && popUpList.items.Count > chosenIndex)
        {
            tourLabel.text = popUpList.items[chosenIndex];
        }

        mInit = true;
	}

    public void SelectTour(string id)
    {
        if (id != null)
        {
            for (int i = 0; i < tourIds.Count; i++)
            {
                if (id.Equals(tourIds[i]))
                {
                    // The item index is shifted by one past the hide entry. With tourIds ["a",
                    // "b"], id "b" matches at i = 1 and selects item 2.
                    if (i + 1 < popUpList.items.Count)
                    {
                        popUpList.value = popUpList.items[i + 1];
                        chosenIndex = i+1;
                    }
                }
            }
        }
    }

    public void OnValueChanged()
    {
        if (mInit)
        {
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

            if (tourLabel != null)
            {
                tourLabel.text = popUpList.value;
            }

            // The selection is matched by its displayed title text, not by an id.
            for (int i = 0; i < popUpList.items.Count; i++)
            {
                if (popUpList.value.Equals(popUpList.items[i]))
                {
                
                    chosenIndex = i;

                    if (i > 0)
                    {
                        ReefConfig.Tour tour = reefBundle.FindReefTour(tourIds[i - 1], false);
                        if (tour != null)
                        {
                            Debug.Log("OPEN TOUR: " + tour);
                            // The blend starts now, and the tour opens 0.21 seconds later through
                            // the invoked JumpToTour.
                            InAppGUIHelper.GetInstance().BlendOver(0.22f, 0.35f);
                            tourToJumpTo = tour;
                            Invoke("JumpToTour", 0.21f);
                        }
                        else
                        {
                            HideTours();
                        }
                    }
                    else
                    {
                        HideTours();
                    }
                }
            }
        }
	}

    /// <summary>
    /// Holds the chosen tour between OnValueChanged and the delayed JumpToTour. A second pick
    /// within the delay replaces it.
    /// </summary>
    private ReefConfig.Tour tourToJumpTo;

    public void JumpToTour()
    {
        // The open tour is closed before the new one is opened.
        Overview.CloseCurrentTour();
        Overview.OpenTour(tourToJumpTo, true);
    }

    public void HideTours()
    {
        Overview.CloseCurrentTour();
    }
}
