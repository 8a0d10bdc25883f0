/*
 * Copies the camera limits set on this scene object into the shared CameraController when the
 * object wakes, so each scene can give that one controller its own zoom range, rotation limits,
 * view zone and speeds. InjectCameraController can also be called directly to apply the same
 * settings to another controller.
 */
using UnityEngine;

public class RegionMapCameraSettings : MonoBehaviour
{
    public float minZoom;
    public float maxZoom;
    public float startZoom;
        
    public float minRotationX;
    public float maxRotationX;

    public float viewCenterX;
    public float viewCenterY;
    public float viewCenterZ;
    public float viewWidth;
    public float viewHeight;

    public float cameraToFloorDistance = 1f;
    public float cameraToRotationPivotDistance = 1f;
    public float viewDepth = 1000f;

    public float panSpeed = 1f;
    public float rotateSpeed = 1f;


    // Use this for initialization
    void Awake()
    {
        // Awake runs before any Start in the scene, so these values are in place before Start
        // methods run; a missing CameraController.instance only logs an error.
        InjectCameraController( CameraController.instance );
    }

    public void InjectCameraController( CameraController cc )
    {
        if (cc == null)
        {
            Debug.LogError( "CameraController doesn't exist" );
            return;
        }

        cc.CAM_MIN_ZOOM = minZoom;
        cc.CAM_MAX_ZOOM = maxZoom;
        // The current zoom factor and the zoom target both get startZoom, so neither keeps a value
        // from before these settings were applied.
        cc.m_zoomFactor = startZoom;
        cc.SetZoomTarget( startZoom );

        cc.CAM_FLOOR_DIST = cameraToFloorDistance;
        cc.CAM_ROTPOINT_DIST = cameraToRotationPivotDistance;

        cc.CAM_VIEWZONE_CENTER = new Vector3( viewCenterX, viewCenterY, viewCenterZ );
        cc.CAM_VIEWZONE_DIMENSIONS = new Vector3( viewWidth, viewHeight, viewDepth );

        cc.ROT_X_MIN = minRotationX;
        cc.ROT_X_MAX = maxRotationX;
        cc.CAM_PANSPEED = panSpeed;
        cc.CAM_ROTSPEED = rotateSpeed;

        // Records the index of the scene these settings were applied for.
        cc.initializedLevel = Application.loadedLevel;
    }
}
