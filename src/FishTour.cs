/*
 * Moves one cloned fish around a looping smooth path through a list of points built from chained
 * quadratic Bézier segments. init must set at least three points before Start runs, since Start
 * reads mPos[0] to mPos[2]; it also clones a fish template from CreateRiffStaticObjects under the
 * given parent. When a segment ends, its end point starts the next one, the next control point is
 * the old one mirrored through that end so the path keeps a smooth tangent, and the next stored
 * point, wrapping to index 0, becomes the new end.
 */
using UnityEngine;

public class FishTour : MonoBehaviour {

    public int              mNumPos;
    public Vector3[]        mPos;
    public float[]          mDist;
    private Vector3         startPoint = Vector3.zero;
    private Vector3         midPoint = Vector3.zero;
    private Vector3         endPoint = Vector3.zero;
    public float            mDT;
    public float            mSpeed;

    /// <summary>
    /// procidx is the mPos index of the current segment's end point; process is the fraction, 0 to
    /// 1, of the current segment covered.
    /// </summary>
    private int             procidx;
    private float           process;

    private GameObject      mFish;

    //--- Init Object
    public int              mID;    // Group ID
    /// <summary>
    /// Fish layer index, looked up in init.
    /// </summary>
    private int             ILAYER_FISH;

    /// <summary>
    /// If sel is out of range no fish is created and Update then does nothing.
    /// </summary>
    public void init(int id, int sel, float speed, Transform parent, Vector3[] apos)
    {
        mID = id;
        ILAYER_FISH = LayerMask.NameToLayer(Overview.STR_LAYER_FISH_LAYER);
        mNumPos = apos.Length;
        mPos = apos;
        mSpeed = speed;
        CreateFish(parent, sel);
    }

    private void CreateFish(Transform parent, int sel_fish)
    {
        if (mFish == null)
        {
            GameObject go = CreateRiffStaticObjects.GetRiffTestFish(sel_fish);
            if (go != null)
            {
                GameObject t = (GameObject)Object.Instantiate(go);
                t.layer = ILAYER_FISH;
                t.transform.localEulerAngles = new Vector3(0, -90, 0);
                t.transform.parent = parent;
                t.name = "TourFish_"+mID;
                t.renderer.castShadows = true;
                t.renderer.receiveShadows = false;
                mFish = t;
            }
        }
    }

	// Use this for initialization
	void Start()
    {
        mDT = 0;

        startPoint  = mPos[0];  
        midPoint    = mPos[1];
        endPoint    = mPos[2];

        // Points 0 to 2 form the first segment, so the next end point taken is index 3.
        procidx = 2;
	}
	
	// Update is called once per frame
	void Update()
    {
        if (mFish)
        {
            //-- porcentage atual no movimento 
            float move = Time.deltaTime * mSpeed / (Vector3.Distance(startPoint, midPoint) + Vector3.Distance(midPoint, endPoint));
            process += move;
            if (process >= 1)
            {
                // Subtracting 1 instead of resetting carries overshoot into the next segment, so
                // 1.15 becomes 0.15.
                process--;
                startPoint = endPoint; // first point is B + new point mid - curPos next piece
                // Mirrors the old control point through the end point: mid (0,0,2) and end (0,0,4)
                // give new mid (0,0,6).
                Vector3 tmp = (midPoint - endPoint) * -1 + endPoint; // P3 - pos a new middle point
                midPoint = tmp;
                // next index
                procidx++;
                if (procidx >= mNumPos)
                {
                    procidx = 0;
                }
                endPoint = mPos[procidx];
            }
            // Lerping between these two lerps gives the quadratic Bézier point, and dpos is the
            // tangent direction there.
            Vector3 pt1 = Vector3.Lerp(startPoint, midPoint, process);//curvPoint
            Vector3 pt2 = Vector3.Lerp(midPoint, endPoint, process);//linear point
            Vector3 dpos = pt2 - pt1;// ptD - ptC

            mFish.transform.position = pt1 + dpos * process;

            // Faces along the tangent, then subtracts 90 degrees from the local x angle and clears
            // the z angle.
            mFish.transform.LookAt(mFish.transform.position + dpos);
            mFish.transform.localEulerAngles = new Vector3(mFish.transform.localEulerAngles.x - 90, mFish.transform.localEulerAngles.y, 0);
        }
    }

}
