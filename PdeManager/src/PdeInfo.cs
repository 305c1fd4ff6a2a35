using System;
using System.Collections.Generic;

namespace PdeManager
{
    [Serializable]
    public abstract class PdeInfoBase
    {
        /// <summary>
        /// PdeInfoMgr files the object under this key, and each concrete type returns one fixed
        /// value.
        /// </summary>
        public abstract PdeInfoType InfoType { get; }
    }

    /// <summary>
    /// The application information: the devices the editor knows, one PdeDeviceInfo each.
    /// </summary>
    [Serializable]
    public class PdeInfo : PdeInfoBase
    {
        private List<PdeDeviceInfo> devices = new List<PdeDeviceInfo>();

        public override PdeInfoType InfoType
        {
            get { return PdeInfoType.PdeInfo; }
        }

        /// <summary>
        /// There is no setter, so callers edit the list in place.
        /// </summary>
        public List<PdeDeviceInfo> Devices
        {
            get { return devices; }
        }
    }
}
