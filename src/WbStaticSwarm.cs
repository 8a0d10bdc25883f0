/*
 * Spawns nrOfFishs WbFish clones at targetParent's centre and hides the parent's renderer. Each
 * fish gets the parent's x scale as radius and half of fishSpeed. One name label sits on
 * targetParent itself, and only the first fish gets the sound.
 */
using UnityEngine;

public class WbStaticSwarm : MonoBehaviour 
{
    public string fishNameId;
    public GameObject sourceFish;
    public GameObject targetParent;
    public bool lookAt;
    public Material alternativeMaterial;
    public int nrOfFishs = 10;
    public float fishSpeed = 0.1f;
    public AudioClip audioClip;

	public void Start () 
    {
        if(targetParent.renderer != null)
        {
            targetParent.renderer.enabled = false;
        }
        // One label serves the whole swarm and is initialised during the first pass of the loop.
        WbFishName fishName = targetParent.gameObject.AddComponent<WbFishName>();
        for(int i=0; i<nrOfFishs; ++i)
        {
            GameObject go = (GameObject)Instantiate(sourceFish, Vector3.zero, Quaternion.identity);
            go.transform.parent = targetParent.transform;
            go.transform.localPosition = Vector3.zero;
            WbFish wbFish = go.AddComponent<WbFish>();
            // Only the x scale is used, so a parent scaled to 4 on x gives a radius of 4.
            wbFish.radius = targetParent.transform.localScale.x;
            wbFish.speed = fishSpeed * 0.5f;
            wbFish.lookAt = lookAt;
            if(i==0)
            {
                fishName.init(fishNameId);
            }
            if(alternativeMaterial!=null)
            {
                wbFish.renderer.material = alternativeMaterial;
            }
            if(i==0)
            {
                WbStaticFish.addFishAudioClip(go, audioClip);
            }
        }
	}
}
