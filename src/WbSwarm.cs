/*
 * Builds a whole fish swarm as one combined mesh. A single clone of sourceFish is parented to
 * target, and its mesh is replaced by nrOfFishs copies of the source mesh. Each copy is randomly
 * placed within the target's x scale and randomly sized, and gets its own uv2 offset for the swim
 * animation. Start also sets the target's animation speed, and LateUpdate rewinds that animation
 * whenever the target has not moved since the previous frame.
 */
using System;
using UnityEngine;

public class WbSwarm : MonoBehaviour 
{
    public string fishNameId;
    public GameObject sourceFish;
    public GameObject target;
    private Vector3 lastTargetPosition;

    public Material alternativeMaterial;
    public AudioClip audioClip;
    public Vector3 rotationOffset = new Vector3(0.0f,-90.0f,0.0f);
    public int nrOfFishs = 3;
    /// <summary>
    /// Start overwrites this with target's x scale.
    /// </summary>
    private float swarmRadius = 2;
    public float animationSpeed = 1.0f;

    /// <summary>
    /// Scales each copy's random uv2 offset. At 0, every copy keeps the source uv2.
    /// </summary>
    public float wuselFactor = 1f;

    public void Start() 
	{
        if(target.renderer)
        {
            target.renderer.enabled = false;
        }

        if(target.animation && target.animation.clip)   
        {               
            // The speed applies only to the default clip.
            target.animation[target.animation.clip.name].speed = animationSpeed;
        }

        GameObject go = (GameObject)Instantiate(sourceFish, Vector3.zero, Quaternion.identity);
        go.layer = LayerMask.NameToLayer(Overview.STR_LAYER_FISH_LAYER);
        go.transform.parent = target.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = rotationOffset;
        WbFishName fishName = go.AddComponent<WbFishName>();
        fishName.init(fishNameId);

        swarmRadius = target.transform.localScale.x;

        transform.localScale = Vector3.one;

        lastTargetPosition = target.transform.position;

        MeshFilter mf = go.GetComponent<MeshFilter>();

        Mesh sourceMesh = mf.mesh;

        // Keeps the combined mesh at or below 64000 vertices, so a 500-vertex fish allows at most
        // 128 copies. A negative count becomes 0.
        nrOfFishs = Mathf.Clamp(nrOfFishs, 0, 64000 / sourceMesh.vertexCount);
        
        Mesh swarmMesh = new Mesh();
        swarmMesh.name = "Fishswarm Mesh";
        Vector3[] vertices = new Vector3[sourceMesh.vertexCount * nrOfFishs];
        Vector3[] normals = new Vector3[sourceMesh.vertexCount * nrOfFishs];
        Vector2[] uv = new Vector2[sourceMesh.vertexCount * nrOfFishs];
        Vector2[] uv2 = new Vector2[sourceMesh.vertexCount * nrOfFishs];
        Color[] colors = new Color[sourceMesh.vertexCount * nrOfFishs];

        int[] triangles = new int[sourceMesh.triangles.Length * nrOfFishs];


        // Each pass fills one copy's vertex block. Positions are scaled by a random factor from
        // 0.75 to 1 and shifted by a random point within swarmRadius. Normals are copied unscaled,
        // and uv2 gets one random offset shared by the whole copy.
        for (int i = 0; i < sourceMesh.vertexCount * nrOfFishs; i += sourceMesh.vertexCount) 
        {
            vector3BlockCopy(sourceMesh.vertices, 0, vertices, i, sourceMesh.vertexCount, UnityEngine.Random.insideUnitSphere * swarmRadius, UnityEngine.Random.Range(0.75f, 1));
            vector3BlockCopy(sourceMesh.normals, 0, normals, i, sourceMesh.vertexCount, Vector3.zero, 1);
            vector2BlockCopy(sourceMesh.uv, 0, uv, i, sourceMesh.vertexCount, Vector2.zero);
            //uv2 for swim animation
            vector2BlockCopy(sourceMesh.uv2, 0, uv2, i, sourceMesh.vertexCount, UnityEngine.Random.insideUnitCircle * wuselFactor);
            colorBlockCopy(sourceMesh.colors, 0, colors, i, sourceMesh.vertexCount, Color.black);

        }

        // Copies the triangle list once per copy, adding the copy index times vertexCount to each
        // index. With 500 vertices, the third copy's indices rise by 1000 and point into that
        // copy's block.
        for (int i = 0; i < sourceMesh.triangles.Length * nrOfFishs; i += sourceMesh.triangles.Length) 
        {
            intBlockCopy(sourceMesh.triangles, 0, triangles, i, sourceMesh.triangles.Length, sourceMesh.vertexCount * (i / sourceMesh.triangles.Length));
        }

        // Vertices go in before triangles, because Unity checks triangle indices against the
        // current vertex count.
        swarmMesh.vertices = vertices;
        swarmMesh.normals = normals;
        swarmMesh.uv = uv;
        swarmMesh.uv2 = uv2;
        swarmMesh.colors = colors;
        swarmMesh.triangles = triangles;
        mf.mesh = swarmMesh;
        if(alternativeMaterial!=null)
        {
            go.renderer.material = alternativeMaterial;
        }
        WbStaticFish.addFishAudioClip(go, audioClip);
        
        go.renderer.receiveShadows = false;
        go.renderer.castShadows = true;

	}

    /// <summary>
    /// The comparison is exact, so any movement, however small, skips the rewind. A still target
    /// with an animation is rewound to its start every frame.
    /// </summary>
    public void LateUpdate()
    {
        if(Mathf.Abs(lastTargetPosition.x - target.transform.position.x)==0
            && Mathf.Abs(lastTargetPosition.y - target.transform.position.y)==0
            && Mathf.Abs(lastTargetPosition.z - target.transform.position.z)==0
            && target.animation)
        {
            target.animation.Rewind();
        }
        lastTargetPosition = target.transform.position;
    }

    /// <summary>
    /// If a source entry can't be read, as with a shorter or empty source, only the offset is
    /// written. If writing into the target fails, the copy stops silently.
    /// </summary>
    private void vector2BlockCopy(Vector2[] srcArray, int srcStartIndex, Vector2[] targetArray, int targetStartIndex, int length, Vector2 offset)
    {
        try
        {
            for (var i = 0; i < length; i++)
            {
                Vector2 offsetVar = offset;
                try
                {
                    offsetVar = offset + srcArray[i + srcStartIndex];
                }
                catch (System.Exception)
                {

                }
                targetArray[i + targetStartIndex] = offsetVar;
            }
        }
        catch(System.Exception)
        {

        }
    }

    /// <summary>
    /// Applies scale first, then offset. Any exception, such as a source shorter than length, stops
    /// the copy and leaves the rest of that block at zero.
    /// </summary>
    private void vector3BlockCopy(Vector3[] srcArray, int srcStartIndex, Vector3[] targetArray, int targetStartIndex, int length, Vector3 offset, float scale)
    {
        try
        {
            for (var i = 0; i < length; i++)
            {
                targetArray[i + targetStartIndex] = srcArray[i + srcStartIndex] * scale + offset;
            }
        }
        catch (System.Exception)
        {

        }
    }

    /// <summary>
    /// Shifts each triangle index by offset so it points into its copy's vertex block.
    /// </summary>
    private void intBlockCopy(int[] srcArray, int srcStartIndex, int[] targetArray, int targetStartIndex, int length, int offset)
    {
        try
        {
            for (var i = 0; i < length; i++)
            {
                targetArray[i + targetStartIndex] = srcArray[i + srcStartIndex] + offset;
            }
        }
        catch (System.Exception)
        {

        }
    }

    /// <summary>
    /// Unlike the Vector2 helper, a missing source entry ends the block, leaving its remaining
    /// colors at the all-zero default.
    /// </summary>
    private void colorBlockCopy(Color[] srcArray, int srcStartIndex, Color[] targetArray, int targetStartIndex, int length, Color offset)
    {
        try
        {
            for (var i = 0; i < length; i++)
            {
                targetArray[i + targetStartIndex] = srcArray[i + srcStartIndex] + offset;
            }
        }
        catch (System.Exception)
        {

        }
    }
}
