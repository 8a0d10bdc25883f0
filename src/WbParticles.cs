/*
 * Shows the particle renderer only while the target is at or below activationDepth, checked in
 * LateUpdate. Start decides whether particles are allowed at all; when they are not, it
 * deactivates the object and keeps the renderer off.
 */
using UnityEngine;

public class WbParticles : MonoBehaviour
{
	public Transform target;
	public float activationDepth;
	bool particleActivated = true; // this is true at first
	public ParticleRenderer particlEmitterRenderer;
	
	public void Start ()
	{
		particlEmitterRenderer.enabled = false;
		int qualityLevel = QualitySettings.GetQualityLevel();
		if(qualityLevel >= 0 || Application.isEditor)
		{
			particlEmitterRenderer.enabled = true;
			gameObject.SetActive(true);
			particleActivated = true;
		}
		else
		{
			particlEmitterRenderer.enabled = false;
			gameObject.SetActive(false);
			particleActivated = false;
		}
	}
	
	public void LateUpdate ()
	{
		if(particleActivated) 
		{
			// Example: with activationDepth -5, a target at y -6 shows particles and one at -4
			// hides them.
			if(target.position.y <= activationDepth) 
			{
				particlEmitterRenderer.enabled = true;
			}
			else
			{
				particlEmitterRenderer.enabled = false;
			}
		} 
		else
		{
			particlEmitterRenderer.enabled = false;
		}
	}
}
