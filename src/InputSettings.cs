/*
 * Stores key-to-action bindings, each tagged with a scene, as XML in the application's data folder
 * and reads them back from that file or from a string. Save writes whichever instance it is
 * passed, not necessarily the one it is called on. Load and LoadFromText each return a new
 * instance built by the serializer.
 */
using UnityEngine;

using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

using System.IO;

public class TAG_KEYS
{
	public int LCLICK;
	public int LCLICK_UP;
	public int LCLICK_DOWN;

	public int RCLICK;
	public int RCLICK_UP;
	public int RCLICK_DOWN;

	public int MCLICK;
	public int MCLICK_UP;
	public int MCLICK_DOWN;

	public int TAP;
	public int TAP_UP;
	public int TAP_DOWN;

	public int DTAP;
	public int DTAP_UP;
	public int DTAP_DOWN;

	public int MWHEEL;
};

public class Setting
{
	[XmlAttribute("key")] public KeyCode key;
	[XmlAttribute("action")] public TAG_ACTION action;
	[XmlAttribute("scene")] public TAG_SCENE scene;
};
public class InputSettings : MonoBehaviour
{
	private const string SETTINGS_NAME = "InputSettings";
	
	/// <summary>
	/// Serialized as one Settings element holding a Setting element per entry.
	/// </summary>
	[XmlArray("Settings")]
	[XmlArrayItem("Setting")]
	public List<Setting> Settings = new List<Setting>();

	public void Save(InputSettings iSet)
	{
		string className = Application.dataPath;
		
		className += "/" + SETTINGS_NAME + ".xml";
		
		var serializer = new XmlSerializer(typeof(InputSettings));
		// FileMode.Create replaces any existing file, so each save rewrites every binding.
		using (var stream = new FileStream(className, FileMode.Create))
		{
			serializer.Serialize(stream, iSet);
		}		
	}

	static public InputSettings Load()
	{
		string className = Application.dataPath;
		
		className += "/" + SETTINGS_NAME + ".xml";
		
		var serializer = new XmlSerializer(typeof(InputSettings));
		// FileMode.Open throws if no file has been saved yet; nothing here catches it.
		using (var stream = new FileStream(className, FileMode.Open))
		{
			return serializer.Deserialize(stream) as InputSettings;
		}		
	}

	static public InputSettings LoadFromText(string text)
	{
		var serializer = new XmlSerializer(typeof(InputSettings));
		// Expects the same XML layout that Save writes, but from in-memory text.
		return serializer.Deserialize(new StringReader(text)) as InputSettings;
	}

}
