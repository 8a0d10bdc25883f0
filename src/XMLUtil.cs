/*
 * Serializes objects to XML and deserializes them through XmlSerializer, reading from TextAssets
 * in Resources or AssetBundles, or from readers. The region and reef loaders are typed wrappers
 * over these.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;

public static class XMLUtil
{
	public static ReefConfig.Regions LoadRegionsFromXML( string assetName )
	{
		return LoadXmlFromResources<ReefConfig.Regions>( assetName );
	}

	public static ReefConfig.Reef LoadReef( TextReader stream )
	{
		XmlSerializer serializer = new XmlSerializer(typeof(ReefConfig.Reefs));

		ReefConfig.Reefs reefs = serializer.Deserialize(stream) as ReefConfig.Reefs;

		// Returns only the first reef in the document.
		return reefs.reefs[0];
	}

	public static ReefConfig.Region LoadRegion()
	{
		return null;
	}

	public static void SaveAsXml<T>(string path, T data) where T : class
	{
		
		// Creates or overwrites the file at path, and Close flushes the written XML to disk.
		StreamWriter stream = new StreamWriter(path);
		
		WriteAsXml(stream, data);
		stream.Close();
	}
	
	public static void WriteAsXml<T>(TextWriter stream, T data) where T : class
	{
		XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
		ns.Add(string.Empty, string.Empty); //hacky way to supress namespaces
	
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		serializer.Serialize(stream, data, ns);
	}
	
	public static T LoadXmlFromResources<T>(string path) where T : class
	{
		// Null when nothing exists at that path or the asset is not a TextAsset, which raises the
		// NullReferenceException below.
		TextAsset text = Resources.Load (path) as TextAsset;
		XmlSerializer ser = new XmlSerializer(typeof(T));
		
		if (text == null)
		{
			throw new NullReferenceException("Resources/" + path + " could not be deserialized");
		}
		
		return LoadFromXml<T>( new StringReader( text.text ) );
	}
	
	public static T LoadXmlFromAssetBundle<T>(AssetBundle assetBundle, string assetName) where T : class
	{
		TextAsset text = assetBundle.LoadAsync(assetName, typeof(TextAsset)).asset as TextAsset;
		XmlSerializer ser = new XmlSerializer(typeof(T));
		
		if (text == null)
		{
			throw new NullReferenceException("Resources/" + assetName + " could not be deserialized");
		}
		
		return LoadFromXml<T>( new StringReader( text.text ) );
	}

	// This is a helper method to deserialize
    // a class from an XML string.
	public static T LoadFromXml<T>( StringReader stream ) where T : class
    {
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		
        // Malformed XML, or a root element that does not match T, makes Deserialize throw
        // InvalidOperationException.
        return serializer.Deserialize(stream) as T;
    }
	
}
