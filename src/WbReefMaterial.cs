/*
 * Holds a reef object, shader and colour set in the inspector; Start and Update do nothing.
 */
using UnityEngine;

public class WbReefMaterial : MonoBehaviour
{

	public GameObject reef;
	public Shader macReefShader;
	public Color macReefColor;
		
	public void Start ()
	{
		
	}
	
	public void Update ()
	{
		
	}
}
