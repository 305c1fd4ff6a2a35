/*
 * Serializable lookup of PCI capability descriptions, keyed by capability type name followed by
 * the decimal id, so an extended capability with id 1 is stored as PcieExtended1. AddObject fills
 * the map, with later entries replacing earlier ones that have the same key, and GetOject returns
 * null. Lookups derive the type from a register address: addresses below 0xFF count as standard
 * PCI, and everything else, 0xFF included, as PCIe extended. An id with no entry falls back to the
 * entry stored under id 0xFF, which must be present or the dictionary throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using PdeUtilities;

namespace PdeDeviceLib
{
    [Serializable]
    public class PdePciCapabilitiesMgr : IPdeObjectCollection
    {
        private Dictionary<string, PdePciCapability> pciCapMap;

        /// <summary>
        /// Addresses below this bound are standard capabilities; the two masks take the id from the
        /// low 8 bits of a standard header value and the low 16 bits of an extended one.
        /// </summary>
        private static uint pciCapAddrHigh = 0xff;
        private static uint pciCapIdMask = 0xFF;
        private static uint pciXCapIdMask = 0xFFFF;

        //Public interfaces
        public PdePciCapabilitiesMgr()
        {
            pciCapMap = new Dictionary<string, PdePciCapability>();
        }

        #region IPdeObjectCollection Members

        public void AddObject(object o)
        {
            PdePciCapability obj = (PdePciCapability)o;
            string key = GetKey(obj.Id, obj.CapType);
            pciCapMap[key] = obj;
        }

        public object GetOject(object key)
        {
            return null;
        }

        #endregion

        public PdePciCapability GetCapability(uint id, uint addr)
        {
            PdePciCapability rc = null;

            //Get Capability Type from address
            PciCapabilityType capType = GetCapType(addr);
            //Get unique key for this capability
            if (capType != PciCapabilityType.Invalid)
            {
                string key = GetKey(id, capType);
                if (pciCapMap.ContainsKey(key))
                {
                    rc = pciCapMap[key];
                }
                else
                {
                    key = GetKey(0xFF, capType);
                    rc = pciCapMap[key];
                }
            }

            return rc;
        }

        /// <summary>
        /// Reads the id from the register's current value using its port address: value 0x1A10 at
        /// address 0x40 gives id 16 (key Pci16), while the same value at 0x100 gives id 6672 (key
        /// PcieExtended6672).
        /// </summary>
        public PdePciCapability GetCapability(PdeDevRegister reg)
        {
            uint regAddr    = reg.PortAddress;
            uint val        = reg.GetValue();
            PciCapabilityType capType = GetCapType(regAddr);
            uint id = 0;
            switch (capType)
            {
                case PciCapabilityType.Pci:
                    id = val & pciCapIdMask;
                    break;
                case PciCapabilityType.PcieExtended:
                    id = val & pciXCapIdMask;
                    break;
                default:
                    throw new PdePciCabalityException("Unknown Capability Type: " + ((int)capType).ToString("X"));
            }

            return GetCapability(id, regAddr);
        }

        /// <summary>
        /// Same as the register overload, but takes the address and value directly.
        /// </summary>
        public PdePciCapability GetCapabilityRev(uint addr, uint val)
        {
            PciCapabilityType capType = GetCapType(addr);
            uint id = 0;
            switch (capType)
            {
                case PciCapabilityType.Pci:
                    id = val & pciCapIdMask;
                    break;
                case PciCapabilityType.PcieExtended:
                    id = val & pciXCapIdMask;
                    break;
                default:
                    throw new PdePciCabalityException("Unknown Capability Type: " + ((int)capType).ToString("X"));
            }

            return GetCapability(id, addr);
        }

        //
        //Returns the capability type based on the give register address
        //
        public PciCapabilityType GetCapType(uint addr)
        {
            PciCapabilityType capType = PciCapabilityType.Invalid;
            if (addr < pciCapAddrHigh)
            {
                capType = PciCapabilityType.Pci;
            }
            else
            {
                capType = PciCapabilityType.PcieExtended;
            }
            return capType;
        }

        //
        //Construct a unique key for a given capability id and type
        //
        private string GetKey(uint id, PciCapabilityType cType)
        {
            string key = cType.ToString() + id.ToString();
            return key;
        }
    }
}
