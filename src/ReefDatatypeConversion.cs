/*
 * Extension methods that convert whole lists between the ReefConfig types and their Basic* XML
 * mirrors. Each method preallocates the target list and adds every element in order. Assigning an
 * element of one type to a list of the other runs the implicit operator on that element. Those
 * operators call back into these methods for their nested lists, so converting one region converts
 * its entire tree. An empty list gives an empty list, and a null list throws
 * NullReferenceException when Count is read.
 */
using System.Collections.Generic;

// For converting of reef objects / classes
public static class ReefDatatypeConversion
{
	/// <summary>
	/// Converts each BasicRegion through its implicit operator: an input of 3 regions yields a new
	/// list of 3, in the same order.
	/// </summary>
	public static List<ReefConfig.Region> ToRegions(this List<BasicRegion> regions)
	{
		List<ReefConfig.Region> regionsTemp = new List<ReefConfig.Region>(regions.Count);
		for (int i = 0; i < regions.Count; i++)
		{
			regionsTemp.Add(regions[i]);
		}
		return regionsTemp;
	}
	
	public static List<BasicRegion> ToBasicRegions(this List<ReefConfig.Region> regions)
	{
		List<BasicRegion> regionsTemp = new List<BasicRegion>(regions.Count);
		for (int i = 0; i < regions.Count; i++)
		{
			regionsTemp.Add(regions[i]);
		}
		return regionsTemp;
	}
	
	/// <summary>
	/// Reads the list inside a root or parent object, so the object itself must not be null.
	/// </summary>
	public static List<BasicRegion> BasicRegions(this ReefConfig.Regions root)
	{
		return ToBasicRegions(root.regions);
	}
	
	public static List<ReefConfig.Region> Regions(this BasicRegions root)
	{
		return ToRegions(root.regions);
	}

	public static List<BasicSubRegion> ToBasicSubRegions(this List<ReefConfig.SubRegion> subregions)
	{
		List<BasicSubRegion> subregionsTemp = new List<BasicSubRegion>(subregions.Count);
		for (int i = 0; i < subregions.Count; i++)
		{
			subregionsTemp.Add(subregions[i]);
		}
		return subregionsTemp;
	}
	
	public static List<ReefConfig.SubRegion> ToSubRegions(this List<BasicSubRegion> subregions)
	{
		List<ReefConfig.SubRegion> subregionsTemp = new List<ReefConfig.SubRegion>(subregions.Count);
		for (int i = 0; i < subregions.Count; i++)
		{
			subregionsTemp.Add(subregions[i]);
		}
		return subregionsTemp;
	}
	
	/// <summary>
	/// Used by the BasicRegion operator to build its subRegions, which also converts each
	/// subregion's reefs.
	/// </summary>
	public static List<BasicSubRegion> BasicSubRegions(this ReefConfig.Region region)
	{
		return ToBasicSubRegions(region.subRegions);
	}
	
	public static List<ReefConfig.SubRegion> SubRegions(this BasicRegion region)
	{
		return ToSubRegions(region.subRegions);
	}

	public static List<ReefConfig.Reef> ToReefs(this List<BasicReef> reefs)
	{
		List<ReefConfig.Reef> reefsTemp = new List<ReefConfig.Reef>(reefs.Count);
		for (int i = 0; i < reefs.Count; i++)
		{
			reefsTemp.Add(reefs[i]);
		}
		return reefsTemp;
	}
	
	public static List<BasicReef> ToBasicReefs(this List<ReefConfig.Reef> reefs)
	{
		List<BasicReef> reefsTemp = new List<BasicReef>(reefs.Count);
		for (int i = 0; i < reefs.Count; i++)
		{
			reefsTemp.Add(reefs[i]);
		}
		return reefsTemp;
	}
	
	/// <summary>
	/// Used by the BasicSubRegion operator to fill its reefs from a ReefConfig.SubRegion.
	/// </summary>
	public static List<BasicReef> BasicReefs(this ReefConfig.SubRegion subregion)
	{
		return ToBasicReefs(subregion.reefs);
	}
	
	public static List<ReefConfig.Reef> Reefs(this BasicSubRegion subregion)
	{
		return ToReefs(subregion.reefs);
	}

	/// <summary>
	/// Used by every level's operators to convert languages; a null list on any level stops the
	/// whole conversion with an exception.
	/// </summary>
	public static List<ReefConfig.LanguageContent> ToLanguageContents(this List<BasicLanguageContent> contents)
	{
		List<ReefConfig.LanguageContent> contentsTemp = new List<ReefConfig.LanguageContent>(contents.Count);
		for (int i = 0; i < contents.Count; i++)
		{
			contentsTemp.Add(contents[i]);
		}
		return contentsTemp;
	}
	
	public static List<BasicLanguageContent> ToBasicLanguageContents(this List<ReefConfig.LanguageContent> contents)
	{
		List<BasicLanguageContent> contentsTemp = new List<BasicLanguageContent>(contents.Count);
		for (int i = 0; i < contents.Count; i++)
		{
			contentsTemp.Add(contents[i]);
		}
		return contentsTemp;
	}
}
