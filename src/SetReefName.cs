/*
 * Once the ReefBundle on the App Config object reports a finished bundle load, writes the current
 * reef's title, upper-cased in the GUI language, into this object's label.
 */
using UnityEngine;
using System.Collections.Generic;


public class SetReefName : MonoBehaviour
{
	private ReefBundle reefBundle;

	private void Start()
	{
		GameObject appConfig = GameObject.Find("App Config");

		if (appConfig != null)
		{
			reefBundle = appConfig.GetComponent<ReefBundle>();

			if (reefBundle != null)
			{
				reefBundle.AddLoadBundleCompleteListener(bundleLoadedListener);
			}
		}
	}

	private void OnDestroy()
	{
		// Unregisters so the bundle no longer calls back into a destroyed component.
		if (reefBundle)
		{
			reefBundle.RemoveLoadBundleCompleteListener(bundleLoadedListener);
		}
	}

	private void bundleLoadedListener(ReefBundle.ReefBundleTypes reefBundleType, ReefConfig.Reef reef, string reefId)
	{
		// The title is read from reefBundle.reef, not from the reef argument, and gets a trailing
		// space. If no language matches GUIConfig.LangID, the label is left unchanged.
		List<ReefConfig.LanguageContent> langs = reefBundle.reef.languages;

		foreach (ReefConfig.LanguageContent languageContent in langs)
		{
			if (languageContent.code.Equals(GUIConfig.LangID))
			{
				GetComponent<UILabel>().text = languageContent.title.ToUpperInvariant() + " ";
			}
		}
	}
}
