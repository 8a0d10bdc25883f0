/*
 * Stores a color as four floats that XmlSerializer writes as r, g, b and a elements, and converts
 * implicitly to and from UnityEngine.Color. ToString writes an RGBA(r,g,b,a) form that the
 * implicit string conversion parses back.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public class SerializableColor
{
	[XmlElement("r")]
	public float r;

	[XmlElement("g")]
    public float g;
	[XmlElement("b")]
    public float b;
	[XmlElement("a")]
    public float a;

	/// <summary>
	/// XmlSerializer needs this public parameterless constructor to create instances while
	/// deserializing.
	/// </summary>
	public SerializableColor()
	{
	}

	public SerializableColor(float r, float g, float b, float a)
	{
		this.r = r;
		this.g = g;
		this.b = b;
		this.a = a;
	}

	public SerializableColor(int r, int g, int b, int a)
	{
		// Scales 0..255 channel values into 0..1: 255 becomes 1.0 and 51 becomes 0.2.
		this.r = r / 255f;
		this.g = g / 255f;
		this.b = b / 255f;
		this.a = a / 255f;
	}

	public override string ToString()
	{
		return "RGBA(" + r.ToString(CultureInfo.InvariantCulture) + "," + g.ToString(CultureInfo.InvariantCulture) + "," + b.ToString(CultureInfo.InvariantCulture) + "," + a.ToString(CultureInfo.InvariantCulture) + ")";
	}

	public static implicit operator Color( SerializableColor color )
	{
		return new Color( color.r, color.g, color.b, color.a );
	}

	public static implicit operator SerializableColor(Color color)
	{
		return new SerializableColor( color.r, color.g, color.b, color.a );
	}

	public static implicit operator SerializableColor(string color)
	{
		//check for a valid color string
		bool isRgba = color.StartsWith("RGBA");

		color = color.Remove(color.Length - 1,1); //remove the last ")"
		color = color.Remove(0,5); //Remove "RGBA(" from the string
		
		// Both Remove calls run before this check, so a string shorter than six characters throws
		// ArgumentOutOfRangeException. A longer string without the RGBA prefix yields a
		// default-constructed color.
		if(isRgba)
		{
			string[] c = color.Split(',');
			// float.Parse uses the invariant culture, matching how ToString wrote the values.
			return new SerializableColor(float.Parse(c[0], CultureInfo.InvariantCulture),
			                  float.Parse(c[1], CultureInfo.InvariantCulture),
			                  float.Parse(c[2], CultureInfo.InvariantCulture),
			                  float.Parse(c[3], CultureInfo.InvariantCulture));
		}

		return new SerializableColor();
	}
} // end class SerializableColor
