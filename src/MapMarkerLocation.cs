/*
 * Places and sizes the name plate of a region map marker and toggles its airport and decompression
 * icons. Start finds the Region Camera's CameraController, sets _needsDelocation and calls
 * DelocateLocations, which Update keeps calling while that flag is set. Start then launches the
 * SetupPlate coroutine, which writes the object's name into the plate's TextMesh and stretches the
 * background and collider to fit. The plate is taken as child 0, with its background and text as
 * its own children 0 and 1.
 */
using UnityEngine;
using System.Collections;

public class MapMarkerLocation : MonoBehaviour {
    private CameraController _camController;
    private Vector3 _platePos;
    private Vector3 _offset;
    private bool _needsDelocation;
    private bool _isAirport;
    private bool _isDecompression;

    private void DelocateLocations() {
        
        Transform plate = transform.GetChild(0);
        Vector3 offset = Vector3.zero;

        // A zero vector marks _platePos as unset, so only the plate's first world position is
        // kept.
        if(_platePos == Vector3.zero) {
            _platePos = plate.position;
        }
        // Zoom normalised between min and max zoom, e.g. min 2, max 10 and zoom 6 give 0.5.
        float tvar = (_camController.m_zoomFactor - _camController.CAM_MIN_ZOOM) / (_camController.CAM_MAX_ZOOM - _camController.CAM_MIN_ZOOM);
        MapMarker mapMarker = GetComponent<MapMarker>();

        _needsDelocation = false;
    }

    public bool isAirport {
        get { return _isAirport; }
        set { _isAirport = value; }
    }

    public bool isDecompression {
        get { return _isDecompression; }
        set { _isDecompression = value; }
    }

    protected GameObject _FindPlateObject() {
        foreach(Transform t in transform) {
            if(t.name == "Plate")
                return t.gameObject;
        }
        return null;
    }

    protected GameObject _FindAttributeObject(string attribute) {
        foreach(Transform t in transform) {
            SpriteRenderer renderer = t.GetComponent<SpriteRenderer>();
            if(renderer != null && renderer.sprite != null) {
                Sprite sprite = renderer.sprite;
                // Matches a child whose sprite name contains the attribute text anywhere; the
                // first such child in transform order is returned.
                int lastIndex = sprite.name.LastIndexOf(attribute);
                if(lastIndex >= 0)
                    return t.gameObject;
            }
        }
        return null;
    }

    protected void _UpdateAttributeObjects() {
        GameObject airport = _FindAttributeObject("airport");
        if(airport != null) {
            airport.SetActive(_isAirport);
        }
        GameObject decompression = _FindAttributeObject("decompression");
        if(decompression != null) {
            decompression.SetActive(_isDecompression);
        }
    }

    IEnumerator SetupPlate() {
        Transform plate = transform.GetChild(0);
        Transform background = plate.GetChild(0);
        Transform text = plate.GetChild(1);

        BoxCollider bc = plate.GetComponent<BoxCollider>();

        float prevScaleX = 0.0f;
        Vector3 offset = Vector3.zero;

        TextMesh label = text.GetComponent<TextMesh>();
        // A label whose bounds are still under 0.1 high gets a wait until the end of the frame
        // before it is measured.
        if(label.renderer.bounds.size.y < 0.1) {
            yield return new WaitForEndOfFrame();
        }

        label.text = this.name;

        prevScaleX = background.localScale.x;

        background.localScale = new Vector3(label.renderer.bounds.size.x + 0.15f, background.localScale.y, background.localScale.z);
        // offset is the width gained, e.g. 1.0 to 1.5 gives 0.5; the background then moves back by
        // half of it and the text by all of it, both along world -x.
        offset = new Vector3(background.localScale.x - prevScaleX, 0.0f, 0.0f);
        background.position -= offset * 0.5f;
        text.position -= offset;
        bc.center = background.localPosition;
        bc.size = new Vector3(background.localScale.x, bc.size.y, bc.size.z);
    }

    // Use this for initialization
    void Start() {
        // GameObject.Find must find the Region Camera here, because DelocateLocations reads the
        // zoom values through _camController.
        _camController = GameObject.Find("Region Camera").GetComponent<CameraController>();
        _offset = Vector3.zero;
        _needsDelocation = true;
        _platePos = Vector3.zero;
        DelocateLocations();
        StartCoroutine("SetupPlate");
    }

    // Update is called once per frame
    void Update() {
        if(_needsDelocation) {
            DelocateLocations();
        }
    }

    public void FocusCamera() {
        if(Debug.isDebugBuild) {
            Debug.Log("FocusCamera MapMarkerLocation");
        }
        _camController.FocusOnMapMarker(0.15f, true);
    }
}
