/*
 * Serializable lookup of PCI capability descriptions that also distinguishes the configuration
 * header type. Keys join the capability type name, the header type name and the decimal id, such
 * as PciType016 for standard id 16 under Type0. AddObject files a capability under its own header
 * type, or under both Type0 and Type1 when its HeaderType is Invalid. Lookups take the type either
 * from a register address, where below 0xFF means standard PCI, or directly from the caller. An id
 * with no entry falls back to the key ending in 255 for the same type and header, which must
 * exist. PdeCommonDataMgr uses the type-based overload to size register lists.
 */
using System;
using System.Collections.Generic;
using PdeUtilities;

namespace PdeDeviceLib
{
    [Serializable]
    public class PdePciCapabilitiesMgr2 : IPdeObjectCollection
    {
        private Dictionary<string, PdePciCapability2> pciCapMap;

        private static uint pciCapAddrHigh = 0xff;
        private static uint pciCapIdMask = 0xFF;
        private static uint pciXCapIdMask = 0xFFFF;

        //Public interfaces
        public PdePciCapabilitiesMgr2()
        {
            pciCapMap = new Dictionary<string, PdePciCapability2>();
        }

        #region IPdeObjectCollection Members

        public void AddObject(object o)
        {
            PdePciCapability2 obj = (PdePciCapability2)o;
            // An Invalid header means the capability applies to both header types, so the same
            // object is stored under two keys; any later add with the same key replaces it.
            if (obj.HeaderType != ConfigHeaderType.Invalid)
            {
                string key = GetKey(obj.Id, obj.CapType, obj.HeaderType);
                pciCapMap[key] = obj;
            }
            else
            {
                //Add entries for both Type0 and Type1
                string key = GetKey(obj.Id, obj.CapType, ConfigHeaderType.Type0);
                pciCapMap[key] = obj;
                key = GetKey(obj.Id, obj.CapType, ConfigHeaderType.Type1);
                pciCapMap[key] = obj;
            }
        }

        public object GetOject(object key)
        {
            return null;
        }

        #endregion

        public PdePciCapability2 GetCapability(uint id, uint addr, 
                                  ConfigHeaderType headerType)
        {
            PdePciCapability2 rc = null;

            //Get Capability Type from address
            PciCapabilityType capType = GetCapType(addr);
            //Get unique key for this capability
            if (capType != PciCapabilityType.Invalid)
            {
                string key = GetKey(id, capType, headerType);
                if (pciCapMap.ContainsKey(key))
                {
                    rc = pciCapMap[key];
                }
                else
                {
                    // Built by hand, this fallback key equals GetKey(255, capType, headerType).
                    key = capType.ToString() + headerType.ToString() + "255";
                    rc = pciCapMap[key];
                }
            }

            return rc;
        }

        /// <summary>
        /// Skips address inference for callers that already know standard versus extended; a type
        /// of Invalid returns null.
        /// </summary>
        public PdePciCapability2 GetCapability(uint id, PciCapabilityType type,
                                               ConfigHeaderType headerType)
        {
            PdePciCapability2 rc = null;

            //Get unique key for this capability
            if (type != PciCapabilityType.Invalid)
            {
                string key = GetKey(id, type, headerType);
                if (pciCapMap.ContainsKey(key))
                {
                    rc = pciCapMap[key];
                }
                else
                {
                    key = type.ToString() + headerType.ToString() + "255";
                    rc = pciCapMap[key];
                }
            }

            return rc;
        }

        /// <summary>
        /// The id comes from the register's current value, masked by the type its port address
        /// implies, and is then looked up under the given header type.
        /// </summary>
        public PdePciCapability2 GetCapability(PdeDevRegister reg, ConfigHeaderType hType)
        {
            uint regAddr = reg.PortAddress;
            uint val = reg.GetValue();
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

            return GetCapability(id, regAddr, hType);
        }

        /// <summary>
        /// Masks only, with no lookup: value 0x1A10 gives 16 for Pci and 6672 for PcieExtended, and
        /// Invalid throws.
        /// </summary>
        public UInt32 GetCapabilityId(uint val, PciCapabilityType type)
        {
            uint id = 0;
            switch (type)
            {
                case PciCapabilityType.Pci:
                    id = val & pciCapIdMask;
                    break;
                case PciCapabilityType.PcieExtended:
                    id = val & pciXCapIdMask;
                    break;
                default:
                    throw new PdePciCabalityException("Unknown Capability Type: " + ((int)type).ToString("X"));
            }

            return id;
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
        private string GetKey(uint id, PciCapabilityType cType, ConfigHeaderType hType)
        {
            // Names are concatenated without separators, so the id is always the trailing digits
            // of the key.
            string key = cType.ToString() + hType.ToString() + id.ToString();
            return key;
        }
    }
}
