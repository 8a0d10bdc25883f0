/*
 * Switches the reef overview between four shading modes by showing the matching container and
 * title and calling the Overview shader setup for that mode. The enum order is the index into
 * goShaderContainer and goShaderTitleContainer, so both lists must follow it. Update keeps
 * searching for the medium-resolution reef object until it exists. mMaxDepth is set when the
 * overview calculation finishes. The custom ramp reads the diver's max depth from
 * ProfileInfoScreen and is redrawn whenever new profile values arrive while it is shown.
 */
using UnityEngine;
using System.Collections.Generic;


public class ShaderToggle : MonoBehaviour {
	

	public enum ShaderToggleType {STT_TEXTURE, STT_TOPO, STT_RAMP, STT_RAMP_CUSTOM}

	public List<GameObject> goShaderContainer;
	public List<GameObject> goShaderTitleContainer;

	private int currentShaderContainer;
	private GameObject goMediumRes;
	public GameObject goRampShader;
	public UILabel lbl02Custom;
	public UILabel lbl04Custom;
	public UILabel lbl06Custom;
	public UILabel lbl08Custom;
	public UILabel lbl10Custom;
	private float mMaxDepth;


	private void Awake()
	{
		currentShaderContainer = 0;
		
		Overview.AddOnCalcFinishedListener (OnCalcFinished);

		ProfileInfoScreen.AddOnNewProfileValuesListener(OnNewProfileValuesListener);
		
	}
	
	private void Update()
	{
		if(goMediumRes == null && GameObject.Find(Overview.STR_MAIN_MEDRES) != null)
		{	
			goMediumRes = GameObject.Find(Overview.STR_MAIN_MEDRES).gameObject;
		}
	}

	private void OnDestroy ()
	{
		Overview.RemoveOnCalcFinishedListener (OnCalcFinished);
		
		ProfileInfoScreen.RemoveOnNewProfileValuesListener(OnNewProfileValuesListener);
	}



	public void SwitchContainerOnClick()
	{
		Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

		// With four containers, index 3 wraps to 0.
		currentShaderContainer++;
		if(currentShaderContainer > goShaderContainer.Count-1)
		{
			currentShaderContainer = 0;
		}
		
		SetCurrentShader(currentShaderContainer);

	}

	
	public void SetCurrentShader(ShaderToggleType shaderType)
	{
		// The cast from int has no range check. An index of 4 or more matches no shader branch,
		// and ActivateShaderContainer then hides every container.
		currentShaderContainer = (int)shaderType;
		Debug.Log("Current Shader: " + currentShaderContainer);
		
		ActivateShaderContainer(currentShaderContainer);
		
		switch(shaderType){
		case ShaderToggleType.STT_TEXTURE:	SetTextureShader();	break;
		case ShaderToggleType.STT_TOPO:	SetTopographyShader();	break;
		case ShaderToggleType.STT_RAMP:	SetRampShader();	break;
		case ShaderToggleType.STT_RAMP_CUSTOM:	SetCustomRampShader();	break;
		}
	}
	
	public void SetCurrentShader(int shaderIndex)
	{
		SetCurrentShader((ShaderToggleType)shaderIndex);
	}

	/// <summary>
	/// Compares against the currentShaderContainer field, which callers set first. The title list
	/// needs at least as many entries as the container list.
	/// </summary>
	private void ActivateShaderContainer(int shaderIndex)
	{
		for(int i = 0; i < goShaderContainer.Count; i++)
		{
			if(i == currentShaderContainer)
			{
				goShaderContainer[i].SetActive(true);
				goShaderTitleContainer[i].SetActive(true);
			}else{
				goShaderContainer[i].SetActive(false);
				goShaderTitleContainer[i].SetActive(false);
			}
		}
	}
	
	private void SetTextureShader()
	{
		FlurryEvents.OnReefShaderSwitch(Overview.ReefShaderMode.OverviewTexture);
		Overview.SetReefShader (goMediumRes, string.Empty, Overview.ReefShaderMode.OverviewTexture);
	}
	
	private void SetTopographyShader()
	{
		FlurryEvents.OnReefShaderSwitch(Overview.ReefShaderMode.Greyscale);
		Overview.SetReefShader (goMediumRes, string.Empty, Overview.ReefShaderMode.Greyscale);
	}

	private void SetRampShader()
	{
		FlurryEvents.OnReefShaderSwitch(Overview.ReefShaderMode.Depth);
		// mMaxDepth stays 0 until OnCalcFinished runs.
		Overview.SetReefRampShader (goMediumRes, mMaxDepth, 0.75f);
	}
	
	private void SetCustomRampShader()
	{
		FlurryEvents.OnReefShaderSwitch(Overview.ReefShaderMode.MaxDepth);
		GameObject goProfileInfoScreen = GameObject.Find("ProfileInfoScreen");
		if(goProfileInfoScreen != null)
		{
			ProfileInfoScreen profileInfoScreenScript = goProfileInfoScreen.GetComponent<ProfileInfoScreen>();
			if(profileInfoScreenScript != null)
			{
				float tmpMaxDepth = profileInfoScreenScript.GetCurrentMaxDepth();
				// A zero profile depth falls back to mMaxDepth, which gives relDepth 1.
				if(tmpMaxDepth == 0)
					tmpMaxDepth = mMaxDepth;
				
				Overview.SetReefRampShader (goMediumRes, tmpMaxDepth, 0.75f);
				float relDepth = tmpMaxDepth / mMaxDepth;
				if(Debug.isDebugBuild) Debug.Log("SetCustomRampShader: relDepth: " + relDepth + " " +  tmpMaxDepth + " " + mMaxDepth);
				
				float depthStepAbsolute = tmpMaxDepth / 5;							// .../5 == depth step for 5 pics
				// With a max depth of 30 the labels read -6, -12, -18, -24 and -30 m. The int cast
				// truncates toward zero, so 32 gives -6, -12, -19, -25 and -32.
				float pos = depthStepAbsolute;
				lbl02Custom.text = ((int)(-pos)).ToString() + " m";
				pos += depthStepAbsolute;
				lbl04Custom.text = ((int)(-pos)).ToString() + " m";
				pos += depthStepAbsolute;
				lbl06Custom.text = ((int)(-pos)).ToString() + " m";
				pos += depthStepAbsolute;
				lbl08Custom.text = ((int)(-pos)).ToString() + " m";
				pos += depthStepAbsolute;
				lbl10Custom.text = ((int)(-pos)).ToString() + " m";
				
				if(goRampShader != null)
				{
					UITexture ramy = goRampShader.GetComponent<UITexture>();
					if(ramy != null)
					{
						// The draw call renders with its dynamicMaterial, so the value is also set
						// there when a draw call exists.
						ramy.material.SetFloat("_RelativeDepth",relDepth);
						
						ramy.MarkAsChanged();
						
						if(ramy.drawCall != null)
						{
							ramy.drawCall.dynamicMaterial.SetFloat("_RelativeDepth",relDepth);
						}
					}
				}
			}
		}
	}
	
	
	private void OnNewProfileValuesListener(string username, int amv, string tank, string abbr)
	{
		// Only the custom ramp depends on the profile's max depth, so other modes ignore the
		// update.
		if(currentShaderContainer == (int)ShaderToggleType.STT_RAMP_CUSTOM)
		{
			SetCustomRampShader();
		}
	}
	
	private void OnCalcFinished(UnityEngine.Bounds bounds)
	{
		// Fixes the reference depth at 100 after each calculation. The custom ramp divides by it,
		// so a 30 m dive gives relDepth 0.3.
		mMaxDepth = 100;
	}
}
