/*
 * Keeps application settings in a string-keyed map of objects and saves that map to the base
 * class's DataBaseFileName with BinaryFormatter. The constructor starts with an empty map and then
 * calls Load, which replaces the map with the file's contents when the file exists. Store writes
 * the whole map back, but skips an empty map. InsertObjectAtKey keys each entry by the name of an
 * ApplicationSettingType value, so GetObjectByKey must be given that same name. GetObjectByKey
 * returns null when the key is missing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;


namespace PdeManager
{
    public class PdeApplicationSettingMgr : PdeDbMgrBase
    {

        /// <summary>
        /// Each value's name becomes a string key in the map; Invalid is rejected by
        /// InsertObjectAtKey and is never stored.
        /// </summary>
        public enum ApplicationSettingType
        {
            IPAddressList = 0,
            UserSpecifiedErrors,
            ProbeTraceFile,
            Invalid
        }

        private Dictionary<string, object> settingObjectMap;
        
        public PdeApplicationSettingMgr(string settingFile)
            : base(settingFile)
        {
            // The map must exist before Load runs, so that it is still empty and usable when no
            // settings file is found.
            settingObjectMap = new Dictionary<string, object>();
            Load();
        }

        public override void Load()
        {
            
            // A missing file is not an error; the map keeps whatever it held before.
            if (File.Exists(DataBaseFileName))
            {
                FileStream localFile = null;

                BinaryFormatter binFormatter = null;
                try
                {
                    localFile = new FileStream(DataBaseFileName, FileMode.Open);
                    binFormatter = new BinaryFormatter();
                }
                catch (Exception e)
                {
                    throw e;
                }
                // Deserialize replaces the whole map, and the cast needs the file to hold a
                // Dictionary<string, object>; any other content raises InvalidCastException.
                settingObjectMap = (Dictionary<string, object>)binFormatter.Deserialize(localFile);
                localFile.Close();
            }
        }

        public override void Store()
        {
            // An empty map is never written, so an existing file keeps its earlier contents.
            if (settingObjectMap.Count <= 0)
                return;
            try
            {
                // FileMode.Create truncates any existing file, and FileShare.None blocks other
                // opens of the file while it is written.
                FileStream localFile = new FileStream(DataBaseFileName, FileMode.Create, FileAccess.Write, FileShare.None);
                BinaryFormatter binFormatter = new BinaryFormatter();
                binFormatter.Serialize(localFile, settingObjectMap);
                localFile.Close();
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        public override object GetObjectByKey(string key)
        {
            // A key that holds a stored null cannot be told apart from a missing key.
            if (settingObjectMap.ContainsKey(key))
                return settingObjectMap[key];
            else
                return null;
        }

        public void InsertObjectAtKey(ApplicationSettingType key, object obj)
        {
            if (key == ApplicationSettingType.Invalid)
                throw new Exception("Invalid setting type.");
            // The key is the enum name, for example "ProbeTraceFile", and the indexer overwrites
            // any earlier value under that name.
            settingObjectMap[key.ToString()] = obj;
        }

    }
}
