/*
 * Static helpers for Unity scenes fall into two groups. The first is layer visibility through the
 * main camera's culling mask: setLayerVisibility flips one bit for one layer name. The three
 * SetCameraCullingMaskFor... methods call it once per named layer to put the camera into a mode,
 * so a layer they never name keeps its current state. The second is hierarchy helpers that walk a
 * GameObject's children depth-first. Most of them test only leaf objects against an unanchored
 * regular expression, then collect, return or change the matches, or add a collider to them. No
 * state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class GOTools
{
	static private Dictionary<string, int> jp;
	
	/// <summary>
	/// Routes to one of the two bit operations below. The main camera's culling mask is the only
	/// state it touches.
	/// </summary>
	public static void setLayerVisibility(string layerName, bool visibility)
	{
		if(visibility) 
		{ 
			makeLayerVisible(layerName); 
		} else 
		{ 
			makeLayerInvisible(layerName); 
		}
	}
	
	public static void makeLayerVisible(string layerName)
	{
		
		// Sets the layer's bit and leaves every other bit as it was. Example: layer 8 ORs in 1 <<
		// 8 = 256, so a mask of 1 becomes 257. Camera.main must exist when this is called.
		Camera.main.cullingMask |= 1 << LayerMask.NameToLayer(layerName);		
	}
	
	public static void makeLayerInvisible(string layerName)
	{
		// Clears only this layer's bit by ANDing the mask with the bit's complement. With layer 8,
		// a mask of 257 becomes 1.
		Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer(layerName));
	}
	
	// pass in the parent GO, and this will find all children GOs that are at the bottom of the hierarchy (no child objects) that match the passed pattern
	// and add them to the passed list
	public static void parseMatchingChildrenToList(GameObject parent, string matchPattern, ref List<GameObject> list)
	{	
		// A null or destroyed parent adds nothing. An object with children is never tested itself,
		// only the leaves below it, in sibling order. The list is appended to and never cleared,
		// so repeated calls add up. The match is unanchored: the pattern Rock also takes
		// BigRock_01.
		if(parent)
		{
			foreach (Transform child in parent.transform) 
			{
				// if this child has children, then recursively call this function to find the children that match the pattern
				if(child.transform.childCount > 0)
				{
					parseMatchingChildrenToList(child.gameObject, matchPattern, ref list);
				} else
				{
					Match match = Regex.Match(child.gameObject.name, matchPattern);
					if(match.Success)
					{
						list.Add(child.gameObject);
					}
				}
				
			}
		}
		
	}
	
	/// <summary>
	/// Uses the same leaf-only, depth-first walk as parseMatchingChildrenToList but stops at the
	/// first matching leaf. A leaf under an earlier sibling therefore wins over a later direct leaf
	/// child. Returns null for a null parent or when nothing matches.
	/// </summary>
	public static GameObject FindFirstMatchingChild(GameObject parent, string matchPattern)
	{	
		if(parent)
		{
			GameObject thisResult = null;
			foreach (Transform child in parent.transform) 
			{
				// if this child has children, then recursively call this function to find the children that match the pattern
				if(child.transform.childCount > 0)
				{
					thisResult = FindFirstMatchingChild(child.gameObject, matchPattern);
					if(thisResult != null)
					{
						return thisResult;
					}
				} else
				{
					Match match = Regex.Match(child.gameObject.name, matchPattern);
					if(match.Success)
					{
						return child.gameObject;
					}
				}
				
			}
		}
		
		return null;
	}
	
	// search only 1 level deep
	public static GameObject FindChild(GameObject parent, string name) 
	{    
		// With recurse false, the name check on parent itself is skipped and only direct children
		// are looked at. It returns the first child whose name equals name exactly.
		return FindChildInHierarchy(parent, name, false);
	}
	
	public static GameObject FindChildInHierarchy(GameObject parent, string childName, bool recurse = true)
	{
		// Names are compared with ==, so the match is exact and case-sensitive. Each child is
		// checked, then its whole subtree is searched before the next sibling. Example: with
		// children A (holding X) and X, searching for X returns the X under A. Unlike the pattern
		// helpers, an object with children can be the result here.
		if(parent)
		{
			// base case - check if the passed parent GO is itself already correct result
			if( recurse && parent.name == childName) return parent;
			
		    foreach (Transform child in parent.transform) 
		    {
		        if(child.name == childName)
		        {
		            return child.gameObject;
		        }
				
				// don't keep recursing if we're not asking for that
			    if(recurse)
			    {
					//recurse if child has children
			        if(child.transform.childCount > 0) 
			        {
			            // The default recurse true carries through the recursion. The self-check
			            // then runs again on a child the loop has already tested.
			            GameObject found = FindChildInHierarchy(child.gameObject, childName);
			            if(found != null)
			            {
			                return found;
			            }
			        }
			    }
			}
			
			return null;	// if we got to here we failed to find any matching child
		}
		
		return null;	// parent was null/empty
    }
	
	/// <summary>
	/// Overview mode shows hotspots, ships, both overview layers and the always-visible layer, and
	/// hides most of the others. Layers not listed keep their prior state.
	/// </summary>
	public static void SetCameraCullingMaskForOverviewMode(string timeOfDay)
	{
		setLayerVisibility(Overview.STR_LAYER_ABOVE_SEA_LEVEL_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_BENEATH_SEA_LEVEL_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_MAP_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_DEEP_WATER_PLANE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_REEFMAP_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_COMPASS_ROSE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_HOTSPOT_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_SKY_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_FISH_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_SHIPS, true);
		setLayerVisibility(Overview.STR_LAYER_NGUI, false);
		setLayerVisibility(Overview.STR_LAYER_COLLIDER, false);
		setLayerVisibility(Overview.STR_LAYER_DIVE_MODE_CLICKABLE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_OVERVIEW_MODE_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_OVERVIEW_MODE_CLICKABLE_LAYER, true);
		
		// ToLower is applied to the input only, so a branch matches when its constant is written
		// in lower case. A null timeOfDay throws here before any time layer is set. Each branch
		// shows exactly one of the three time layers.
		if(timeOfDay.ToLower() == Overview.STR_CURRENT_NOON)
		{
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, true);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
			
		} else if(timeOfDay.ToLower() == Overview.STR_CURRENT_AFTERNOON)
		{
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, true);
		
		}  else if(timeOfDay.ToLower() == Overview.STR_CURRENT_MORNING)
		{
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, true);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
			
		} else
		{
			// An unrecognised time shows all three time layers rather than none. The warning is
			// written in debug builds only.
			if(Debug.isDebugBuild) Debug.LogWarning("GOTools.cs::SetCameraCullingMaskForOverviewMode(): Invalid time of day string passed = " + timeOfDay + " -- should be: " + Overview.STR_CURRENT_NOON + " or " + Overview.STR_CURRENT_AFTERNOON + " or "  + Overview.STR_CURRENT_MORNING );
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, true);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, true);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, true);
		}
		
		setLayerVisibility(Overview.STR_LAYER_INVISIBLE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_ALAWAY_VISIBLE_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_DIVING_3D_MAP_LAYER, false);
	}
	
	/// <summary>
	/// Diving mode shows the scene layers and the dive-mode clickables and hides both overview
	/// layers. Its time-of-day handling is the same as the overview version.
	/// </summary>
	public static void SetCameraCullingMaskForDivingMode(string timeOfDay)
	{
		setLayerVisibility(Overview.STR_LAYER_ABOVE_SEA_LEVEL_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_BENEATH_SEA_LEVEL_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_MAP_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_DEEP_WATER_PLANE_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_REEFMAP_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_COMPASS_ROSE_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_HOTSPOT_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_SKY_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_FISH_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_SHIPS, true);
		setLayerVisibility(Overview.STR_LAYER_NGUI, false);
		setLayerVisibility(Overview.STR_LAYER_COLLIDER, false);
		setLayerVisibility(Overview.STR_LAYER_DIVE_MODE_CLICKABLE_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_OVERVIEW_MODE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_OVERVIEW_MODE_CLICKABLE_LAYER, false);
		
		if(timeOfDay.ToLower() == Overview.STR_CURRENT_NOON)
		{
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, true);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
			
		} else if(timeOfDay.ToLower() == Overview.STR_CURRENT_AFTERNOON)
		{
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, true);
		
		}  else if(timeOfDay.ToLower() == Overview.STR_CURRENT_MORNING)
		{
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, true);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
			
		} else
		{
			if(Debug.isDebugBuild) Debug.LogWarning("GOTools.cs::SetCameraCullingMaskForDivingMode(): Invalid time of day string passed = " + timeOfDay + " -- should be: " + Overview.STR_CURRENT_NOON + " or " + Overview.STR_CURRENT_AFTERNOON + " or "  + Overview.STR_CURRENT_MORNING );
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, true);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, true);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, true);
		}
		
		setLayerVisibility(Overview.STR_LAYER_INVISIBLE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_ALAWAY_VISIBLE_LAYER, true);
		setLayerVisibility(Overview.STR_LAYER_DIVING_3D_MAP_LAYER, false);
	}
	
	
	/// <summary>
	/// Every branch of the time switch below hides all three time layers, so timeOfDay only decides
	/// whether a warning is logged. Apart from ships, the one layer shown is the 3D map layer.
	/// </summary>
	public static void SetCameraCullingMaskForDiving3DMapMode(string timeOfDay)
	{
		setLayerVisibility(Overview.STR_LAYER_ABOVE_SEA_LEVEL_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_BENEATH_SEA_LEVEL_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_MAP_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_DEEP_WATER_PLANE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_REEFMAP_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_COMPASS_ROSE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_HOTSPOT_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_SKY_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_FISH_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_SHIPS, true);
		setLayerVisibility(Overview.STR_LAYER_NGUI, false);
		setLayerVisibility(Overview.STR_LAYER_COLLIDER, false);
		setLayerVisibility(Overview.STR_LAYER_DIVE_MODE_CLICKABLE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_OVERVIEW_MODE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_OVERVIEW_MODE_CLICKABLE_LAYER, false);
		
		if(timeOfDay.ToLower() == Overview.STR_CURRENT_NOON)
		{
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
			
		} else if(timeOfDay.ToLower() == Overview.STR_CURRENT_AFTERNOON)
		{
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
		
		}  else if(timeOfDay.ToLower() == Overview.STR_CURRENT_MORNING)
		{
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
			
		} else
		{
			if(Debug.isDebugBuild) Debug.LogWarning("GOTools.cs::SetCameraCullingMaskForDivingMode(): Invalid time of day string passed = " + timeOfDay + " -- should be: " + Overview.STR_CURRENT_NOON + " or " + Overview.STR_CURRENT_AFTERNOON + " or "  + Overview.STR_CURRENT_MORNING );
			setLayerVisibility(Overview.STR_LAYER_MORNING_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_NOON_LAYER, false);
			setLayerVisibility(Overview.STR_LAYER_AFTERNOON_LAYER, false);
		}
		
		setLayerVisibility(Overview.STR_LAYER_INVISIBLE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_ALAWAY_VISIBLE_LAYER, false);
		setLayerVisibility(Overview.STR_LAYER_DIVING_3D_MAP_LAYER, true);
	}
	
	public static void setPropertyInChildren(GameObject parent, string thisProperty, string thisValue) 
	{
		// The pattern .* matches every name, so every leaf under parent gets the property.
		setPropertyInChildren(parent, ".*", thisProperty, thisValue);
	}
	
	public static void setPropertyInChildren(GameObject parent, string matchPattern, string thisProperty, string thisValue) 
	{		
		// A null or destroyed parent logs a debug warning and changes nothing.
		if(!parent)
		{
			if(Debug.isDebugBuild) Debug.LogWarning("DivingModeImporter::setObjectPropertyInChildren: passed null/empty parent object with pattern match: " + matchPattern);
			return;
		}
		
		foreach (Transform child in parent.transform) 
		{
			// if this child has children, then recursively call this function to find the children that match the pattern
			if(child.transform.childCount > 0)
			{
				setPropertyInChildren(child.gameObject, matchPattern, thisProperty, thisValue);
			} else
			{
				// Only leaves are tested, with the same unanchored match as the other helpers.
				Match match = Regex.Match(child.gameObject.name, matchPattern);
				if(match.Success)
				{
					try {
						
						// Property names are matched regardless of case, so IsActive and isactive
						// both work.
						switch(thisProperty.ToLowerInvariant())
						{
		
		                    case "isactive":
								// Convert.ToBoolean accepts only true or false text. Anything else
								// throws FormatException, which is caught below.
								child.gameObject.SetActive(Convert.ToBoolean(thisValue.ToLowerInvariant()));
		                        break;
								
							case "layername":
								child.gameObject.layer = LayerMask.NameToLayer(thisValue);
								break;
							
							case "isstatic":
								// Nothing is changed for isstatic. This note is logged in every
								// build, not only debug builds.
								Debug.Log("DivingModeImporter::setObjectPropertyInChildren: Attempted to set isStatic flag during runtime. This flag can only be set in editor scripts.");
								break;
								
							case "castshadows":
								// A leaf without a renderer is skipped silently.
								if(child.renderer != null)
								{
									child.renderer.castShadows = Convert.ToBoolean(thisValue.ToLowerInvariant());
								}
								break;
								
							case "receiveshadows":
								if(child.renderer != null)
								{
									child.renderer.receiveShadows = Convert.ToBoolean(thisValue.ToLowerInvariant());
								}
								
								break;
							
							case "scale":
								// float.Parse reads the invariant culture, so "1.5" is read alike
								// on every device. The result is a uniform scale on all three axes.
								float tmpFloat = float.Parse(thisValue, System.Globalization.CultureInfo.InvariantCulture);	// arbitrary float
								child.transform.localScale = Vector3.one * tmpFloat;
								break;
							
							case "visibility":
								// As in the shadow cases, a leaf without a renderer is skipped.
								if(child.renderer != null)
								{
									child.renderer.enabled = Convert.ToBoolean(thisValue.ToLowerInvariant());
								}
								break;
							
							default:
								if(Debug.isDebugBuild) Debug.Log("DivingModeImporter::setObjectPropertyInChildren: Requested unknown property to be set: " + thisProperty);
								break;
						}
						
						// This is logged for every matched leaf that did not throw. That includes
						// isstatic and unknown properties, where nothing was changed.
						if(Debug.isDebugBuild) Debug.Log("GOTools.cs::setPropertyInChildren():   >>>> set property " + thisProperty + " to value " + thisValue + " on object:" + child.gameObject.name);
						
						
		            }
					catch(FormatException fe)
					{
						// Both Convert.ToBoolean and the scale parse can land here. The failing
						// leaf is skipped and the walk goes on with its next sibling. Other
						// exception types are not caught.
						if(Debug.isDebugBuild) Debug.Log("DivingModeImporter::setObjectPropertyInChildren: Unable to convert " + thisValue + " to a Boolean (attempt to set value of " + thisProperty + " property).");
					}
				}
			}
			
		}
		
	}
	
	public static GameObject getChildGameObjectByName(GameObject fromGameObject, String withName){
	    
	    if(fromGameObject != null){
	        
	        // Looks up the named transform under fromGameObject and returns its GameObject. A null
	        // parent and a missing child both give null.
	        Transform childTransform = fromGameObject.transform.FindChild(withName);
	      
            if(childTransform != null){
            	return childTransform.gameObject;
            }
            else{
                return null;
            }
            
		}
			
	    return null;
	    
	}
	
	// Attach a MeshCollider to all child objects of this object that have a mesh
	public static void AddMeshColliderToChildren(GameObject parent)
	{	
		// Only this overload checks parent. The two-argument overload uses parent.transform at
		// once, so it must be given a live object.
		if(parent)
		{
			AddMeshColliderToChildren(parent, ".*");
		} else
		{
			if(Debug.isDebugBuild) Debug.LogWarning("DivingModeImporter::AddMeshColliderToChildren: parent object passed was null/empty!");
		}
	}	
	
	public static void AddMeshColliderToChildren(GameObject parent, string matchPattern)
	{	
		foreach (Transform child in parent.transform) 
		{
			// if this child has children, then recursively call this function to find the children that match the pattern
			if(child.transform.childCount > 0)
			{
				AddMeshColliderToChildren(child.gameObject, matchPattern);
			} 
			else if(child.GetComponent<MeshFilter>() != null && child.GetComponent<MeshCollider>() == null)
			{
				// This is reached only for leaves that have a MeshFilter and no MeshCollider yet,
				// so calling again does not stack colliders. The name pattern is checked last.
				Match match = Regex.Match(child.gameObject.name, matchPattern);
				if(match.Success)
				{
					child.gameObject.AddComponent<MeshCollider>();
				}
			}
		}	
	}
}
