/*
 * Extension helpers that filter the scene's objects of type T by tag or layer, and toggle enabled
 * on an array of behaviours.
 */
using System;
using UnityEngine;

public static class UnityClassExtensions
{
	public static T[] FindObjectsOfTypeWithTag<T>(this Component self, string tag) where T : UnityEngine.Object
    {
		T[] objects = GameObject.FindObjectsOfType<T>();
		
		// Only GameObject and strict Component subclasses are filtered. Any other T returns null
		// instead of an empty array, including Component itself, because IsSubclassOf excludes the
		// type.
		if (typeof(T) == typeof(GameObject))
		{
			return System.Array.FindAll(objects, (T o) => (o as GameObject).tag == tag);	
		}
		else if	(typeof(T).IsSubclassOf(typeof(Component)))
		{
			return System.Array.FindAll(objects, (T o) => (o as Component).tag == tag);	
		}
		
	    return null;
    }
	
	public static T[] FindObjectsOfTypeOnLayer<T>(this Component self, int layer) where T : UnityEngine.Object
	{
		T[] objects = GameObject.FindObjectsOfType<T>();
		
		if (typeof(T) == typeof(GameObject))
		{
			return System.Array.FindAll(objects, (T o) => (o as GameObject).layer == layer);	
		}
		else if	(typeof(T).IsSubclassOf(typeof(Component)))
		{
			return System.Array.FindAll(objects, (T o) => (o as Component).gameObject.layer == layer);	
		}
		
		return null;
	}
	
	public static void SetComponentsActive(this Behaviour[] self, bool active)
	{
		foreach( Behaviour b in self )
		{
			b.enabled = active;
		}
	}
}
