/*
 * Serializable description of one PCI capability for PdePciCapabilitiesMgr: name, id, size,
 * variable-size flag, capability type and the register range it may occupy. Setting CapType
 * overwrites both range bounds, 0x40 to 0xFF for Pci and 0x100 to 0xFFF for PcieExtended, while
 * other types leave them as they were. The bounds also have their own setters, so a range set
 * before CapType is lost; set CapType first when a custom range is needed.
 */
using System;

namespace PdeDeviceLib
{
    [Serializable]
    public class PdePciCapability
    {
        private string name;
        private uint id;
        private uint size;
        private uint rangeLow;
        private uint rangeHigh;
        private bool variableSize;
        private PciCapabilityType capType;

        public PdePciCapability() { }

        //Get/set methods
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public uint Id
        {
            get { return id; }
            set { id = value; }
        }

        public uint Size
        {
            get { return size; }
            set { size = value; }
        }

        public uint RangeLow
        {
            get { return rangeLow; }
            set { rangeLow= value; }
        }

        public uint RangeHigh
        {
            get { return rangeHigh; }
            set { rangeHigh = value; }
        }

        public bool VariableSize
        {
            get { return variableSize; }
            set { variableSize = value; }
        }

        public PciCapabilityType CapType
        {
            get { return capType; }
            set
            {
                capType = value;

                //As PCI and Extended Capability is fixed regarless of DeviceType (Type0/Type1),
                //We'll settle the Reg Range here
                switch (capType)
                {
                    case PciCapabilityType.Pci:
                        rangeLow = 0x40;
                        rangeHigh = 0xFF;
                        break;
                    case PciCapabilityType.PcieExtended:
                        rangeLow = 0x100;
                        rangeHigh = 0xFFF;
                        break;
                }
            }
        }
    }
}
