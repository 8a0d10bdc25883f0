// Managing the widgets the Hamburger-Menu gets when clicking on an element in the Hamburger-Menu.

using UnityEngine;

using System.Collections.Generic;

public class HamburgerManager : MonoBehaviour
{
    // What GUIObjects / Widgets need to interact with the Hamburger-Menu
    public List<UIWidget> widgetsToToggle;
    /// <summary>
    /// licenseManager, settings and mediaViewer only get the extra handling in ShowWidget if they
    /// are also entries of widgetsToToggle.
    /// </summary>
    public UIWidget licenseManager;
    public UIWidget settings;
    public UIWidget mediaViewer;

    public ReefMediaViewer myMediaViewer;
    public BackButton backButton;

    /// <summary>
    /// Found in Awake by child name, which Unity runs before OnEnable, so the exit button can be
    /// shown again each time the menu is enabled; if the child is missing, Awake throws.
    /// </summary>
    private GameObject m_buttonExit;

    void OnEnable()
    {
        m_buttonExit.SetActive(true);
    }

    void Awake()
    {
        m_buttonExit = transform.FindChild("ButtonExitProgramm").gameObject;
    }

    
	public void Start () 
	{
		// Overwrites any backButton set in the Inspector, and throws if no "btn_back" object
		// exists; the media viewer, by contrast, may be absent.
		backButton = GameObject.Find("btn_back").GetComponent<BackButton>();

        GameObject mediaViewerObj = GameObject.Find("MediaViewer");

        if(mediaViewerObj != null)
        {
            myMediaViewer = mediaViewerObj.GetComponent<ReefMediaViewer>();
        } 
	}
	
    public void ShowWidget(UIWidget widget)
    {
        // Activates the requested widget and deactivates every other widget in the list, so a
        // widget not in the list leaves all of them hidden. Choosing settings, license manager or
        // media viewer also logs a click event and pushes the matching back action.
        foreach(UIWidget w in widgetsToToggle)
        {
            if(widget == w)
            {
                if (w == settings)
                {
                    FlurryEvents.UserClicked("Settings");
                    BackButton.AddBackAction(BackButton.BackAction.Settings);
                }
                else if (w == licenseManager)
                {
                    FlurryEvents.UserClicked("LicenseManager");
                    BackButton.AddBackAction(BackButton.BackAction.LicenseManager);
                }
                else if(w == mediaViewer)
                {
                    FlurryEvents.UserClicked("MediaViewer");
                    if(myMediaViewer != null)
                    {
                        myMediaViewer.AttemptSetCurrentImage(null);
                    }
                    BackButton.AddBackAction(BackButton.BackAction.MediaViewer);
                }

                NGUITools.SetActive(w.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(w.gameObject, false);
            }
        }
    }

    public void HideAllWidgets()
    {
        foreach(UIWidget w in widgetsToToggle)
        {
            NGUITools.SetActive(w.gameObject, false);
        }
    }
}
