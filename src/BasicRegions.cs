/*
 * Defines XML-serializable mirrors of the ReefConfig region, subregion, reef and language-content
 * types, with implicit operators that convert each level in both directions. A conversion copies
 * scalar fields directly and converts nested lists through ReefDatatypeConversion, which adds each
 * element and so calls the element type's own operator. Converting a region therefore walks the
 * whole tree: region, then subregions, then reefs, then each language list. Any nested list that
 * is null makes the conversion throw, because its Count is read.
 */
using System.CodeDom;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Root element "Regions" holds the region entries directly as repeated "Region" elements, with no
/// wrapper element.
/// </summary>
[XmlRoot("Regions")]
[System.Serializable]
public class BasicRegions
{
	[XmlElement("Region")]
	public List<BasicRegion> regions;

	/// <summary>
	/// Builds the ReefConfig.Regions root by converting each region in order. A root whose regions
	/// list is null throws; an empty list gives an empty Regions.
	/// </summary>
	public static implicit operator ReefConfig.Regions(BasicRegions root)
	{
		List<ReefConfig.Region> regionsTemp = new List<ReefConfig.Region>(root.regions.Count);
		for (int i = 0; i < root.regions.Count; i++)
		{
			regionsTemp.Add (root.regions[i]);
		}
		return new ReefConfig.Regions() { regions = regionsTemp };
	}
};

[System.Serializable]
public class BasicRegion
{
	[XmlElement("Reference")]
	public string id;
	
	[XmlElement("Version")]
	public int version;

	[XmlArray("Languages"), XmlArrayItem("Language")]
	public List<BasicLanguageContent> languages;
		
	[XmlArray("SubRegions"), XmlArrayItem("SubRegion")]
	public List<BasicSubRegion> subRegions;
	
	/// <summary>
	/// Copies id and version, then converts languages and subregions through
	/// ReefDatatypeConversion. This in turn converts every reef below them.
	/// </summary>
	public static implicit operator BasicRegion(ReefConfig.Region region)
	{
		return new BasicRegion() { 
			id = region.id,
			version = region.version, 
			languages = ReefDatatypeConversion.ToBasicLanguageContents(region.languages),
		    subRegions = ReefDatatypeConversion.BasicSubRegions(region) 
		};
	}
	
	/// <summary>
	/// The same copy in the opposite direction. The result holds new lists, but the scalar fields
	/// and strings are the same values.
	/// </summary>
	public static implicit operator ReefConfig.Region(BasicRegion region)
	{
		return new ReefConfig.Region() { 
			id = region.id,
			version = region.version, 
			languages = ReefDatatypeConversion.ToLanguageContents(region.languages),
			subRegions = ReefDatatypeConversion.SubRegions(region) 
		};
	}
}

[System.Serializable]
public class BasicSubRegion
{
	[XmlElement("Reference")]
	public string id;

	[XmlArray("Languages"), XmlArrayItem("Language")]
	public List<BasicLanguageContent> languages;
	
	[XmlArray("Reefs"), XmlArrayItem("Reef")]
	public List<BasicReef> reefs;
	
	/// <summary>
	/// Reefs are converted through BasicReefs, which applies the BasicReef operator to each reef of
	/// this subregion.
	/// </summary>
	public static implicit operator BasicSubRegion(ReefConfig.SubRegion subregion)
	{
		return new BasicSubRegion() { 
			id = subregion.id, 
			languages = ReefDatatypeConversion.ToBasicLanguageContents(subregion.languages),
			reefs = ReefDatatypeConversion.BasicReefs(subregion) 
		};
	}
	
	public static implicit operator ReefConfig.SubRegion(BasicSubRegion subregion)
	{
		List<ReefConfig.Reef> reefsTemp = new List<ReefConfig.Reef>(subregion.reefs.Count);
		for (int i = 0; i < subregion.reefs.Count; i++)
		{
			reefsTemp.Add(subregion.reefs[i]);
		}
		
		// The reefs list returned here comes from ReefDatatypeConversion.Reefs, which converts
		// each BasicReef through its implicit operator.
		return new ReefConfig.SubRegion() { 
			id = subregion.id,
			languages = ReefDatatypeConversion.ToLanguageContents(subregion.languages),
			reefs = ReefDatatypeConversion.Reefs(subregion) 
		};
	}
}

/// <summary>
/// The same class serves as a list entry under "Reefs" and as a standalone root named "Reefs".
/// </summary>
[XmlRoot("Reefs")]
[System.Serializable]
public class BasicReef
{
	[XmlElement("Reference")]
	public string id;

	[XmlElement("SubRegionReference")]
	public string subRegionId;

	[XmlElement("Version")]
	public int version;
	
	[XmlArray("Languages"), XmlArrayItem("Language")]
	public List<BasicLanguageContent> languages;

	public static implicit operator BasicReef(ReefConfig.Reef reef)
	{
		return new BasicReef() {
			id = reef.id, 
			version = reef.version, 
			languages = ReefDatatypeConversion.ToBasicLanguageContents(reef.languages)
		};
	}
	
	public static implicit operator ReefConfig.Reef(BasicReef reef)
	{
		return new ReefConfig.Reef() { 
			id = reef.id,
			version = reef.version, 
			languages = ReefDatatypeConversion.ToLanguageContents(reef.languages)
		};
	}
}

/// <summary>
/// One language's texts for a region, subregion or reef. The Code element identifies the language,
/// and IsDefault marks the entry to use by default.
/// </summary>
[System.Serializable]
public class BasicLanguageContent
{
	[XmlElement("Code")]
	public string code;

	[XmlElement("IsDefault")]
	public bool isdefault;

	[XmlElement("Title")]
	public string title;
	
	[XmlElement("SubTitle")]
	public string subtitle;

	/// <summary>
	/// A field-for-field copy in both directions. No language lists or nested objects are involved.
	/// </summary>
	public static implicit operator BasicLanguageContent(ReefConfig.LanguageContent content)
	{
		return new BasicLanguageContent() {
			code = content.code, 
			isdefault = content.isdefault,
			title = content.title, 
			subtitle = content.subtitle
		};
	}
	
	public static implicit operator ReefConfig.LanguageContent(BasicLanguageContent content)
	{
		return new ReefConfig.LanguageContent() { 
			code = content.code, 
			isdefault = content.isdefault,
			title = content.title,
			subtitle = content.subtitle
		};
	}
}
