using System.Collections.Generic;
using TorraZo;
using PdeUtilities;

namespace PdeDeviceLib
{
    /// <summary>
    /// Provides interface to read and write registers in Cascada device
    /// </summary>
    class PdeMiraRemDevice : PdeAltairRemDevice
    {
        /// <summary>
        /// Creates an MIRA remote device
        /// </summary>
        /// <param name="handle"> The device handle to be used for this device</param>
        /// <param name="key"> The device key for default constructing eeprom image</param>
        /// <param name="rLib"> The remote lib instance</param>
        public PdeMiraRemDevice(uint handle, PdeDeviceKey key, PdeRemLib rLib) 
            : base (handle, key, rLib)
        {
        }

        //--------------------------------------------------------------------
        // Start of PdeDeviceProxy overrides
        //--------------------------------------------------------------------
        /// <summary>
        /// Clones the proxy and records the clone in the clone list.
        /// </summary>
        /// <returns>a clone of this class</returns>
        override public PdeDeviceProxy CloneProxy()
        {
            // The clone shares the handle, key and remote lib, so it addresses the same device.
            // CloneList keeps track of it.
            PdeDeviceProxy clone = new PdeMiraRemDevice (devHandle, deviceKey, remoteLib);
            CloneList.Add(clone);
            return clone;
        }

        /// <summary>
        /// Build the default eeprom image for this device.
        /// </summary>
        /// <param name="csrByteCnt">The direct access value to write to the CSR Count register </param>
        /// <param name="shmByteCnt">The direct access value to write to the SHM Count register </param>
        /// <param name="byteSize"> The size of the eeprom image to generate.  Will be padded to an even DWORD enumeration.</param>
        /// <returns> The generated image</returns>
        /// <remarks>
        /// In derived classes bool a new member variable specifying if the first 
        /// device element is station register for Ampli. Set it to false, in its
        /// constructor. Difference between ampli and other eeprom image generator
        /// is generate counts only once.
        /// </remarks>
        protected override byte[] BuildEepromImage(uint csrByteCnt, uint shmByteCnt, uint byteSize)
        {
            // The shared-memory count is written only once, just before the first register at or
            // above SharedMemoryBase.
            bool isFirstCsrNotLoaded = true;

            int idx = 0;

            //Ensure size is even DWORD
            if(byteSize%4 != 0)
                byteSize = ((byteSize/4) + 1)*4;

            // For example, a byteSize of 10 is rounded up to 12. Bytes not written below stay
            // zero.
            byte[] eepromImage = new byte[byteSize];

            // The header is copied first; idx then points where the CSR count starts.
            for(int i = 0; i < base.Device.EepromHeader.Length; i++)
            {
                eepromImage[i] = base.Device.EepromHeader[i];
                idx++;
            }

            // Counts are stored low byte first and keep only the low 16 bits. For example, 0x0123
            // is stored as 0x23, 0x01.
            eepromImage[idx++] = (byte)(csrByteCnt & 0xff);     //csrlow
            eepromImage[idx++] = (byte)((csrByteCnt >> 8) & 0xff); //csrhigh

            // Each CSR entry is a 2-byte eeprom address followed by a 4-byte value. Shared-memory
            // entries get only the 4-byte value. Output order follows the list order.
            foreach(PdeDevRegister register in this.Device.EeppromPdeDevRegisterList)
            {
                if(register.AbsoluteAddress < base.Device.SharedMemoryBase)
                {
                    ushort eepromAddress = 0x00;
                    // Special registers get their eeprom address through a separate mapping.
                    bool   isSpecial = (register.DevType == PdeDevObjectType.MiraSpecialRegister) ? true : false;
                    eepromAddress = PdeDeviceUtil.GetEepromAddressForCsrAddr(
                                    Key.DeviceFamily, 
                                    register.AbsoluteAddress,
                                    isSpecial);

                    eepromImage[idx++] = (byte)(eepromAddress & 0xff);
                    eepromImage[idx++] = (byte)((eepromAddress >> 8) & 0xff);

                }

                else if(isFirstCsrNotLoaded)
                {
                    eepromImage[idx++] = (byte)(shmByteCnt & 0xff);
                    eepromImage[idx++] = (byte)((shmByteCnt >> 8) & 0xff);
                    isFirstCsrNotLoaded = false;
                }

                // Stored little endian: 0x11223344 becomes 44 33 22 11.
                uint value = register.GetValue();

                // Get the value and store it in eepromImage buffer
                eepromImage[idx++] = (byte)(value & 0xff);
                eepromImage[idx++] = (byte)((value >> 8) & 0xff);
                eepromImage[idx++] = (byte)((value >> 16) & 0xff);
                eepromImage[idx++] = (byte)((value >> 24) & 0xff);
            }
            return eepromImage;
        }

        /// <summary>
        /// Returns a list of the active port numbers;
        /// For mira nic only devices we need to make sure we always return
        /// one management port - port 2 as part of active port list
        /// </summary>

        public override List<int> GetActivePortNumbers()
        {
            List<int> ports = new List<int>();
            bool found = false;
            foreach (PdePortInfo p in portInfoMap.Values)
            {
                ports.Add((int)p.PortNumber);
                // A port counts as the management port only when its bus, slot and function all
                // match this device key.
                if (base.Key.PciBus == p.Bus &&
                    base.Key.PciFunction == p.Function &&
                    base.Key.PciSlot == p.Slot &&
                    p.PortType == PORT_TYPE.MANAGEMENT)
                {
                    found = true;
                }
            }
            // For PciDeviceId 13184 with no matching management port, 2 is appended once, and
            // never if it is already listed.
            if (base.Key.PciDeviceId == 13184 &&
                !found)
            {
                // Add a port2 object if its a mira nic-only device &&
                // if we did not already find a management port
                if (!ports.Contains(2))
                    ports.Add(2);
            }

            return ports;
        }  
        

        /// <summary>
        /// Returns a list of the names of active ports;
        /// For mira nic only devices we need to make sure we always return
        /// one management port - port 2 as part of active port list
        /// </summary>

        public override List<string> GetActivePortNames()
        {
            List<string> ports = new List<string>();
            bool found = false;
            foreach (PdePortInfo   p in portInfoMap.Values)
            {
                // Keep the "Port: N" format so the Contains check below can detect an existing
                // port 2.
                ports.Add("Port: " + p.PortNumber.ToString());
                if (base.Key.PciBus == p.Bus &&
                    base.Key.PciFunction == p.Function &&
                    base.Key.PciSlot == p.Slot &&
                    p.PortType == PORT_TYPE.MANAGEMENT)
                {
                    found = true;
                }            
            }
            // Same rule as GetActivePortNumbers, applied to port names.
            if (base.Key.PciDeviceId == 13184 &&
                !found)
            {
                // Add a port2 object if its a mira nic-only device &&
                // if we did not already find a management port
                if (!ports.Contains("Port: 2"))
                    ports.Add("Port: 2");
            }

            return ports;

        }
    }
}
