/*
 * Loads a binary-serialized map from "device-rev" keys to documentation objects and uses it to
 * build the full path of a register's documentation page. If the database file does not exist, the
 * map stays empty, so every lookup returns null and no URL is built. For a known device-rev,
 * ConstructURL asks the object for a relative page path, choosing the call by the object's runtime
 * type. It then places that path under the folder named after the device-rev, beside the database
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PdeUtilities;

namespace PdeManager
{
    /// <summary>
    /// Register documentation: one doc object per "device-rev", whose pages
    /// stand in the folder of the same name beside the doc database.
    /// </summary>
    public class PdeDocManager : PdeDbMgrBase
    {
        private Dictionary<string, PdeVegaDocObj> docObjectMap;

        public PdeDocManager(string docDbFile)
            : base(docDbFile)
        {
            docObjectMap = new Dictionary<string, PdeVegaDocObj>();
            // Runs after the empty map is created, so a missing database file leaves a usable
            // empty map instead of null.
            Load();
        }

        public override void Load()
        {
            if (!File.Exists(DataBaseFileName))
                return;
            FileStream fs = new FileStream(DataBaseFileName, FileMode.Open, FileAccess.Read);
            // Replaces the whole map; the cast throws if the file's root object is not this
            // dictionary type.
            docObjectMap = (Dictionary<string, PdeVegaDocObj>)new BinaryFormatter().Deserialize(fs);
            fs.Close();
        }

        public override object GetObjectByKey(string key)
        {
            // Unknown keys give null rather than an exception.
            return docObjectMap.ContainsKey(key) ? docObjectMap[key] : null;
        }

        public bool IsDocEnabled(string deviceRev)
        {
            return docObjectMap.ContainsKey(deviceRev);
        }

        public string ConstructURL(string deviceRev, uint absoluteAddr, int ntport, bool isDma)
        {
            PdeVegaDocObj docObj = (PdeVegaDocObj)GetObjectByKey(deviceRev);
            if (docObj == null)
                return null;

            string url;
            // The two special types take different arguments (the first adds ntport and isDma, the
            // second uses the address alone); any other object uses the base form with address and
            // ntport.
            if (docObj is PdeSiriusDocObj)
                url = ((PdeSiriusDocObj)docObj).ConstructURL(absoluteAddr, ntport, isDma);
            else if (docObj is PdeDraco2DocObj)
                url = ((PdeDraco2DocObj)docObj).ConstructURL(absoluteAddr);
            else
                url = docObj.ConstructURL(absoluteAddr, ntport);

            // GetDirectoryName returns the folder without a trailing separator, so SLASH is
            // inserted before the device-rev folder and again before the relative URL.
            return Path.GetDirectoryName(DataBaseFileName) + PdeCommons.SLASH + deviceRev + PdeCommons.SLASH + url;
        }
    }
}
