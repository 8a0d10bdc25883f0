/*
 * Holds one scene-wide instance, set in Start, that static accessors read for fish and coral
 * templates, per-coral materials and reef clusters, so no static member may be called before Start
 * has run. Start collects active descendants whose names contain "aa_" under the fish root as fish
 * templates and moves them far away, collects every active descendant of the coral root as coral
 * templates, then sizes the material slots. AddCurrentCluster keeps the live cluster list bounded
 * by deleting the cluster farthest from the diving camera once the limit is reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreateRiffStaticObjects : MonoBehaviour 
{
    public GameObject[] RiffFishes;
    public GameObject[] RiffCorals;
    
    private Renderer RiffRenderer;
    private Material RiffMaterial;
    private Material[] RiffObjectMaterials;
    
    private string STR_FISH_PREFAB = "EG_Region_Asset_Bundle";
    private string STR_CORALS_PREFAB = "CoralsPrefab";

    /// <summary>
    /// Number of coral templates assigned in the inspector, captured in Start before the coral
    /// array may be replaced by the scene search; GetNumRiffObj returns this count, not the
    /// searched count.
    /// </summary>
    private int NUM_OBJECTS;

    public static Transform mCameraTrans;

    public int FishesEveryCoral = 5;

    /// <summary>
    /// Assigned in Start; every static member in this class reads through it.
    /// </summary>
    public static CreateRiffStaticObjects mInst;

    public static int mInitID = -1;

    public Color COL_UP = new Color(1.0f, 0.9f, 0.9f);
    public Color COL_HI = new Color(0.7f, 1.0f, 0.95f);
    public Color COL_MED = new Color(0.5f, 0.5f, 1.0f);
    public Color COL_DN = new Color(0.2f, 0.3f, 0.3f);

    private bool ShadowEnabled = true;

    private List<RiffCluster>               mCurrentCLusters = new List<RiffCluster>();
    private Dictionary<Vector3, RiffCluster> aCluster = new Dictionary<Vector3, RiffCluster>();

    private Vector3 mLossyScale = Vector3.one;

    public static Vector3 GetLossyScale()
    {
        return  mInst.mLossyScale;
    }
    public static Renderer GetRiffRenderer()
    {
        return mInst.RiffRenderer;
    }
    /// <summary>
    /// idx must be non-negative; any index at or past the array length yields null instead of
    /// throwing.
    /// </summary>
    public static GameObject GetRiffObj(int idx)
    {
        if (idx < mInst.RiffCorals.Length)
        {
            return mInst.RiffCorals[idx];
        }
        return null;
    }
    public static GameObject GetRiffTestFish(int idx)
    {
        if (idx < mInst.RiffFishes.Length)
        {
            return mInst.RiffFishes[idx];
        }
        return null;
    }
    public static int GetNumRiffTestFishes()
    {
        return mInst.RiffFishes.Length;
    }
    public static int GetNumRiffObj()
    {
        return mInst.NUM_OBJECTS;
    }
    public static int GetFishesEveryCoral()
    {
        return mInst.FishesEveryCoral;
    }
    /// <summary>
    /// The first material stored for a slot wins and later calls for the same sel leave it
    /// unchanged; sel must be below the slot count set in Start.
    /// </summary>
    public static void setRiffObjMaterial(int sel, Material material)
    {
        if (mInst.RiffObjectMaterials[sel] == null)
        {
            mInst.RiffObjectMaterials[sel] = material;
        }
    }

    /// <summary>
    /// Compares the squared distance from the camera to the nearest point of the scaled bounds with
    /// a squared clip distance, so no square root is needed; a camera inside the bounds gives 0 and
    /// counts as inside.
    /// </summary>
    public static bool isClusterInside(RiffCluster cluster)
    {
        if (WbDivingController.mCamera.transform != null)
        {
            // only require the nearest point on the cluster to be near the camera
            return cluster.mBoundsScaled.SqrDistance(WbDivingController.mCamera.transform.position) < WbDivingController.underwaterFarClipDistanceSqr;
        }
        return false;
    }

    public static void SetReefShaderType(int type, int shadow)
    {
    }
    public static void SetClustersVisible(bool visible)
    {
        for (int i = 0; i < mInst.mCurrentCLusters.Count; i++)
        {
            RiffCluster cluster = mInst.mCurrentCLusters[i];
            cluster.SetVisible(visible);
        }
    }
    public static void UpdateCorals()
    {
        for (int i = 0; i < mInst.mCurrentCLusters.Count; i++)
        {
            RiffCluster cluster = mInst.mCurrentCLusters[i];
            cluster.UpdateCorals();
        }
    }


    public static bool IsShadowEnabled()
    {
        return mInst.ShadowEnabled;
    }
    /// <summary>
    /// The new cluster is added before the limit check, so when the count reaches CLUSTER_MAX_SCENE
    /// one cluster is deleted and the list holds at most CLUSTER_MAX_SCENE - 1 on return; with a
    /// limit of 8, the eighth add leaves 7. The new cluster itself is removed if it is the
    /// farthest.
    /// </summary>
    public static void AddCurrentCluster(RiffCluster cl)
    {
        mInst.mCurrentCLusters.Add(cl);

        if (mInst.mCurrentCLusters.Count >= RiffCluster.CLUSTER_MAX_SCENE) // maximum num of cl allow in the screen
        {
            RiffCluster cluster = null;
            // Starting at negative infinity lets the first cluster be picked even when its
            // distance is zero.
            float maxDist = float.NegativeInfinity;
            for (int i = 0; i < mInst.mCurrentCLusters.Count; i++)
            {
                RiffCluster cl2 = mInst.mCurrentCLusters[i];
                float dist = cl2.mBoundsScaled.SqrDistance(WbDivingController.mCamera.transform.position);

                if (dist > maxDist)
                {
                    maxDist = dist;
                    cluster = cl2;
                }
            }
            if (cluster != null)
            {
                cluster.Delete();
                mInst.mCurrentCLusters.Remove(cluster);
            }
            else
            {
                Debug.LogError("No current cluster found for remove OP!");
            }
        }
    }

    private Vector4 getColVec(ref Color col)
    {
        return new Vector4(col.r, col.g, col.b, col.a);
    }

    /// <summary>
    /// Recurses into each child before testing it, so the whole subtree is walked;
    /// activeInHierarchy also checks ancestors, so descendants of inactive objects are skipped. A
    /// null filter accepts every active descendant, otherwise the name must contain the filter as a
    /// substring. The root itself is never added, and matches are appended to the caller's list
    /// without clearing it.
    /// </summary>
    public static void GetAllActiveChilds(GameObject transformForSearch, string filter, ref List<GameObject> childList)
    {
        
        foreach (Transform child in transformForSearch.transform)
        {
            GetAllActiveChilds(child.gameObject, filter, ref childList);
                
            if (child.gameObject.activeInHierarchy == true)
            {
                if (filter == null)
                {
                    childList.Add(child.gameObject);
                }
                else
                {
                    if(child.gameObject.name.Contains(filter))
                    {
                        childList.Add(child.gameObject);
                    }
                    
                }
            }
        }
    }    
    // Use this for initialization
    void Start() 
    {
        mInst           = this;
        // Shadows end up off after Start whatever the field's initial value was.
        ShadowEnabled   = false;

        NUM_OBJECTS     = RiffCorals.Length;
        GameObject fish = GameObject.Find(STR_FISH_PREFAB);
        if (fish != null)
        {
            List<GameObject> fishList = new List<GameObject>();
            GetAllActiveChilds(fish, "aa_", ref fishList);
            RiffFishes = new GameObject[fishList.Count];
            int i = 0;
            foreach (GameObject t in fishList)
            {
                // GetAllActiveChilds only returns active objects, so this keeps every entry and i
                // ends equal to the list count.
                if (t.activeInHierarchy)
                {
                    // Moves each fish template far from the reef; FishTour places clones of these
                    // templates rather than the templates themselves.
                    t.transform.position = new Vector3(-10000, -10000, -10000);
                    RiffFishes[i++] = t;
                }
            }
            Debug.Log("Fishes found: " + i);
        }
		GameObject coral = GameObject.Find(STR_CORALS_PREFAB);
        if (coral != null)
        {
            List<GameObject> coralList = new List<GameObject>();
            GetAllActiveChilds(coral, null, ref coralList);
            int i = 0;
            RiffCorals = new GameObject[coralList.Count];
            foreach (GameObject t in coralList)
            {
                RiffCorals[i++] = t;
            }
        }
        // Sized to the larger of the inspector count and the found count so a sel from either
        // source fits setRiffObjMaterial.
        RiffObjectMaterials = new Material[Mathf.Max(NUM_OBJECTS, RiffCorals.Length)];
    }

    // Update is called once per frame
    void Update() 
    {

    }

    private Color getDiveColor()
    {
        return COL_UP;
    }
}
