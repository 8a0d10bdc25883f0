/*
 * Shows a collapsible list of in-progress reef downloads, driven by events from AppConfig. Awake
 * finds the "App Config" object and subscribes four handlers. Progress events for item type "reef"
 * update an overall bar and create or refresh one row per item id, each row named after its id.
 * Completion, errors and the per-row cancel button all go through RemoveDownloadItem, which
 * destroys the row, restacks the rest and collapses the panel once at most one reef download
 * remains. Cancellation is forwarded to the static _onDownloadCancel listeners, while the static
 * cancel flag and cancelItemId hold the state until AppConfig reports the cancel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReefDownloadList: MonoBehaviour
{
    public GameObject downloadItem;
	public GameObject goParent;
	public GameObject goArrowUp;
	public GameObject goArrowDown;
	public GameObject goPopUpAlert;
	public GameObject goIcoAlert;

	public UILabel lblOverallProgress;
	public UILabel lblAlertText;
	public UIProgressBar overallProgress;

	/// <summary>
	/// Name, and so item id, of the row the user last cancelled; OnCancelled clears it.
	/// </summary>
	public static string cancelItemId;

	/// <summary>
	/// Set by ReefLocalization.SetDialogs. OnAlertClick shows this text alone when no reef name is
	/// known, otherwise it places the name between parts 1 and 2.
	/// </summary>
	public static string dialogDownloadError;
	public static string dialogDownloadError1;
	public static string dialogDownloadError2;

	private GameObject appConfigObject;
	private AppConfig appConfig;
	private RegionBundle regionBundle;
	private List<GameObject> reefDownloads;
	/// <summary>
	/// Name of the reef whose download last failed, used by OnAlertClick.
	/// </summary>
	private string reefName;

    public delegate void OnDownloadCancelListener(string itemId);
    public static OnDownloadCancelListener _onDownloadCancel;

    /// <summary>
    /// Raised by OnDownloadCancelClick and lowered in OnCancelled once AppConfig no longer holds
    /// the cancelled download.
    /// </summary>
    public static bool cancel = false;

    public static void AddOnDownloadCancelListener(OnDownloadCancelListener listener)
    {
        _onDownloadCancel += listener;
    }

    public static void RemoveOnDownloadCancelListener(OnDownloadCancelListener listener)
    {
        _onDownloadCancel -= listener;
    }

    public void OnDownloadCancel(string itemId)
    {
        // With no subscribers the delegate is null, so invoking it unchecked would throw.
        if (_onDownloadCancel != null)
        {
            _onDownloadCancel(itemId);
        }
    }

    void Awake()
    {
		reefDownloads = new List<GameObject>();
		// Requires a scene object named "App Config" that carries both AppConfig and RegionBundle.
		appConfigObject = GameObject.Find("App Config").gameObject;
		appConfig = appConfigObject.GetComponent<AppConfig>();
		regionBundle = appConfigObject.GetComponent<RegionBundle>();
		appConfig.AddDownloadProgressListener(new AppConfig.OnDownloadProgressListener(OnProgess));
		appConfig.AddDownloadCompleteListener(new AppConfig.OnDownloadCompleteListener(OnComplete));
		appConfig.AddDownloadErrorListener(new AppConfig.OnDownloadErrorListener(OnError));
		appConfig.AddDownloadCancelListener(new AppConfig.OnDownloadCancelListener(OnCancelled));

	}

	public void OnDestroy()
	{
		if(appConfig != null)
		{
			// A freshly built delegate still unsubscribes the earlier one, because delegates
			// compare equal when their target and method match.
			appConfig.RemoveDownloadProgressListener(new AppConfig.OnDownloadProgressListener(OnProgess));
			appConfig.RemoveDownloadCompleteListener(new AppConfig.OnDownloadCompleteListener(OnComplete));
			appConfig.RemoveDownloadErrorListener(new AppConfig.OnDownloadErrorListener(OnError));
			appConfig.RemoveDownloadCancelListener(new AppConfig.OnDownloadCancelListener(OnCancelled));
		}
	}

    public void OnProgess(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, float progress)
    {

        // AppConfig raises these events for other item types too; only reef downloads belong in
        // this list.
        if (itemType != "reef")
            return;

        // The overall bar updates even while the list is collapsed. For example, 0.456 becomes
        // (int)45.6 = 45, shown as "45 %".
        overallProgress.value = appConfig.GetDownloadsOverallProgress("reef");
        int overall = (int)(overallProgress.value * 100);
        lblOverallProgress.text = overall.ToString() + " %";

        // Rows are only created or refreshed while the list is expanded; after expanding, a
        // missing row appears on that item's next progress event.
        if (goParent.activeSelf)
        {

            // This local hides the field of the same name, so progress events leave the reef name
            // used by the error alert unchanged.
            string reefName = regionBundle.GetReefName(itemId);

            bool goThere = false;

            if (reefDownloads == null)
                reefDownloads = new List<GameObject>();

            foreach (GameObject go in reefDownloads)
            {
                Debug.Log("GoName = " + go.name + "     itemID = " + itemId);
                if (go.name == itemId)
                {
                    goThere = true;
                }
            }


            if (!goThere)
            {
                GameObject newGo = AddItem(goParent, downloadItem);                
                newGo.name = itemId;
                int percent = (int)(progress * 100);
                // The row prefab must keep its percent label, reef name label and progress bar at
                // child indices 1, 2 and 3.
                newGo.transform.GetChild(1).GetComponent<UILabel>().text = percent.ToString() + " %";
                newGo.transform.GetChild(2).GetComponent<UILabel>().text = reefName;
                newGo.transform.GetChild(3).GetComponent<UIProgressBar>().value = progress;
                reefDownloads.Add(newGo);
                // Restacking happens before activation so the new row first appears at its final
                // position.
                UpdatePositions();
                newGo.SetActive(true);
            }
            else
            {
                foreach (GameObject go in reefDownloads)
                {
                    if (go.name == itemId)
                    {
                        int percent = (int)(progress * 100);
                        go.transform.GetChild(1).GetComponent<UILabel>().text = percent.ToString() + " %";
                        go.transform.GetChild(3).GetComponent<UIProgressBar>().value = progress;
                    }
                }
            }



        }
       
    }

    GameObject AddItem(GameObject parent, GameObject prefab)
    {
        // The prefab's local position, rotation and scale are copied after reparenting, so the
        // copy sits where the template sits until UpdatePositions moves it.
        GameObject go = Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = prefab.transform.localPosition;
            t.localRotation = prefab.transform.localRotation;
            t.localScale = prefab.transform.localScale;
            go.layer = parent.layer;
        }
        return go;
    }


    public void OnComplete(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, WWW itemDownload)
    {

        if (itemType != "reef")
            return;

        // Finished downloads drop their row.
        RemoveDownloadItem(itemId);
    }

	public void OnError(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, string itemUrl, string error)
	{


		if (itemType != "reef")
            return;

		reefName = regionBundle.GetReefName(itemId);
		// Records the name before removal so the alert can mention it, then shows the alert icon
		// in place of both arrows.
		RemoveDownloadItem (itemId);
		goIcoAlert.SetActive (true);
		goArrowUp.SetActive (false);
		goArrowDown.SetActive (false);

	}

    public void RemoveDownloadItem(string itemId)
    {
		
        // Walks backwards and stops at the first row with a matching name; no match leaves the
        // list untouched.
        for (int x = reefDownloads.Count - 1; x >= 0; x--)
        {
            if (reefDownloads[x].name == itemId)
            {
                NGUITools.Destroy(reefDownloads[x]);
                reefDownloads.RemoveAt(x);
                UpdatePositions();
                break;
            }

        }

		// Runs whether or not a row matched. When AppConfig reports at most one reef download, it
		// hides child 0, resets the overall bar to "0 %", and collapses an expanded list to its
		// down arrow.
		if (appConfig.GetDownloadCount ("reef") <= 1) {
			transform.GetChild(0).gameObject.SetActive(false);
			lblOverallProgress.text = "0 %";
			overallProgress.value = 0;
			if (goParent.activeSelf) {
				goParent.SetActive (false);
				goArrowUp.SetActive (false);
				goArrowDown.SetActive (true);

			}
		}

    }



    private void UpdatePositions()
    {
        if (reefDownloads.Count <= 0)
            return;

        // Rows stack downward from the template's position, one widget height apart. With a height
        // of 60, the third row sits 120 units below the first.
        int height = downloadItem.GetComponent<UIWidget>().height;
        reefDownloads[0].transform.localPosition = downloadItem.transform.localPosition;
        for (int x = 1; x < reefDownloads.Count; x++)
            reefDownloads[x].transform.localPosition = reefDownloads[x-1].transform.localPosition - (Vector3.up * height);

    }

	public void OnDownloadCancelClick(GameObject go)
	{

		Debug.Log(GetType().Name+" - "+System.Reflection.MethodInfo.GetCurrentMethod());

		// Logs the click to analytics with the reef id taken from the row name.
		FlurryEvents.UserClicked ("ReefDownloadList_Cancel", "ReefID", go.name);

		// The flag and id are set before the row is removed and before the listeners run, so both
		// are already visible when the cancel is handled.
		cancel = true;
		cancelItemId = go.name;
        RemoveDownloadItem(go.name);
        OnDownloadCancel(go.name);
		

	}

    /// <summary>
    /// Ignores the event's own itemId and checks whether AppConfig still holds cancelItemId under
    /// the reported item type.
    /// </summary>
    public void OnCancelled(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId)
	{
        // AppConfig's confirmation for the last bundle of the reef clears the shared cancel state
        // set by OnDownloadCancelClick.
        cancel = cancel && appConfig.HasDownload(itemType, cancelItemId);
		if (!cancel) cancelItemId = null;
	}

	/// <summary>
	/// The up arrow collapses the list; the down arrow shown in its place expands it again.
	/// </summary>
	public void OnArrowUpClick()
	{
		Debug.Log(GetType().Name+" - "+System.Reflection.MethodInfo.GetCurrentMethod());
		goArrowDown.SetActive (true);
		goArrowUp.SetActive (false);
		goParent.SetActive(false);

	}

	public void OnArrowDownClick()
	{
		Debug.Log(GetType().Name+" - "+System.Reflection.MethodInfo.GetCurrentMethod());
		goParent.SetActive(true);
		goArrowUp.SetActive (true);
		goArrowDown.SetActive (false);
			
	}

	public void OnAlertClick()
	{

		Debug.Log(GetType().Name+" - "+System.Reflection.MethodInfo.GetCurrentMethod());

		// Hides the alert icon and restores whichever arrow matches the current expanded state,
		// undoing what OnError hid.
		goIcoAlert.SetActive (false);
		if (goParent.activeSelf) {
			goArrowUp.SetActive (true);
		} else {
			goArrowDown.SetActive (true);
		}

		// The popup type is set before Show so PopUpManager treats this as a download error.
		PopUpManager.popUpType = PopUpManager.PopUpType.DownloadError;

		// An unset or empty name falls back to the generic message that has no reef name.
		if (reefName == null || reefName == string.Empty) {
			lblAlertText.text = dialogDownloadError;
		} else {
			lblAlertText.text = dialogDownloadError1 + reefName + dialogDownloadError2;
		}	

        goPopUpAlert.GetComponent<PopUpManager>().Show();
	}

}
