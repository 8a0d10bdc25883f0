/*
 * Hides every renderer under targetParent and puts a cloned fish in place of each one. Each clone
 * sits at that renderer's origin, with rotationOffset as its local rotation and unit scale. Each
 * gets a name label, the fish layer, shadow settings, an optional replacement material and an
 * optional looping sound.
 */
using UnityEngine;

public class WbStaticFish : MonoBehaviour 
{

    public string fishNameId;
    public GameObject sourceFish;
    public GameObject targetParent;
    public Vector3 rotationOffset;
    public Material alternativeMaterial;
    public AudioClip audioClip;
	
	// Use this for initialization
	public void Start () 
    {
        // GetComponentsInChildren also returns the parent's own renderer, so the parent gets a
        // fish as well.
        if(targetParent.renderer != null)
        {
            targetParent.renderer.enabled = false;
        }
        foreach(Renderer r in targetParent.GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
            GameObject go = (GameObject)Instantiate(sourceFish, Vector3.zero, Quaternion.identity);
            // Taken before the name label is added, so the label keeps its own settings.
            Renderer[] fishRenderers = go.GetComponentsInChildren<Renderer>();
            go.layer = LayerMask.NameToLayer(Overview.STR_LAYER_FISH_LAYER);
            WbFishName fishName = go.AddComponent<WbFishName>();
            fishName.init(fishNameId);
            go.transform.parent = r.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = rotationOffset;
            go.transform.localScale = Vector3.one;
            // The spawned fish gets the shadow and material settings.
            foreach(Renderer fr in fishRenderers)
            {
                fr.receiveShadows = false;
                fr.castShadows = true;

                if(alternativeMaterial!=null)
                {
                    fr.material = alternativeMaterial;
                }
            }
            addFishAudioClip(go, audioClip);
        }
	}

    /// <summary>
    /// Adds an AudioSource that loops and plays on awake. A null clip adds nothing. The swarm
    /// classes use this too.
    /// </summary>
    public static void addFishAudioClip(GameObject obj, AudioClip clip)
    {
        if(clip!=null)
        {
            AudioSource ac = obj.AddComponent<AudioSource>();
            ac.clip = clip;
            ac.playOnAwake = true;
            ac.loop = true;
        }
    }
}
