using UnityEngine;

public class RestrictToPlatform : MonoBehaviour
{
	/// <summary>
	/// Flags field: each platform not set runs its exclusion step on Awake.
	/// </summary>
	[EnumFlag]
	public Platforms includePlatform;

	// Use this for initialization
	void Awake()
	{
		if ( !includePlatform.Has(Platforms.Windows) )
			ExcludeOnWindows();

		if ( !includePlatform.Has(Platforms.Mac) )
			ExcludeOnMac();

		if ( !includePlatform.Has(Platforms.Android) )
			ExcludeOnAndroid();

		if ( !includePlatform.Has(Platforms.iOS) )
			ExcludeOniOS();
	}

	void ExcludeOnWindows()
	{
	}

	void ExcludeOnMac()
	{
		// Only the Mac exclusion acts, removing this whole GameObject when running on a Mac; the
		// other exclusion steps do nothing.
		if (Application.platform == RuntimePlatform.OSXPlayer)
			Destroy(gameObject);
	}

	void ExcludeOnAndroid()
	{

	}
	
	void ExcludeOniOS()
	{

	}
}
