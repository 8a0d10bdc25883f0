using System;
using UnityEngine;

/// <summary>
/// Use this instead of [System.Flags] because Unity does not support Enum types to work with it
/// http://forum.unity3d.com/threads/18886-Enum-Flags-in-Inspector
/// </summary>
public class EnumFlagAttribute : PropertyAttribute {
	/// <summary>
	/// Stays null when the parameterless constructor is used.
	/// </summary>
	public string enumName;
	
	public EnumFlagAttribute() { }
	
	public EnumFlagAttribute(string name) {
		enumName = name;
	}
}
