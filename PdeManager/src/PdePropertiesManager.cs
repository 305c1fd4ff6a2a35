using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

namespace PdeManager
{
    /// <summary>
    /// Holds one PdeDeviceProperties per PCI device id, loaded from a list of files separated by
    /// '|'. Lookups use the device set in CurrentDevice.
    /// </summary>
    public class PdePropertiesManager : PdeDbMgrBase
    {

        private Dictionary<int, PdeDeviceProperties> devicePropertyMap;
        private String[] propertyfileList;
        private PdeDeviceLib.PdeDeviceKey currentDevice;

        public PdePropertiesManager(string path, String fileList)
            : base(fileList)
        {
            devicePropertyMap = new Dictionary<int, PdeDeviceProperties>();
            // An empty list loads nothing, and DataBaseFileName then stays the list itself.
            if (fileList.Length == 0)
                return;
            this.propertyfileList = fileList.Split(new char[] { '|' });
            foreach (String file in propertyfileList)
            {
                // DataBaseFileName serves as the loop cursor, so after the constructor it names
                // the last file.
                DataBaseFileName = path + file;
                Load();
            }

        }

        public PdeDeviceProperties CurrentProperties
        {
            get
            {
                // CurrentDevice must be set before this is read.
                if (devicePropertyMap.ContainsKey((int)currentDevice.PciDeviceId))
                {
                    return devicePropertyMap[(int)currentDevice.PciDeviceId];
                }
                return null;
            }
        }

        public PdeDeviceLib.PdeDeviceKey CurrentDevice
        {
            get { return currentDevice; }
            set { currentDevice = value; }
        }

        public override void Load()
        {

            FileStream fs = null;
            BinaryFormatter bf = null;

            try
            {
                fs = new FileStream(DataBaseFileName, FileMode.Open);
                bf = new BinaryFormatter();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("The Properties file could not be opened.");
                System.Console.WriteLine(e.Message);
                return;
            }
            PdeDeviceProperties currentDeviceProperties = (PdeDeviceProperties)bf.Deserialize(fs);

            // Each file holds one device; a later file with the same DeviceNumber replaces the
            // earlier one.
            devicePropertyMap[currentDeviceProperties.DeviceNumber] = currentDeviceProperties;
        }

        public override object GetObjectByKey(string Key)
        {
            PdeProperties toRet = null;
            // Gives null when no device is set, when the device has no properties, or when the key
            // is absent.
            if ((currentDevice != null) && devicePropertyMap.ContainsKey((int)currentDevice.PciDeviceId))
            {
                PdeDeviceProperties currentDeviceProperties = devicePropertyMap[(int)currentDevice.PciDeviceId];
                Dictionary<String, PdeProperties> propertyMap = currentDeviceProperties.PropertyMap;
                if (propertyMap.ContainsKey(Key))
                {
                    toRet = propertyMap[Key];
                }
            }
            return toRet;
        }
    }
}
