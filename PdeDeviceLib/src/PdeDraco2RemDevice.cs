/*
 * Extends the Cygnus remote device model with a second non-transparent (NT) port and with the port
 * listings used by the user interface. CheckNTStatus reads configuration registers through the
 * remote library. From them it fills in the NT port numbers, the active-management state, the
 * base-mode flag and the list of non-management ports. GetActivePortNumbers and GetActivePortNames
 * build their lists from the port map plus that state, so their NT1 and management entries depend
 * on what CheckNTStatus has set.
 */
using System;
using TorraZo;
using System.Collections.Generic;

namespace PdeDeviceLib
{
    /// <summary>
    /// This object is used to model the public behavior of a 
    /// Draco device that refer to PEX device data registers.  It Needs
    /// to be instantiated by an object factory function or via the britetor api
    /// </summary>
    public class PdeDraco2RemDevice : PdeCygnusRemDevice
    {
        /// <summary>
        /// Public and writable, so it can also be set directly; the NTPort1 setter only ever turns
        /// it on.
        /// </summary>
        public Boolean isNt1Enabled=false;
        public Boolean IsNT1Enabled
        {
            get { return this.isNt1Enabled; }
        }

        public int NTPort1
        {
            get { return ntport1; }
            // Any value other than -1 enables NT1, and assigning -1 afterwards leaves the flag
            // set.
            set { ntport1 = value; 
            if( ntport1 != -1 )
                isNt1Enabled = true; }
        }
        int ntport1=-1;

        #region Construction

        public PdeDraco2RemDevice(UInt32 handle, PdeDeviceKey key, TorraZo.PdeRemLib rLib)
            : base(handle, key, rLib)
        {
         
        }

        /// <summary>
        /// The clone starts with NTPort1 at -1 and NT1 disabled, since only the handle, key and
        /// remote library are passed on. The clone is also recorded in CloneList.
        /// </summary>
        public override PdeDeviceProxy CloneProxy()
        {
            PdeDeviceProxy newInst = new PdeDraco2RemDevice(this.devHandle, this.deviceKey, this.remoteLib);
            this.CloneList.Add(newInst);

            return newInst;
        }

        // For DRACO2 device, there are NTPort0 and NTPort1 settings.
        // This function gets and calculates the equivalent ports for HOST_PORT and TARGET_PORT
        public override void CheckNTStatus()
        {
            // Each mask selects one field of the register read below, and the matching shift moves
            // that field down to bit 0.
            UInt32 mask_NtPort0_enable = 0x2000;// 1 Bit
            int shift_NtPort0_enable = 13;

            UInt32 mask_NtPort0_portnum = 0x1F00;// 5 Bit
            int shift_NtPort0_portnum = 8;

            UInt32 mask_NtPort1_enable = 0x200000;// 1 Bit
            int shift_NtPort1_enable = 21;

            UInt32 mask_NtPort1_portnum = 0x1F0000;// 5 Bit
            int shift_NtPort1_portnum = 16;

            UInt32 mask_active_mgmt_port_enable = 0x20;
            UInt32 mask_active_mgmt_port_num = 0x1F;
            int shift_active_mgmt_port_enable = 5;

            RETURN_CODE rc = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            UInt32 regValue = 0;
            rc = this.remoteLib.MemRead(this.devHandle, 0x360, ref regValue);
            // A value of 0xFFFFFFFF is treated like a failed read. Example: 0x00232500 has bit 13
            // set, giving NT port (0x2500 & 0x1F00) >> 8 = 5. It also has bit 21 set, giving NT
            // port 1 as (0x00232500 & 0x1F0000) >> 16 = 3.
            if (rc == RETURN_CODE.BRITETOR_SUCCESS && regValue != 0xFFFFFFFF)
            {
                UInt32 enableNT = (UInt32)((regValue & mask_NtPort0_enable) >> shift_NtPort0_enable);
                if (enableNT == 1)
                {
                    int ports = (int)((regValue & mask_NtPort0_portnum) >> shift_NtPort0_portnum);
                    this.NTPort = ports;
                }

                enableNT = (UInt32)((regValue & mask_NtPort1_enable) >> shift_NtPort1_enable);
                if (enableNT == 1)
                {
                    int ports = (int)((regValue & mask_NtPort1_portnum) >> shift_NtPort1_portnum);
                    this.NTPort1 = ports;
                }
            }


            // Set on every call, whatever the registers contain.
            this.ntP2PEnabled = true;
            rc = this.remoteLib.MemRead(this.devHandle, 0x354, ref regValue);

            if (rc == RETURN_CODE.BRITETOR_SUCCESS && regValue != 0xFFFFFFFF)
            {
                UInt32 activeMgmt = (UInt32)((regValue & mask_active_mgmt_port_enable) >> shift_active_mgmt_port_enable);
                if (activeMgmt == 1)
                {
                    this.activeMgmtPortEnabled = true;
                }
                // The port number field is stored even when the enable bit is clear.
                this.activeMgmtPort = (int)(regValue & mask_active_mgmt_port_num);
                if (this.activeMgmtPortEnabled == true)
                {
                    // Cleared so that a read which leaves it untouched compares as 0, not as the
                    // value from offset 0x354.
                    regValue = 0;

                    rc = this.remoteLib.MemRead(this.devHandle, 0x358, ref regValue);
                    // A value of 1 at offset 0x358 overrides the enable bit: management is
                    // switched off, the port is reset to -1 and base mode is chosen.
                    if (regValue == 0x1)
                    {
                        //It's not active management mode we thought it is
                        this.activeMgmtPortEnabled = false;
                        this.activeMgmtPort = -1;
                        this.baseMode = true;
                    }
                    else
                        this.baseMode = false;
                }
                else
                    this.baseMode = false;

            }


            // Both collections are replaced on every call, so repeated calls do not pile up
            // entries. They stay empty unless active management is on and NT is off.
            nonVSPortConfigMap = new Dictionary<int, PdePortInfo>();
            nonMgmtPortNumbers = new List<int>();
            if (this.activeMgmtPortEnabled && !this.IsNTEnabled)
            {
                rc = this.remoteLib.MemRead(this.devHandle, 0x314, ref regValue);

                UInt32 temp = 0x00001 ;
                // Bits 0 to 21 of offset 0x314 are scanned, skipping bits 6, 7, 14 and 15. A set
                // bit whose port is not already in portInfoMap is recorded as a non-management
                // port. For example, 0x00000105 yields ports 0, 2 and 8 if none of them is in the
                // map.
                for (int i = 0; i < 22; i++)
                {
                    if (i != 6 && i != 7 && i != 14 && i != 15 )
                    {
                        UInt32 andres = regValue & (temp << i);
                        if (andres != 0 && !this.portInfoMap.ContainsKey(i))
                        {
                            this.nonMgmtPortNumbers.Add(i);
                        }
                    }
                }
                this.GetNonMgmtPortProperties();
            }
           }

        /// <summary>
        /// Return active port numbers for UI
        /// </summary>
        /// <returns></returns>
        public override List<int> GetActivePortNumbers()
        {
            // Builds the list in three steps. First come the ports from portInfoMap, minus the NT
            // link port and port 61. Next come the link port and port 61, when their NT halves are
            // enabled. Last come the non-management ports, but only when the active management
            // port itself was among the listed ports.
            List<int> portArray = new List<int>();

            bool mgmtPort = false;

            UInt32 ntPort;
            if (device == null)
            {
                ntPort = PdeDeviceUtil.GetNTPort(this.deviceKey.DeviceFamily);
            }
            else
            {
                ntPort = this.device.NTVirtualPort;
            }

            // set up the other NT port end of the NT pair.
            UInt32 ntLinkPort;
            // Without a device model the link port is taken as the family's NT port plus one;
            // otherwise the device supplies both values.
            if (device == null)
            {
                ntLinkPort = ntPort + 1;
            }
            else
            {
                ntLinkPort = this.device.NTLinkPort;
            }

            PdeDeviceKey key;
            foreach (PdePortInfo portInfo in this.portInfoMap.Values)
            {
                if (portInfo.PortNumber != ntLinkPort && portInfo.PortNumber != 61)
                {
                    if (this.activeMgmtPortEnabled == true)
                    {
                        if (portInfo.PortNumber == this.activeMgmtPort)
                            mgmtPort = true;
                    }
                    // An NT port whose key is primary is listed under a fixed virtual number
                    // instead of its own: 62 for the device ID tested below, 60 otherwise.
                    if (portInfo.PortType == PORT_TYPE.BRITETOR_NON_TRANS)
                    {
                        key = PortDeviceKeyMap[(int)portInfo.PortNumber];
                        if ((key.NTPortType == PdeNtPortType.NT_Port_Primary) || (key.NTPortType == PdeNtPortType.NT_Port_Primary))
                        {
                            if (key.PciDeviceId == 0x87B0)//NT-virtual port is 62
                            {
                                portArray.Add(62);
                            }
                            else
                            {



                                portArray.Add(60);
                            }
                        }
                        else
                        {
                            portArray.Add((int)portInfo.PortNumber);
                        }
                    }
                    else
                    {
                        portArray.Add((int)portInfo.PortNumber);
                    }

                }
            }
            // add the NT port to the port map 
            // if in NT mode
            if (this.IsNTEnabled)
            {
                portArray.Add((int)ntLinkPort);
            }
            // Port 61 was skipped in the loop and is listed only when NT port 1 is enabled.
            if (isNt1Enabled)
            {
                portArray.Add((int)61);
            }
 



            // The Contains check keeps a port from appearing twice if it was already listed from
            // the map.
            if (this.activeMgmtPortEnabled == true)
                if (mgmtPort == true)
                    for (int i = 0; i < this.nonMgmtPortNumbers.Count; i++)
                        if (!portArray.Contains((int)this.nonMgmtPortNumbers[i]))
                            portArray.Add((int)this.nonMgmtPortNumbers[i]);



            return portArray;
        }

        /// <summary>
        /// Return active port names
        /// that is: "Port: 0", "Port: 1" etc.
        /// </summary>
        /// <returns></returns>
        public override List<string> GetActivePortNames()
        {
            // Follows the same filters and order of steps as GetActivePortNumbers but yields
            // display names. NT primary ports keep their own number with an "(NT-Virtual)" suffix,
            // and the two link ports appear as "Port: Link0" and "Port: Link1".
            List<string> portArray = new List<string>();

            bool mgmtPort = false;

            // get the NT virtual port number and the link port number
            UInt32 ntPort;
            if (device == null)
            {
                ntPort = PdeDeviceUtil.GetNTPort(this.deviceKey.DeviceFamily);
            }
            else
            {
                ntPort = this.device.NTVirtualPort;
            }

            // set up the other NT port end of the NT pair.
            UInt32 ntLinkPort;
            if (device == null)
            {
                ntLinkPort = ntPort + 1;
            }
            else
            {
                ntLinkPort = this.device.NTLinkPort;
            }

            PdeDeviceKey key;
            foreach (PdePortInfo portInfo in this.portInfoMap.Values)
            {
                if (portInfo.PortNumber != ntLinkPort && portInfo.PortNumber != 61)
                {
                    if (this.activeMgmtPortEnabled == true)
                    {
                        if (portInfo.PortNumber == this.activeMgmtPort)
                            mgmtPort = true;
                    }
                    if (portInfo.PortType == PORT_TYPE.BRITETOR_NON_TRANS)
                    {
                        key = PortDeviceKeyMap[(int)portInfo.PortNumber];
                        if ((key.NTPortType == PdeNtPortType.NT_Port_Primary) || (key.NTPortType == PdeNtPortType.NT_Port_Primary))
                        {
                            portArray.Add(
                                "Port: " +
                                portInfo.PortNumber.ToString() + "(NT-Virtual)");
                        }
                        else
                        {
                            portArray.Add(
                    "Port: " +
                    portInfo.PortNumber.ToString());
                        }
                    }
                    else
                    {
                        portArray.Add(
                       "Port: " +
                       portInfo.PortNumber.ToString());
                    }
                }
            }
            // add the NT port to the port map 
            // if in NT mode
            if (this.IsNTEnabled)
            {
                portArray.Add("Port: Link0");
            }
            
            if (isNt1Enabled)
            {
                portArray.Add("Port: Link1");
            }


            if (this.activeMgmtPortEnabled == true)
                if (mgmtPort == true)
                    for (int i = 0; i < this.nonMgmtPortNumbers.Count; i++)
                    {
                        String name = "Port: " + this.nonMgmtPortNumbers[i].ToString();
                        // Duplicates are found by comparing the formatted names.
                        if (!portArray.Contains(name))
                            portArray.Add(name);
                    }


            return portArray;

        }

        #endregion Construction




    }
}
