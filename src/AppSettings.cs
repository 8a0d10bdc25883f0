/*
 * Keeps a single shared copy of the app's user settings and stores it as XML under the persistent
 * data path's User folder. GetInstance creates the instance on first use. The constructor loads
 * the file, or builds defaults and saves them if loading returns null. Each setter updates the
 * nested serializable object and then rewrites the whole file. Load and save errors are only
 * logged, so the app keeps running on in-memory values.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class AppSettings
{
    /// <summary>
    /// Null until the first GetInstance call, then reused for every later call.
    /// </summary>
    private static AppSettings instance;

    /// <summary>
    /// Backing object for every property; the constructor guarantees it is non-null afterwards.
    /// </summary>
    private AppSettingsXml xml;

    private AppSettings()
    {
        xml = LoadAppSettingsXml();
        // Null covers a missing file, an unreadable file or a failed deserialization; all three
        // reset to defaults. Quality is not set here and stays at 0.
        if (xml == null)
        {
            xml = new AppSettingsXml();
            xml.music = true;
            xml.sound = true;
            xml.notifications = true;
            xml.divingTips = true;
			// Only German gets "Deutsch"/"de"; the English branch and every other language end
			// with the same English values.
			if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.German)
			{
				xml.language = "Deutsch";
				xml.langId = "de";
			}
			else  if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.English)
			{
				xml.language = "English";
				xml.langId = "en";
			}
			else
			{
                xml.language = "English";
                xml.langId = "en";
			}
            xml.measurement = "metric";
            // Saved at once so the next launch finds a file and keeps these values.
            SaveAppSettingsXml();
        }
    }

    public static AppSettings GetInstance()
    {
        if (instance != null)
        {
            return instance;
        }
        instance = new AppSettings();
        return instance;
    }

    public int quality
    {
        get
        {
            return xml.quality;
        }
        set
        {
            xml.quality = value;
            SaveAppSettingsXml();
        }
    }

    public bool music
    {
        get
        {
            return xml.music;
        }
        set
        {
            xml.music = value;
            SaveAppSettingsXml();
        }
    }

    public bool sound
    {
        get
        {
            return xml.sound;
        }
        set
        {
            xml.sound = value;
            SaveAppSettingsXml();
        }
    }

    public string language
    {
        get
        {
            return xml.language;
        }
        set
        {
            xml.language = value;
            // langId is always derived from the language name, so the two cannot drift apart:
            // "Deutsch" stores "de", and "English" or any unrecognised name stores "en".
            xml.langId = GetLangId(xml.language);
            SaveAppSettingsXml();
        }
    }
    /// <summary>
    /// Read-only; it changes only through the language setter.
    /// </summary>
    public string langId
    {
        get
        {
            return xml.langId;
        }
    }
    public bool notifications
    {
        get
        {
            return xml.notifications;
        }
        set
        {
            xml.notifications = value;
            SaveAppSettingsXml();
        }
    }
    public bool divingTips
    {
        get
        {
            return xml.divingTips;
        }
        set
        {
            xml.divingTips = value;
            SaveAppSettingsXml();
        }
    }

    public string measurement
    {
        get
        {
            return xml.measurement;
        }
        set
        {
            xml.measurement = value;
            SaveAppSettingsXml();
        }
    }

    public enum MeasurementType
    {
        metric,
        imperial
    }

    private void SaveAppSettingsXml()
    {
        // Must build the same path that LoadAppSettingsXml reads, or saved settings would never be
        // found.
        string folderPath = UnityEngine.Application.persistentDataPath + Path.DirectorySeparatorChar + "User";
        string filePath = folderPath + Path.DirectorySeparatorChar + "AppSettingsXml.xml";
        try
        {
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            // Replaces the file's previous contents on every save.
            StreamWriter fs = new StreamWriter(filePath);
            var xmlSerializer = new XmlSerializer(typeof(AppSettingsXml));
            xmlSerializer.Serialize(fs, xml);
            fs.Close();
        }
        catch (System.Exception ex)
        {
            // The in-memory change stays in effect even when writing fails.
            UnityEngine.Debug.Log("Error while writing AppSettingsXml.xml" + ex);
        }
    }

    private AppSettingsXml LoadAppSettingsXml()
    {
        AppSettingsXml xml = null;
        string filePath = UnityEngine.Application.persistentDataPath + Path.DirectorySeparatorChar + "User" + Path.DirectorySeparatorChar + "AppSettingsXml.xml";
        try
        {
            StreamReader fs = new StreamReader(filePath);
            var xmlSerializer = new XmlSerializer(typeof(AppSettingsXml));
            // An element absent from the file leaves its field at the type's default, such as
            // false or 0.
            xml = xmlSerializer.Deserialize(fs) as AppSettingsXml;
            fs.Close();
        }
        catch (FileNotFoundException)
        {
            UnityEngine.Debug.Log("No AppSettingsXml.xml found: " + filePath);
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.Log("Error while loading AppSettingsXml.xml" + ex);
        }
        return xml;
    }

    /// <summary>
    /// The XmlElement names define the file format; renaming one makes existing files load that
    /// field as its default.
    /// </summary>
    public class AppSettingsXml
    {
        [XmlElement("Music")]
        public bool music;
        [XmlElement("Sound")]
        public bool sound;
        [XmlElement("Language")]
        public string language;
        [XmlElement("LangId")]
        public string langId;
        [XmlElement("Notifications")]
        public bool notifications;
        [XmlElement("DivingTips")]
        public bool divingTips;
        [XmlElement("Measurement")]
        public string measurement;
        [XmlElement("Quality")]
        public int quality;
    }

    /// <summary>
    /// Turns a display name into the code stored in langId, defaulting to English.
    /// </summary>
    private string GetLangId(string s)
    {
        switch (s)
        {
            case "Deutsch":
                return "de";
            case "English":
                return "en";
            default:
            return "en";
        }
    }
}
