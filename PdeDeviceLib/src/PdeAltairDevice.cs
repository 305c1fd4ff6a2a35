/*
 * Device subclass with no members of its own. Its constructors either build from name, function,
 * revision, identifier and register count or copy another instance, all through the PdeDevice
 * base.
 */
using System;
using System.Xml.Serialization;

namespace PdeDeviceLib {
    [Serializable]
    public class PdeAltairDevice : PdeDevice {
        public PdeAltairDevice(string Name, string Function, string Rev, int Identifier, uint numReg) : base(Name, Function, Rev, Identifier, numReg) { }
        public PdeAltairDevice(PdeAltairDevice dev) : base(dev) { }
        public PdeAltairDevice(PdeAltairDevice dev, bool freeze) : base(dev) { }
    }//class
}//namespace
