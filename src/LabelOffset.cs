/*
 * Deserializes marker label offsets from XML, read either from a region bundle asset or from given
 * text, into a container. The container holds one entry per marker with x and y offsets and a
 * MapMarker.LabelOffset state.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

[XmlRoot("LabelOffsetContainer")]
public class LabelOffsetContainer
{
    public const string LABEL_NAME = "LabelOffsets_Desktop";

    [XmlArrayItem("LabelOffset")]
    [XmlArray("LabelOffsets")]
    public List<LabelOffset> offsets;

    // Loads the label offsets from the given region bundle.
    public static LabelOffsetContainer Load(RegionBundle rb)
    {
        var txt = rb.LoadTextFromRegionBundle(LABEL_NAME);
        // A bundle without the asset yields null and warns only in debug builds, so callers must
        // handle a null result.
        if (txt == null)
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Debug.LogWarning("RegionBundle doesn't contain a " + LABEL_NAME + ".xml.");
            }
            return null;
        }

        var content = txt.ToString();
        var xmlSerializer = new XmlSerializer(typeof(LabelOffsetContainer));
        var stringReader = new StringReader(content);
        return xmlSerializer.Deserialize(stringReader) as LabelOffsetContainer;
    }

    public static LabelOffsetContainer Load(string text)
    {
        var xmlSerializer = new XmlSerializer(typeof(LabelOffsetContainer));
        var stringReader = new StringReader(text);
        return xmlSerializer.Deserialize(stringReader) as LabelOffsetContainer;
    }
}

/// <summary>
/// Each entry is read from the attributes of an element inside the LabelOffsets array.
/// </summary>
[XmlType("LabelOffsetEntry")] public class LabelOffset
{
    [XmlAttribute("xOffset")]
    public float xOffset;
    [XmlAttribute("yOffset")]
    public float yOffset;
    [XmlAttribute("state")]
    public MapMarker.LabelOffset OffsetState;
    [XmlAttribute("markerId")]
    public string markerId;
}
