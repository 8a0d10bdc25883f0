/*
 * Holds a latitude and longitude pair in degrees. The pair is built either from doubles or from
 * text, parsed as a plain decimal or as a hemisphere letter followed by degrees, minutes and
 * optional seconds. It projects the pair to normalized Mercator coordinates and formats it as
 * fixed decimals or as degrees with decimal minutes.
 */
using System;

using UnityEngine;

[System.Serializable]
public class GpsVector
{
	/// <summary>
	/// latitude
	/// </summary>
	public double lat;
	/// <summary>
	/// longitude
	/// </summary>
	public double lon;
	
	public GpsVector(double lat, double lon)
	{
		this.lat = lat;
		this.lon = lon;
	}
	
	public GpsVector(string strLat, string strLon)
	{
		this.lat = StrCoordToDouble(strLat);
		this.lon = StrCoordToDouble(strLon);
	}
	
	
	/// <summary>
	/// Accepts a comma as the decimal separator, and any unparseable text yields 0 instead of an
	/// exception.
	/// </summary>
	double ToDouble(string In)
	{
		In = In.Replace(",", ".");
		double Out;
		try {
			Out = double.Parse(In, System.Globalization.CultureInfo.InvariantCulture);
		} catch {
			Out = 0.0;
		}
	        
		return Out;
	}
	
	double StrCoordToDouble(string strCoord)
	{
		double res = 0;
		
		// Empty text yields 0, and text that splits into two tokens or more than four also falls
		// through to 0.
		if(strCoord.Length == 0) return res;
		
		string[] format = strCoord.Trim().Split(' ');
		
		if(format.Length == 1)
		{
			try
			{
				res = double.Parse(strCoord, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch(System.FormatException e)
			{
				Debug.Log("Error parsing coordinate: " + e);
			}
		}
		else if (format.Length >= 3 && format.Length <= 4)
		{
			string NorE = format[0];
			double deg = ToDouble(format[1]);
			double mn = ToDouble(format[2]);
			double sec = 0;
				
			if (format.Length == 4)
			{
				sec = ToDouble(format[3]);
			}
    	  
			// For example "S 33 52 30" gives 33 + 52/60 + 30/3600 = 33.875, which is negated to
			// -33.875 because the first token is S.
			res = deg + mn / 60 + sec / 3600;
			
			if (NorE.Equals("S") || NorE.Equals("W"))
				res = -res;
		}
		
		return res;
	}
	
	public Vector2 MercatorToVec2()
	{
		// x runs from 0 to 1 as longitude goes from -180 to 180, and y is 0.5 at the equator and
		// shrinks toward the north, so lon 0, lat 0 maps to (0.5, 0.5).
		float x = ((float)lon + 180) * (float)(1.0d / 360.0d);
		float y_rad = (float)lat * Mathf.Deg2Rad;
		float mercNorm = Mathf.Log(Mathf.Tan(Mathf.PI / 4 + y_rad / 2));
		float y = 0.5f - 1.0f * mercNorm / (2.0f * Mathf.PI);
		return new Vector2(x,y);
	}
	
	public string LatToString()
	{
		return lat.ToString("0.000000000");
	}
	
	public string LonToString()
	{
		return lon.ToString("0.000000000");
	}
	
	public string LatToUserReadableString()
	{
		string strLat = String.Empty;
		double absLat = Math.Abs(lat);
		// For lat -45.5 this gives 30 minutes and the string " 45° 30.000' S", with the sign
		// carried only by the letter.
		double min = (absLat - (int)Math.Floor(absLat))*60;
		strLat += " " + Math.Floor(absLat).ToString("00") + "° " + min.ToString("0.000") + "' ";
		strLat += lat >= 0? "N" : "S";
		
		return strLat;
	}
	
	public string LonToUserReadableString()
	{
		string strLon = String.Empty;
		double absLon = Math.Abs(lon);
		double min = (absLon - (int)Math.Floor(absLon))*60;
		strLon += " " + Math.Floor(absLon).ToString("00") + "° " + min.ToString("0.000") + "' ";
		strLon += lon >= 0? "E" : "W";
		
		return strLon;
	}
}
