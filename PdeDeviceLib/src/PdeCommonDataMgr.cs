/*
 * Loads the PCI capability databases and four register-layout device objects from
 * binary-serialized files, and answers which registers belong to a capability. Create builds the
 * process-wide instance in Mgr, and the constructor loads everything at once. A missing or
 * unreadable file therefore aborts construction and leaves Mgr unchanged. The two capability
 * managers come from file names in the settings map appended to path, while the four device
 * objects come from fixed names in path's db folder. Queries pick one device object by the
 * extended flag and header type, then scan its DevRegisterList for the register whose
 * AbsoluteAddress equals the capability id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using PdeUtilities;

namespace PdeDeviceLib
{
    public class PdeCommonDataMgr
    {
        /// <summary>
        /// Assigned only during construction, by LoadPciCapabilities and LoadPciCapabilities2; the
        /// properties at the end of the class expose them read-only.
        /// </summary>
        private PdePciCapabilitiesMgr pciCapabilitiesMgr          = null;
        private PdePciCapabilitiesMgr2 pciCapabilitiesMgr2        = null;
        private PdeDevice             pciType0DeviceObj           = null;
        private PdeDevice             pciType0ExtDeviceObj        = null;
        private PdeDevice             pciType1DeviceObj           = null;
        private PdeDevice             pciType1ExtDeviceObj        = null;

        /// <summary>
        /// Set by Create; null until the first successful call and replaced by each later
        /// successful call, so callers that kept the old instance keep using it.
        /// </summary>
        public static PdeCommonDataMgr  Mgr;

        //Public interface
        public static void Create(string path, Dictionary<string, string> settingMap)
        {
            PdeCommonDataMgr.Mgr = new PdeCommonDataMgr(path, settingMap);
        }

        //Constructors
        private PdeCommonDataMgr(string path, Dictionary<string, string> settingMap)
        {
            Load(path, settingMap);
        }

        //Load all PDE's DBs
        private void Load(string path, Dictionary<string, string> settingMap)
        {
            // The settings map must contain both keys; a missing key throws KeyNotFoundException
            // from the indexer before any file is opened for it.
            string dbFile;

            //Get Capability Database file
            dbFile = path + settingMap["PdePciCapabilitiesMgr"];
            if (dbFile != null)
            {
                LoadPciCapabilities(dbFile);
            }
            else
            {
                throw new PdePciCabalityException("Unable to locate PdePciCapabilitiesMgr.");
            }

            //Get Capability Database file
            dbFile = path + settingMap["PdePciCapabilitiesMgr2"];
            if (dbFile != null)
            {
                // Runs only after the first database loaded, so a failure there means neither the
                // second manager nor any db folder file is read.
                LoadPciCapabilities2(path, dbFile);
            }
            else
            {
                throw new PdePciCabalityException("Unable to locate PdePciCapabilitiesMgr2.");
            }

        }

        //
        //Loads PCI Capability database
        //
        private void LoadPciCapabilities(string dbFile)
        {
            FileStream stream = null;
            BinaryFormatter deserializer = null;

            try
            {
                // Only opening the file is guarded: a failure is printed to the console and
                // rethrown, which ends construction, while deserialization errors propagate
                // without the console message.
                stream = new FileStream(dbFile, FileMode.Open);
                deserializer = new BinaryFormatter();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("The Properties file could not be opened.");
                System.Console.WriteLine(e.Message);
                throw e;
            }

            // The file must hold a serialized PdePciCapabilitiesMgr; any other type fails the cast
            // with InvalidCastException.
            this.pciCapabilitiesMgr = (PdePciCapabilitiesMgr)deserializer.Deserialize(stream);
            stream.Close();
        }

        //
        //Loads PCI Capability database
        //
        private void LoadPciCapabilities2(string path, string dbFile)
        {
            // Reads five files in a fixed order: the second capability manager, then the Type0 and
            // Type1 standard register layouts, then the Type0 and Type1 extended layouts. The same
            // stream and formatter variables are reused, and each stream is closed before the next
            // is opened.
            FileStream stream = null;
            BinaryFormatter deserializer = null;

            try
            {
                stream = new FileStream(dbFile, FileMode.Open);
                deserializer = new BinaryFormatter();
            }
            catch (Exception e)
            {
                Console.WriteLine("The Properties file could not be opened.");
                Console.WriteLine(e.Message);
                throw e;
            }

            this.pciCapabilitiesMgr2 = (PdePciCapabilitiesMgr2)deserializer.Deserialize(stream);
            stream.Close();

            try
            {
                // The folder path is built as path + "db" + PdeCommons.SLASH with no separator
                // before "db", so path must already end with one; the settings file names are
                // appended the same way.
                stream = new FileStream(path + "db" +
                  PdeCommons.SLASH + "pci_capability_registers_type0.db",
                  FileMode.Open);
                deserializer = new BinaryFormatter();
            }
            catch (Exception e)
            {
                Console.WriteLine("The Properties file could not be opened.");
                Console.WriteLine(e.Message);
                throw e;
            }

            // Each of the four db folder files must hold a serialized PdeDevice.
            this.pciType0DeviceObj = (PdeDevice)deserializer.Deserialize(stream);
            stream.Close();

            try
            {
                stream = new FileStream(path + "db" +
                  PdeCommons.SLASH + "pci_capability_registers_type1.db",
                  FileMode.Open);
                deserializer = new BinaryFormatter();
            }
            catch (Exception e)
            {
                Console.WriteLine("The Properties file could not be opened.");
                Console.WriteLine(e.Message);
                throw e;
            }

            this.pciType1DeviceObj = (PdeDevice)deserializer.Deserialize(stream);
            stream.Close();

            //
            // Do the same for extended capabilities
            //
             try
            {
                stream = new FileStream(path + "db" +
                  PdeCommons.SLASH + "pcie_ext_cap_registers_type0.db",
                  FileMode.Open);
                deserializer = new BinaryFormatter();
            }
            catch (Exception e)
            {
                Console.WriteLine("The Properties file could not be opened.");
                Console.WriteLine(e.Message);
                throw e;
            }

            this.pciType0ExtDeviceObj = (PdeDevice)deserializer.Deserialize(stream);
            stream.Close();

            try
            {
                stream = new FileStream(path + "db" +
                  PdeCommons.SLASH + "pcie_ext_cap_registers_type1.db",
                  FileMode.Open);
                deserializer = new BinaryFormatter();
            }
            catch (Exception e)
            {
                Console.WriteLine("The Properties file could not be opened.");
                Console.WriteLine(e.Message);
                throw e;
            }

            this.pciType1ExtDeviceObj = (PdeDevice)deserializer.Deserialize(stream);
            stream.Close();
        }

        /// <summary>
        /// Maps the extended flag and header type to one of the four layouts; any header type other
        /// than Type0 or Type1 gives null.
        /// </summary>
        private PdeDevice DetermineDeviceObject(bool isExtended, ConfigHeaderType headerType)
        {
            PdeDevice devObj = null;

            if (isExtended)
            {
                if (headerType == ConfigHeaderType.Type0)
                {
                    devObj = this.pciType0ExtDeviceObj;
                }
                else if (headerType == ConfigHeaderType.Type1)
                {
                    devObj = this.pciType1ExtDeviceObj;
                }
            }
            else
            {
                if (headerType == ConfigHeaderType.Type0)
                {
                    devObj = this.pciType0DeviceObj;
                }
                else if (headerType == ConfigHeaderType.Type1)
                {
                    devObj = this.pciType1DeviceObj;
                }
            }
            return devObj;
        }

        /// <summary>
        /// Linear scan returning the first register whose AbsoluteAddress equals id, or null when
        /// none does; registers with AbsoluteAddress 0xFFFF are never matched, even when id is
        /// 0xFFFF. The header type must be Type0 or Type1 so that DetermineDeviceObject returns a
        /// layout.
        /// </summary>
        public PdeDevRegister GetRegisterForCapabilty(uint id, 
                                                      bool isExtended,
                                                      ConfigHeaderType headerType)
        {
            PdeDevRegister  reg    = null;

            PdeDevice devObj = DetermineDeviceObject(isExtended, headerType);

            foreach (PdeDevRegister rg in devObj.DevRegisterList)
            {
                if ((rg.AbsoluteAddress != 0xFFFF) &&
                    (rg.AbsoluteAddress == id))
                {
                    reg = rg;
                    break;
                }
            }

            return reg;
        }

        /// <summary>
        /// Returns the capability's registers as a contiguous run of DevRegisterList starting at
        /// the register matched by id. The run length is the capability's Size in bytes divided by
        /// four, one entry per 32-bit register; for example, a match at index 5 with Size 0x10
        /// gives 4 entries, list[5] through list[8].
        /// </summary>
        public PdeDevRegister[] GetCapabilityRegList(uint id, bool isExtended, 
                                                     ConfigHeaderType headerType)
        {
            PdePciCapability2   capability;
            UInt32              arrSize = 0;

            PdeDevice devObj = DetermineDeviceObject(isExtended, headerType);

            if (isExtended)
            {
                // The capability type comes from the flag rather than an address, and an unknown
                // id falls back to the manager's 255 entry for this type and header, which must
                // exist.
                capability = PciCapabilitiesMgr2.GetCapability(id, PciCapabilityType.PcieExtended,
                                                               headerType);
            }
            else
            {
                capability = PciCapabilitiesMgr2.GetCapability(id, PciCapabilityType.Pci,
                                                               headerType);
            }

            // Integer division, so a Size of 10 gives 2 registers.
            arrSize = capability.Size / sizeof(UInt32);
            PdeDevRegister[] regList = new PdeDevRegister[arrSize];

            //Find the first capability register in the list
            UInt32 i = 0; 
            UInt32 j = 0;
            PdeDevRegister[] list = devObj.DevRegisterList;
            for (j = 0; j < list.Length; j++)
            {
                PdeDevRegister rg = list[j];
                if ((rg.AbsoluteAddress != 0xFFFF) &&
                    (rg.AbsoluteAddress == id))
                {
                    regList[0] = rg;
                    break;
                }
            }

            //Copy the rest of the registers from this one on
            for (i = 1; i < arrSize; i++)
            {
                // Pre-increment moves j past the matched register first, so the following
                // registers are taken in list order; this relies on DevRegisterList storing a
                // capability's registers consecutively.
                regList[i] = list[++j];
            }
            return regList;
        }

        /// <summary>
        /// Read-only views of what construction loaded.
        /// </summary>
        public PdePciCapabilitiesMgr PciCapabilitiesMgr
        {
            get { return pciCapabilitiesMgr; }
        }

        public PdePciCapabilitiesMgr2 PciCapabilitiesMgr2
        {
            get { return pciCapabilitiesMgr2; }
        }

        public PdeDevice PciType0DeviceObj
        {
            get { return pciType0DeviceObj; }
        }

        public PdeDevice PciType0ExtDeviceObj
        {
            get { return pciType0ExtDeviceObj; }
        }

        public PdeDevice PciType1DeviceObj
        {
            get { return pciType1DeviceObj; }
        }

        public PdeDevice PciType1ExtDeviceObj
        {
            get { return pciType1ExtDeviceObj; }
        }
    }
}
