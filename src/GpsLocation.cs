/*
 * Exposes the latitude and longitude of the serialized GpsVector held by a game object.
 */
using UnityEngine;

public class GpsLocation : MonoBehaviour {

    public GpsVector location;

    public double lat {
        get {
            return location.lat;
        }
    }

    public double lon {
        get {
            return location.lon;
        }
    }
}
