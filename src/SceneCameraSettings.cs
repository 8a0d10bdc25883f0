/*
 * Holds camera limits, view-zone bounds and speeds in a table with one row per scene and fifteen
 * columns. Each property reads one column, and the row is chosen by the currently loaded scene's
 * build index. Values therefore follow scene changes without any refresh call. Rows exist only for
 * indices 0 to 3.
 */
using UnityEngine;

public class SceneCameraSettings
{
	/// <summary>
	/// Row order must match build indices: 0 for defaults, 1 RegionMap, 2 Overview, 3 Dive. Column
	/// order must match the property indices. A loaded index of 4 or more makes every getter throw
	/// IndexOutOfRangeException.
	/// </summary>
	[HideInInspector]
	public float[,] Settings = new float[,]
	{                        
		/*minZoom,  maxZoom,  camToFloorDist, camToRotPointDist,   minRotX,   maxRotX,    vZoneCenterX,   vZoneCenterY, vZoneCenterZ, vZoneWidth,   vZoneHeight, vZoneDepth,   startZoom,  panSpeed, rotSpeed
		/* Plain defaults:*/ 
	    {              1f,        1f,              1f,               1f,         0f,       0f,              1f,             1f,              1f,       1f,           1f,         1f,           1f,      1f,       1f,},
	    /* RegionMap */
		{              0.6f,     13f,            1f,				1f,			0f,       0f,              2.379f,         -2.5929f,        -0.2711f, 48f,          24.6f,      1000f,        13f,      1f,       1f,},
		/* Overview */
		{              1f,       20f,              2f,                   20f,      10f,      80f,             1f,             1f,              1f,       1000f,        10000f,     1000f,        25f,       5f,      1f,},
		/* Dive */
		{              0.8f,     20f,              2f,                   20f,      10f,      80f,             1f,             1f,              1f,       1000f,        10000f,     1000f,        25f,       1.4f,    20f}    	

	};
	
	/// <summary>
	/// For example, with scene 1 loaded MinZoom reads Settings[1,0] = 0.6, and with scene 3 loaded
	/// it reads 0.8.
	/// </summary>
	public float MinZoom                  { get { return Settings[CurrScene(),0]; } private set {} }
	public float MaxZoom                  { get { return Settings[CurrScene(),1]; } private set {} }
	public float CamToFloorDist           { get { return Settings[CurrScene(),2]; } private set {} }
	public float CamToRotPointDist        { get { return Settings[CurrScene(),3]; } private set {} }
	public float MinRotationX             { get { return Settings[CurrScene(),4]; } private set {} }
	public float MaxRotationX             { get { return Settings[CurrScene(),5]; } private set {} }
	public float ViewZoneCenterX  				{ get { return Settings[CurrScene(),6]; } private set {} }
	public float ViewZoneCenterY					{ get { return Settings[CurrScene(),7]; } private set {} }
	public float ViewZoneCenterZ					{ get { return Settings[CurrScene(),8]; } private set {} }
	public float ViewZoneWidth  					{ get { return Settings[CurrScene(),9]; } private set {} }
	public float ViewZoneHeight						{ get { return Settings[CurrScene(),10]; } private set {} }
	public float ViewZoneDepth						{ get { return Settings[CurrScene(),11]; } private set {} }
	/// <summary>
	/// In the RegionMap row StartZoom is 13, the same as MaxZoom, so that scene opens fully zoomed
	/// out.
	/// </summary>
	public float StartZoom	 	           	{ get { return Settings[CurrScene(),12]; } private set {} }
	/// <summary>
	/// PanSpeed differs across rows: 1 for defaults and RegionMap, 5 for Overview and 1.4 for Dive.
	/// </summary>
	public float PanSpeed	              { get { return Settings[CurrScene(),13]; } private set {} }
	public float RotSpeed			            { get { return Settings[CurrScene(),14]; } private set {} }

	/// <summary>
	/// Supplies the row index used by every getter.
	/// </summary>
	private int CurrScene ()
	{
		return Application.loadedLevel;
	}
}
