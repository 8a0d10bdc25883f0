/*
 * Defines XML-serializable types for certification organisations. Each organisation has a title
 * and certifications, and each certification carries a title, maximum depth and abbreviation.
 * LoadOrganisations reads them from the "diver_certification_organisations" text resource.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

public class DiverCertificationOrganisation : UnityEngine.MonoBehaviour
{
	[XmlRoot("organisations")]
	public class Organisations
	{
		[XmlElement("organisation")]
		public List<Organisation> organisations;
	}

	public class Organisation
	{
		[XmlElement("title")]
		public string title;

		[XmlArray("certifications")] 
		[XmlArrayItem("certification")]
		public List<Certification> certifications;
	}

	public class Certification
	{
		[XmlElement("title")]
		public string title;

		[XmlElement("maxDepth")]
		public int maxDepth;

		[XmlElement("abbreviation")]
		public string abbreviation;
	}

	public static Organisations LoadOrganisations()
	{
		string resourceString = "diver_certification_organisations";
		// Resources.Load returns null for a missing resource, and the "as" cast gives null for a
		// non-text asset, so reading xmlFile.text then throws.
		UnityEngine.TextAsset xmlFile = UnityEngine.Resources.Load( resourceString ) as UnityEngine.TextAsset;
		
		XmlSerializer serializer = new XmlSerializer( typeof(Organisations) );
		
		return serializer.Deserialize( new StringReader( xmlFile.text ) ) as Organisations;
	}
}
