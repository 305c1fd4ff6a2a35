using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace PdeManager
{
    /// <summary>
    /// To serve as the main interface to be used by the rest of the applications
    /// to get the settings information
    /// </summary>
    public class PdeConfigSettingMgr
    {
        /// <summary>
        /// Directory prefix that is kept across Create calls. It is joined to the file name with no
        /// separator, so it must end in one, e.g. "cfg/" gives "cfg/pde_cfg.xml".
        /// </summary>
        private static string path;
        /// <summary>
        /// Instance to store settings information
        /// </summary>
        private static PdeConfigSettingMgr Mgr;
        /// <summary>
        /// File name - written by pde_cfg for now
        /// </summary>
        private string SettingFile;
        /// <summary>
        /// store setting from XML in a map
        /// </summary>
        private Dictionary<string, string> SettingFileMap;

    /// <summary>
    /// To serve as an interface the manager - Create the cinfiguration manager
    /// and read the cfg settings from the file into a setting map
    /// </summary>
    public static PdeConfigSettingMgr SettingMgr
    {
        // Null until Create has been called.
        get
        {
            return Mgr;
        }
    }

    /// <summary>
    /// A null or empty path keeps the directory from any earlier call; if none was ever set, the
    /// file is looked up relative to the working directory. Each call builds and reads a new
    /// instance.
    /// </summary>
    public static void Create(string absolutePath)
    {
        if (absolutePath != null && absolutePath != "")
        {
            path = absolutePath;
        }
        Mgr = new PdeConfigSettingMgr();
    }

    private PdeConfigSettingMgr()
    {
        SettingFile = "pde_cfg.xml";


        if (path != null)
        {
            SettingFile = path + SettingFile;
        }
        /// Read data from settings file
        ReadSettings();
    }

    /// <summary>
    /// Clients to this class - PDE Mgr to retrieve information
    /// </summary>
    /// <param name="CfgKey">String to identify settings value</param>
    /// <returns>string - Requested setting value, or null if not present</returns>
    public string GetCfgSetting(string CfgKey)
    {
            // Null both for a missing key and when the file could not be read, since the map is
            // then never created.
            string keyVal = null;
            if (SettingFileMap != null)
            {
                if (SettingFileMap.ContainsKey(CfgKey) == true)
                {
                    keyVal = SettingFileMap[CfgKey];
                }
            }
            return keyVal;
    }

    /// <summary>
    /// To read the settings information from xml file - write to SettingFileMap
    /// </summary>


    private bool ReadSettings()
    {
        XmlReader xmlReader = null;
        try
        {
                 StreamReader streamReader = new StreamReader(SettingFile);
                 xmlReader = XmlReader.Create(streamReader);
        

        }
        catch (FileNotFoundException e)
        {
            Console.WriteLine(e.Message);
            return false;
        }
        catch (Exception e)
        {
            Console.WriteLine("The Xml file could not opent {0}.", SettingFile);
            Console.WriteLine(e.Message);
        }

        // A failure other than a missing file is only printed, then ends here because the reader
        // was never assigned.
        if (xmlReader == null)
        {
            return false;
        }

        SettingFileMap = new Dictionary<string, string>();
        do
        {
            xmlReader.Read();
        }

        while (!xmlReader.IsStartElement() && !xmlReader.EOF);
        // The first start element is the root, and the loop below uses its name to avoid storing
        // it as a setting.
        string endKey = xmlReader.Name;

        string settingsKey;
        string settingsVal;
        do
        {
            // Every other element becomes a key with its text as value, e.g. <Port>5</Port> gives
            // "Port" -> "5", and a repeated name keeps the last value. ReadElementContentAsString
            // already moves past the element, so only the else branch calls Read.
            if (xmlReader.IsStartElement() && xmlReader.Name != endKey)
            {
                settingsKey = xmlReader.Name;
                settingsVal = xmlReader.ReadElementContentAsString();

                SettingFileMap[settingsKey] = settingsVal;

            }
            else
            {
                xmlReader.Read();
            }
        }
        while (!xmlReader.EOF);
        return true;
    }

    }


}
