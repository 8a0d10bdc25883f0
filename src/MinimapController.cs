/*
 * Supplies a reef-specific minimap image and square world bounds to the NJGMap singleton. Update
 * polls every frame until scene index 3 is loaded and the "App Config" object has a ReefBundle
 * with a reef. It then loads the texture named in the reef configuration from the high-res bundle
 * and hands it to SetMinimapTexture, and stops polling once a texture arrives. OverrideMapBounds
 * runs separately: it needs hiResMeshBounds set first, squares those bounds and pushes them to
 * NJGMap.
 */
using UnityEngine;

public class MinimapController : MonoBehaviour {

    private bool hasReadConfiguration = false;
    public Vector3 meshCenter;
    public Vector3 meshSize;

    private Bounds _hiResMeshBounds;
    /// <summary>
    /// The setter copies center and size into the public meshCenter and meshSize. Writing those two
    /// fields directly does not change the bounds.
    /// </summary>
    public Bounds hiResMeshBounds
    {
        get
        {
            return _hiResMeshBounds;
        }
        set
        {
            _hiResMeshBounds = value;
            meshCenter = value.center;
            meshSize = value.size;
        }
    }
    Texture2D minimapTexture;

    public void OverrideMapBounds()
    {
        // Only x and z are squared and y is left as it is. For example, size (40, 5, 25) becomes
        // (40, 5, 40). When x equals z the else branch runs, with the same result.
        Bounds test;
        // Make the bounds square so the map texture does not stretch.
        if (hiResMeshBounds.size.x > hiResMeshBounds.size.z)
        {
            test = new Bounds(hiResMeshBounds.center, new Vector3(hiResMeshBounds.size.x, hiResMeshBounds.size.y, hiResMeshBounds.size.x));
        }
        else
        {
            test = new Bounds(hiResMeshBounds.center, new Vector3(hiResMeshBounds.size.z, hiResMeshBounds.size.y, hiResMeshBounds.size.z));
        }
        // Assigning through the property keeps meshCenter and meshSize in step with the squared
        // bounds.
        hiResMeshBounds = test;

        NJGMap.instance.bounds = hiResMeshBounds;
        NJGMap.instance.customBounds = hiResMeshBounds.size;
        NJGMap.instance.customBoundsCenter = hiResMeshBounds.center;

        // This runs after bounds, customBounds and customBoundsCenter are all set, so NJGMap
        // updates from the new values.
        NJGMap.instance.UpdateBounds();

        if (Debug.isDebugBuild)
        {
            Debug.Log("Found NJGMap Object, Updated Bounds");
        }
    }

    void Update()
    {
        // The flag is set only when a texture loads, so a missing image is retried, and logged in
        // debug builds, on every frame.
        if (!hasReadConfiguration)
        {
            //Make sure we are in Engine level before accesing the ReefBundle
            if (Application.loadedLevel == 3)
            {
                GameObject appConfigObject = GameObject.Find( "App Config" );
                if ( appConfigObject != null )
                {
                    ReefBundle reefBundle = appConfigObject.GetComponent<ReefBundle>( );
                    if ( reefBundle != null && reefBundle.reef != null )
                    {
                        // The last four characters are cut whatever the extension, so
                        // "reefmap.png" becomes "reefmap". A name shorter than four characters
                        // makes Substring throw.
                        string miniMapImageName = reefBundle.reef.miniMapImage.Substring( 0, reefBundle.reef.miniMapImage.Length - 4 ); //Remove .png

                        if ( Debug.isDebugBuild )
                        {
                            Debug.Log("MinimapController.cs:: Update(): Found minimap image name from reef xml = " + miniMapImageName );
                        }

                        // Ask for the miniMap from the bundle
                        Texture2D minimapTexture = reefBundle.LoadTexture2DFromReefBundle( ReefBundle.ReefBundleTypes.HighResReefBundle, miniMapImageName );
                        if(minimapTexture)
                        {
                            hasReadConfiguration = true;
                            SetMinimapTexture(minimapTexture);
                        }
                        else 
                        {                          
                            
                            if ( Debug.isDebugBuild )
                            {
                                Debug.Log("MinimapController.cs:: Update(): minimap named " + miniMapImageName + " in reef.xml was not found in the bundle with the same name." );
                            }
                        }
                     

                    }                   
                }
            }
        }
    }

    public void SetMinimapTexture(Texture2D minimapTexture)
    {
        if (minimapTexture != null)
        {
            NJGMap.instance.SetTexture(minimapTexture);
            // The texture is both applied with SetTexture and stored as userMapTexture.
            NJGMap.instance.userMapTexture = minimapTexture;
            Debug.Log("MinimapController.cs::SetMinimapTexture(): NJG MinimapObject texture set to " + minimapTexture.name);
        }
        else
        {
            Debug.LogWarning("MinimapController.cs::SetMinimapTexture(): Miniimap Texture was null");
        }
    }

    public void UpdateMinimapSize()
    {
    }
}
