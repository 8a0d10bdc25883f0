/*
 * Event data that carries an action tag with two vectors, a value and a position.
 */
using UnityEngine;
using System;

public class InputEventArgs: EventArgs
{
	public Vector3 val;
	public TAG_ACTION action;
	public Vector3 pos;
	public InputEventArgs(TAG_ACTION ietype, Vector3 val, Vector3 pos) 
	{ 
		this.val = val;
		this.action = ietype;
		this.pos = pos;
	}
}
