/*
 * Loads fish behaviour settings once from an XML text resource and looks them up by type string.
 * The first GetInstance call builds the shared instance, whose constructor reads the resource,
 * deserializes it into the nested FishBehaviours wrapper and keeps that wrapper's list of
 * Behaviour entries. Later calls reuse the same instance, and GetBehaviour scans the kept list. If
 * the resource is missing or deserialization yields nothing, the list stays null and every
 * GetBehaviour call returns null.
 */
using System.Collections.Generic;

using System.IO;
using System.Xml.Serialization;
using UnityEngine;
public class FishBehaviourConfig
{
	public const string MOVING_SINGLE = "aa_1";
	public const string STATIC_SINGLE = "aa_2";
	public const string MOVING_SWARM = "aa_3";
	public const string STATIC_SWARM = "aa_4";
	public const string SHARK = "aa_1003_shark";
	const string XMLFILE = "FishBehaviour"; 

	#region data_members
	private static FishBehaviourConfig instance;
	private List<Behaviour> behaviours;
	#endregion	data_members

	#region constructor
	private FishBehaviourConfig(){
		FishBehaviours fb = null;		
		
		// The do/while(false) body runs exactly once; it only groups the load step.
		do{	
			TextAsset txtfile = Resources.Load(XMLFILE) as TextAsset;
			if(txtfile != null)
			{
				StringReader sr = new StringReader(txtfile.text);
				XmlSerializer xs = new XmlSerializer(typeof(FishBehaviours));
				fb = xs.Deserialize(sr) as FishBehaviours;
				sr.Close();									
			}
			else
			{
				Debug.Log("resource load failure");
			}		
		}while(false);		
		// When loading failed, behaviours is left null, and GetBehaviour checks for that case.
		if(fb != null){
			behaviours = fb.behaviours;
		}	
	}
	#endregion constructor
	
	#region public_functions
	public static FishBehaviourConfig
	GetInstance ()
	{
		// Created lazily on the first call; every later call returns the same object, so the
		// resource is read only once, even when that read failed.
		if (instance == null) {
			instance = new FishBehaviourConfig ();
			return instance;
		} else {
			return instance;
		}
	}

	public Behaviour
	GetBehaviour (string type)
	{
		if (behaviours != null){
			// Linear scan where the first matching entry wins when types repeat; an unknown type
			// returns null.
			foreach(Behaviour b in behaviours){
				if(b.type == type){
					return b;
				}
			}
		}
		return null;
	}

	#endregion public_functions
	
	[XmlRootAttribute ("FishBehaviours")]
	public class FishBehaviours
	{
		/// <summary>
		/// XmlElement on a list means each Behaviour element sits directly under the root, with no
		/// extra wrapping element.
		/// </summary>
		[XmlElementAttribute ("Behaviour")]
		public List<Behaviour> behaviours = new List<Behaviour> ();
	}
	[XmlRootAttribute ("Behaviour")]
	public class Behaviour
	{
		#region xml_members
		[XmlElementAttribute ("type")]
		public string type;//fish type, directly map to some fish entry in table
		
		[XmlElementAttribute ("speed")]
		public float fishSpeed;
		
		[XmlElementAttribute ("agility")]
		public float agility;
		
		[XmlElementAttribute ("radius")]
		public float swarmRadius;// only used when fish is moving swarm
		
		[XmlElementAttribute ("minSwarmSize")]
		public int minSwarmSize;
		
		[XmlElementAttribute ("maxSwarmSize")]
		public int maxSwarmSize;
		
		[XmlElementAttribute ("riffOffset")]
		public float riffOffset;//move distance before facing
		
		[XmlElementAttribute ("idleTime")]
		public float idleTime;//idle time when arrive a destination
	
		[XmlElementAttribute ("minDepth")]
		public float minDepth;
		
		[XmlElementAttribute ("maxDepth")]
		public float maxDepth;//depth for fish to be spawned.
		[XmlElementAttribute ("minScale")]
		public float minScale;
		[XmlElementAttribute ("maxScale")]
		public float maxScale;
	
		/// <summary>
		/// The element name must match the XML exactly, spelling included, or the value stays at
		/// zero.
		/// </summary>
		[XmlElementAttribute ("propability")]
		public float propability;
	
		[XmlElementAttribute ("shyness")]
		public float shyness;
		
		#endregion xml_members
	}
}
