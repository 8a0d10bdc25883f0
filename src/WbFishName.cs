/*
 * Adds a floating name label to a fish and fades it by the diver's distance. init turns an
 * identifier into a display name, clones the shared label prefab held by WbFishNameTextMesh,
 * parents it at this fish's origin, and registers with FishFinder. Update then shows, aims and
 * fades the label each frame from WbDivingController's static position, direction and followFish
 * flag.
 */
using System;
using UnityEngine;

public class WbFishName : MonoBehaviour 
{
    private GameObject go;
    private TextMesh fishNameMesh;
    private MeshRenderer fishNameMeshRenderer;

    string FishName;
	Color fontColor;
    
    /// <summary>
    /// Shared by all instances and used only as a suffix in the label object names.
    /// </summary>
    static int counter = 0;

    private float distanceThreshold = 20;

    public void Start() { }

    public void init(string displayString) 
	{
        // Keeps the text after the last underscore and capitalises its first letter, so
        // "reef_clownfish" becomes "Clownfish". Without an underscore the string is used as is.
        // The text after the underscore must not be empty, because Substring(1,1) needs a
        // character there.
        int startIndex = displayString.LastIndexOf('_');
        if(startIndex>-1)
        {
            var newString = displayString.Substring(startIndex);
            string newStringCap = newString.Substring(1,1).ToUpper();
            
            displayString = newStringCap + newString.Substring(2);
        }

        FishName = displayString;
        // Needs WbFishNameTextMesh's Awake to have set its instance first.
        go = (GameObject)Instantiate(WbFishNameTextMesh.getInstance().fishNameObject);
        go.layer = LayerMask.NameToLayer(Overview.STR_LAYER_BENEATH_SEA_LEVEL_LAYER);

        fishNameMesh = go.GetComponent<TextMesh>();

		fontColor = new Color(1.0f,1.0f,0.5f);

        fishNameMeshRenderer = go.AddComponent<MeshRenderer>();
        fishNameMeshRenderer.material = fishNameMesh.font.material;
        fishNameMeshRenderer.material.color = fontColor;

        fishNameMeshRenderer.castShadows = false;
        fishNameMeshRenderer.receiveShadows = false;
        // The label starts hidden, and Update decides when it shows.
        fishNameMeshRenderer.enabled = false;

        fishNameMesh.text = displayString;
        fishNameMesh.alignment = TextAlignment.Center;
        go.name = "fishName_" + counter;
        go.tag = "Fish";
        fishNameMesh.name = "fishNameMesh_" + counter;
        fishNameMeshRenderer.name = "fishNameMeshRenderer_" + counter;

        go.transform.parent = transform;
        go.transform.localPosition = new Vector3(0, 0, 0);

        FishFinder.AddFishName(this);
        counter++;
    }

    public string getName()
    {
        return FishName;
    }

    ~WbFishName()
    {
        counter--;
    }

    /// <summary>
    /// Needs init to have run, since go is created there. With the threshold of 20, labels beyond
    /// 20 are hidden. From 5 to 20, alpha falls from 1 to 0 (12.5 gives 0.5). From 2 to 5, alpha
    /// rises from 0 to 1 (3.5 gives 0.5). Below 2 the label is hidden. It is also hidden while
    /// followFish is set.
    /// </summary>
    public void Update()
    {
        float distance = (go.transform.position - WbDivingController.currentPosition).magnitude;

        if(distance < distanceThreshold)
        {
            if(!WbDivingController.followFish)
            {
                fishNameMeshRenderer.enabled = true;
                // Aims the label at a point 1000 units along the view direction, so every label
                // takes nearly the view's orientation.
                go.transform.LookAt(WbDivingController.currentPosition + 1000*WbDivingController.currentDirection);

                if(distance > 5)
                {
                    fontColor.a = 1 - ((distance-5)/(distanceThreshold-5));
                }
                else if (distance < 2)
                {
                    fishNameMeshRenderer.enabled = false;
                }
                else
                {
                    fontColor.a = (distance-2) /3;
                }
                fishNameMeshRenderer.material.color = fontColor;
            }
            else
            {
                fishNameMeshRenderer.enabled = false;
            }
            
        }
        else
        {
            fishNameMeshRenderer.enabled = false;
        }
    }
}
