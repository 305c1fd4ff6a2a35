/*
 * Serializable, read-only holder that pairs a device number with a map from string keys to
 * PdeProperties objects.
 */
using System;
using System.Collections.Generic;


namespace PdeManager
{
    [Serializable]
    public class PdeDeviceProperties
    {
        private System.Collections.Generic.Dictionary<string, PdeProperties> propertyMap;
        private int deviceNumber;

        public PdeDeviceProperties(int devNum, System.Collections.Generic.Dictionary<string, PdeProperties> propMap)
        {
            // The caller's dictionary reference is kept as given, so later changes made through
            // either reference are shared.
            propertyMap = propMap;
            deviceNumber = devNum;
        }

        public System.Collections.Generic.Dictionary<string, PdeProperties> PropertyMap
        {
            get { return propertyMap; }
        }

        public int DeviceNumber
        {
            get { return deviceNumber; }
        }
    }
}
