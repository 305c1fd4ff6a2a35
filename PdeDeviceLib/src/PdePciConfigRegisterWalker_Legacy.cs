/*
 * Walks PCI configuration space for one port, or for each active port in turn. It yields the
 * header registers and then each capability's registers, following the capability pointer chain
 * through standard and then PCIe extended space. MoveNext advances csrAddr through the header 4
 * bytes at a time, then asks GetNextCsrAddress, which reads capability headers as register objects
 * through the _Legacy accessors. A returned 0 ends the port, and GoToNextPort either switches
 * ports or ends the walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;

namespace PdeDeviceLib
{
    public class PdePciConfigRegisterWalker_Legacy : PdeDevRegiseterWalker
    {
        private List<int> portNumberList = null;
        private int portIndex = 0;
        
        /// <summary>
        /// Start sentinel: the first MoveNext adds 4, and unsigned wrap-around in C#'s default
        /// unchecked arithmetic turns it into address 0.
        /// </summary>
        private static UInt32 walkerStartAddr = 0xFFFFFFFC;
        private int numTotalRegisters = 0;
        private int numRegistersRead = 0;
        private UInt32 csrAddr;
        /// <summary>
        /// Header address of the current capability, or 0 when there is none; values at or above
        /// PciConfigSpaceLimit mean extended space.
        /// </summary>
        private UInt32 nextCapReg;
        /// <summary>
        /// Offset inside the current capability, added to nextCapReg to form the returned address.
        /// </summary>
        private UInt32 capOffset;
        private int currentPort;
        private bool walkOver;
        private PdePciCapability currentCapability;
        protected int percentDone;


        public PdePciConfigRegisterWalker_Legacy()
        {
            csrAddr = walkerStartAddr;
            nextCapReg = 0;
            currentCapability = null;
            numTotalRegisters = 0;
            numRegistersRead = 0;
        }

        public PdePciConfigRegisterWalker_Legacy(PdeDeviceProxy devProxy)
            : base(devProxy)
        {
            csrAddr = walkerStartAddr;
            nextCapReg = 0;
            currentCapability = null;
            ResetWalk();
        }

        public override void RefreshRegisters()
        {
        }

        /// <summary>
        /// Decides the next address after the header. At the last header register it follows the
        /// capabilities pointer. Inside a capability it steps until Size is reached, then follows
        /// the next pointer, probing extended space when the standard chain ends. In extended space
        /// it follows the extended next pointer. It returns 0 when the port's chain is exhausted.
        /// </summary>
        private UInt32 GetNextCsrAddress()
        {
            PdeDevRegister nextReg = null;
            PdeDevRegister capReg = null;
            bool allDataWalked = false;
            UInt32 value = 0;
            

            if (csrAddr == (PdeUtilities.PdeCommons.PciConfigHeaderLimit - REGISTER_SIZE))
            {
                nextReg = device.ReadPortCfgRegister_Legacy(device.PortInforMap[currentPort].PortDeviceHandle, PdeUtilities.PdeCommons.PciCapabilitiesPointer,(uint)currentPort);
                // A pointer of 0 or all ones means no capability list, so the port ends here with
                // 0.
                nextCapReg = nextReg.GetValue();

                // All 0's or all 1's detected, so we'll just assume that the device doesn't 
                // support a capability pointer
                if (nextCapReg != 0 && nextCapReg != UInt32.MaxValue)
                {
                    capReg = device.ReadPortCfgRegister_Legacy(device.PortInforMap[currentPort].PortDeviceHandle, nextCapReg, (uint)currentPort);
                    // The capability is identified from its header register, and its Size limits
                    // the steps of capOffset.
                    currentCapability = PdeCommonDataMgr.Mgr.PciCapabilitiesMgr.GetCapability(capReg);
                }
                else
                {
                    // move on to port regsiters, 
                    nextCapReg = 0;
                    allDataWalked = true;
                    capOffset = 0;
                }
            }
            else if (nextCapReg < PdeUtilities.PdeCommons.PciConfigSpaceLimit)
            {
                // With Size 16 and REGISTER_SIZE 4, offsets 0, 4, 8 and 12 are visited before the
                // next pointer is read.
                if ((capOffset + REGISTER_SIZE) < currentCapability.Size)
                {
                    capOffset = capOffset + REGISTER_SIZE;
                }
                else
                {
                    // beyond current capability's registers
                    nextReg = device.ReadPortCfgRegister_Legacy(device.PortInforMap[currentPort].PortDeviceHandle, nextCapReg, (uint)currentPort);
                    // Extracts the next-pointer field from the header just read and shifts it into
                    // an address.
                    nextCapReg = nextReg.GetValue() & PdeUtilities.PdeCommons.PciConfigHeaderNextCapMask;
                    nextCapReg = (UInt32)((int)nextCapReg >> (int)PdeUtilities.PdeCommons.PciConfigHeaderNextShift);
                    capOffset = 0;

                    // Determine if the device supports extended config space
                    if (nextCapReg == 0)
                    {
                        // may be device is a PCIe device with extended config space
                        nextCapReg = PdeUtilities.PdeCommons.PciConfigSpaceLimit;

                        // Reading all ones at PciConfigSpaceLimit, or an access exception, ends
                        // the port. Otherwise the first extended capability is taken to sit at
                        // that limit.
                        try
                        {
                            PdeDevRegister testReg = device.ReadPortCfgRegister_Legacy(device.PortInforMap[currentPort].PortDeviceHandle, nextCapReg,(uint)currentPort);

                            // All 0's or all 1's detected, so we'll just assume that the device 
                            // doesn't support extended config space
                            if (testReg.GetValue() == UInt32.MaxValue)
                            {
                                nextCapReg = 0;
                                capOffset = 0;
                                allDataWalked = true;
                            }
                        }
                        catch (PdeUtilities.PdeRegisterAccessException regEx)
                        {
                            PdeUtilities.PdeLogHandler.logger.FileLogger.logError(regEx);

                            // The device doesn't support extended config space
                            nextCapReg = 0;
                            capOffset = 0;
                            allDataWalked = true;
                        }
                    }

                    if (!allDataWalked)
                    {
                        capReg = device.ReadPortCfgRegister_Legacy(device.PortInforMap[currentPort].PortDeviceHandle,nextCapReg,(uint)currentPort);
                        currentCapability = PdeCommonDataMgr.Mgr.PciCapabilitiesMgr.GetCapability(capReg);
                    }
                }
            }
            else
            {
                //  In extended config space
                if ((capOffset + REGISTER_SIZE) < currentCapability.Size)
                {
                    capOffset = capOffset + REGISTER_SIZE;
                }
                else
                {
                    // beyond current capability's registers
                    nextReg = device.ReadPortCfgRegister_Legacy(device.PortInforMap[currentPort].PortDeviceHandle, nextCapReg, (uint)currentPort);
                    nextCapReg = nextReg.GetValue() & PdeUtilities.PdeCommons.PcieConfigNextCapMask;
                    // The extended header's next pointer is extracted with the PCIe mask, shift
                    // and end mask; 0 ends the chain.
                    nextCapReg = (UInt32)((int)nextCapReg >> (int)PdeUtilities.PdeCommons.PcieConfigNextCapShift) & PdeUtilities.PdeCommons.PcieConfigNextCapEndMask;

                    if (nextCapReg != 0)
                    {
                        capReg = device.ReadPortCfgRegister_Legacy(device.PortInforMap[currentPort].PortDeviceHandle,nextCapReg,(uint)currentPort);
                        currentCapability = PdeCommonDataMgr.Mgr.PciCapabilitiesMgr.GetCapability(capReg);
                    }
                    capOffset = 0;
                }
            }

            // A 0 here only comes from a branch that ended the chain, since stepping inside a
            // capability leaves capOffset above 0.
            value = nextCapReg + capOffset;
            if (value == 0 && portMask == (int)DEVICE_PORT.ALL_PORTS )
            {
                // Switching ports resets csrAddr and returns 0, so the next Current is register 0
                // of the new port and the header walk starts again.
                if (GoToNextPort())
                {
                    csrAddr = 0;
                    nextCapReg = 0;
                    capOffset = 0;
                }
            }
            else if (value == 0)
            {
                // no more ports is no more capabilities
                walkOver = true;
            }

            return value;
        }

        private bool GoToNextPort()
        {
            // Advances only when portMask is -1; past the last port it sets walkOver and returns
            // false.
            if ( portMask == -1 )
            {
                portIndex++;
                if (portIndex < portNumberList.Count)
                {
                    currentPort = portNumberList[portIndex];
                }
                else
                {
                    // we reached the end of all ports
                    walkOver = true;
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Steps 4 bytes linearly while at the sentinel or before the last header register, then
        /// takes each address from GetNextCsrAddress. The call that sets walkOver returns false and
        /// counts nothing.
        /// </summary>
        public override bool MoveNext()
        {
            bool moveStatus = false;

            // collect first register as well
            if (csrAddr < PdeUtilities.PdeCommons.PciConfigHeaderLimit - REGISTER_SIZE || csrAddr == walkerStartAddr)
            {
                csrAddr += 4;
                numRegistersRead++;
                moveStatus = true;
            }
            else
            {
                //get next register address from capability group
                csrAddr = GetNextCsrAddress();
                if (!walkOver)
                {
                    numRegistersRead++;
                    moveStatus = true;
                }
            }

            return moveStatus;
        }

        public override void ResetWalk()
        {
            csrAddr = walkerStartAddr;
            nextCapReg = 0;
            walkOver = false;
            currentCapability = null;
            percentDone = 0;
            // refresh port list in case, user changed it from another perspective during 
            // run-time
            portNumberList = device.GetActivePortNumbersPci();
            // we don't need to look at NT port's config space
            if (portNumberList[portNumberList.Count - 1] == device.Device.NTVirtualPort)
            {
                // Drops the last port when it is the NT virtual port; the NT link check below then
                // looks at the new last entry.
                portNumberList.RemoveAt(portNumberList.Count - 1);
            }
            if (portNumberList[portNumberList.Count - 1] == device.Device.NTLinkPort)
            {
                portNumberList.RemoveAt(portNumberList.Count - 1);
            }
            numRegistersRead = 0;
            if (portMask == (int)DEVICE_PORT.ALL_PORTS )
            {
                // -1 lets GoToNextPort's increment select index 0.
                portIndex = -1;
                GoToNextPort();
                // Progress assumes 48 registers per port: 4 ports give 192, so 96 reads report 50
                // percent.
                numTotalRegisters = portNumberList.Count * 48;
            }
            else
            {
                // Single-port mode uses portMask as the port number directly.
                currentPort = portMask;
                numTotalRegisters = 48;
            }
        }

        public override PdeDevRegister Current
        {
            get
            {
                if (!walkOver)
                {
                    return device.ReadPortCfgRegister_Legacy(device.PortInforMap[currentPort].PortDeviceHandle, csrAddr, (uint)currentPort);
                }
                else
                {
                    return null;
                }
            }
        }

        public override int PercentDone
        {
            get
            {
                // The sentinel address reports 0 before the first step.
                if (csrAddr == walkerStartAddr)
                {
                    percentDone = 0;
                }
                else
                {
                    percentDone = (numRegistersRead * 100) / numTotalRegisters;
                }

                return percentDone;
            }
        }
    }
}
