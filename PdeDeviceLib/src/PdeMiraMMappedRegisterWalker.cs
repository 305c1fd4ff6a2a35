/*
 * Walks a device's memory-mapped registers like the port-by-port walkers, with a second mode that
 * steps through a fixed address window instead of port ranges. That mode applies when Initialize
 * finds the device in P2P mode, or when the PCI device id is not 0x8605 and port 3 is current or
 * selected by portMask; MoveNext, Current, CurrentValue, CurrentIndex and CurrentAddress repeat
 * this test. In it, MoveNext advances specialAddresses and specialPortsIndex, Current resolves
 * registers through the object given to MiraSpecialDevice, and CurrentValue reads buf by
 * specialPortsIndex. Otherwise the walk and RefreshRegisters block-read the current port into buf,
 * with timeouts logged or rethrown.
 */
using System;
using System.Collections.Generic;

using PdeUtilities;
using TorraZo;

using System.Runtime.Remoting;

namespace PdeDeviceLib
{
    public class PdeMiraMMappedRegisterWalker : PdeDevRegiseterWalker
    {
        /// <summary>
        /// Active ports in device.Ports order, built by Initialize and indexed by currentPortIndex.
        /// </summary>
        private List<PdeDevPort> activePorts;
        private List<Int32> activePortNums;
        private int currentPortIndex;
        private PdeDevPort currentPort;
        /// <summary>
        /// Exclusive end of the current port's range in the port-by-port mode.
        /// </summary>
        private UInt32 portMemMapHigh;
        private UInt32 portMemMapBase;
        private int portNumber;
        /// <summary>
        /// Counted only in the port-by-port mode; the special mode leaves it unchanged.
        /// </summary>
        private int numRegistersRead;
        private int numTotalRegisters;
        /// <summary>
        /// One word past the current address in the special window; Current and CurrentAddress
        /// subtract 4 from it.
        /// </summary>
        private UInt32 specialAddresses;
        /// <summary>
        /// Set by Initialize when the device reports P2P mode; it selects the special window
        /// whatever the port.
        /// </summary>
        private bool isSpecialDevice;

        /// <summary>
        /// Selects the window 0x3000 to 0x5000 instead of 0x0 to 0x2000.
        /// </summary>
        private bool isI2c;
        
        private List<int> portTimeOutList = new List<int>();

        protected bool walkOver;


        UInt32[] buf;

        /// <summary>
        /// Must be set through MiraSpecialDevice before Current is read in the special mode, where
        /// it is used without a null check.
        /// </summary>
        private PdeDevice miraSpecialDevice;
        public PdeDevice MiraSpecialDevice
        {
            set { miraSpecialDevice = value; }
        }

        /// <summary>
        /// Zero-based position in the special window and index into buf, -1 before the first step.
        /// Only RefreshRegisters puts it back to -1, so a fresh special walk needs that call for
        /// the index to start at 0.
        /// </summary>
        private int specialPortsIndex = -1;

        /// <summary>
        /// Exclusive end of the special window.
        /// </summary>
        private UInt32 MAX_SPECIAL_ADDR = 0x2000;

        protected int percentDone;

        public PdeMiraMMappedRegisterWalker(bool isI2c)
        {
            this.isI2c = isI2c;
            // Without isI2c the fields keep start 0 and end 0x2000; both windows hold 0x2000 / 4 =
            // 2048 words.
            if (isI2c)
            {
                specialAddresses = 0x3000;
                MAX_SPECIAL_ADDR = 0x5000;
            }
        }

        public override bool MoveNext()
        {
            bool retVal = false;

            regIndex += 4;

            // regIndex still moves in the special mode, but the outcome depends only on
            // specialAddresses.
            if (this.isSpecialDevice || (device.Key.PciDeviceId != 0x8605 && (this.currentPort.Number == 3 || this.portMask == 3)))
            {
                // Trace from 0: the first call makes the index 0 and specialAddresses 4, for
                // address 0x0. The call at 0x1FFC makes index 2047 and 0x2000. The next call finds
                // 0x2000 not below the end and finishes.
                if (this.specialAddresses < this.MAX_SPECIAL_ADDR)
                {
                    retVal = true;
                    walkOver = false;
                    this.specialPortsIndex++;
                    this.specialAddresses += 4;
                }
                else
                {
                    retVal = false;
                    walkOver = true;
                }
            }
            else if (regIndex < portMemMapHigh)
            {
                retVal = true;

                numRegistersRead++;
            }
            else
            {
                numRegistersRead++;
                // A walk restricted by portMask to this port stops at its end.
                if (portNumber == portMask)
                {
                    walkOver = true;
                    regIndex = portMemMapBase;
                }
                else if (currentPortIndex == activePorts.Count - 1)
                {
                    // Past the last active port: finish and rewind index and regIndex to the first
                    // port.
                    walkOver = true;
                    currentPortIndex = 0;
                    regIndex = activePorts[0].PortMemMapBase;
                }
                else
                {
                    // Switches to the next port and yields its base in this call, then block-reads
                    // it.
                    currentPortIndex++;
                    currentPort = activePorts[currentPortIndex];
                    portNumber = currentPort.Number;
                    portMemMapBase = currentPort.PortMemMapBase;
                    portMemMapHigh = currentPort.PortMemMapHigh;

                    retVal = true;
                    walkOver = false;
                    regIndex = currentPort.PortMemMapBase;

                    // Cleared before the read; if the read throws before filling it, CurrentValue
                    // returns 0 through its catch.
                    buf = null;

                    try
                    {
                        device.BlockReadPortMmapRegisters(currentPort, ref buf);
                    }
                    catch (RemotingTimeoutException re)
                    {
                        // Timeouts are recorded when ContinueWalkOnTimeOut is set, otherwise
                        // rethrown out of MoveNext.
                        if (ContinueWalkOnTimeOut)
                        {
                            portTimeOutList.Add(currentPort.Number);
                        }
                        else
                        {
                            throw re;
                        }
                    }

                    // The list is a field, so each log names every port that has timed out so far.
                    if (ContinueWalkOnTimeOut && this.portTimeOutList.Count > 0)
                    {
                        String retStr = "[ ";

                        foreach (int portNum in portTimeOutList)
                        {
                            retStr += portNum.ToString() + " ";
                        }

                        retStr += "]";
                        String msg = String.Format("{0} {1} {2} {3}{4}{3}{5}",
                    "Memory Mapped access to following port(s)",
                    retStr,
                    "failed.",
                    Environment.NewLine,
                    "The data being displayed are the default values for the failed port(s), it wasn't read from the device.",
                    "Check device to determine the cause of the failure.");

                        PdeLogHandler.logger.logError("Device Read Terminated", msg);
                    }
                };
            }
            return retVal;
        }

        protected override void Initialize()
        {
            this.activePorts = new List<PdeDevPort>();
            this.activePortNums = device.GetActivePortNumbers();

            if (device.Key.BritetorKey.DeviceMode == PORT_TYPE.PORT_TYPE_P2P)
            {
                // Nothing in this class clears this flag, so P2P mode keeps the special window for
                // every later walk.
                this.isSpecialDevice = true;
            }

            foreach (PdeDevPort port in device.Ports)
            {
                if (activePortNums.Contains(port.Number))
                {
                    this.activePorts.Add(port);
                    // PortAddressLow 0x0 and PortAddressHigh 0x7C add 0x7C / 4 + 1 = 32 registers.
                    this.numTotalRegisters += (int)(port.PortAddressHigh - port.PortAddressLow) / 4 + 1;
                }
            }
            // Throws when no port is active.
            this.currentPort = this.activePorts[currentPortIndex];
            this.portMemMapHigh = this.currentPort.PortMemMapHigh;
            this.portMemMapBase = this.currentPort.PortMemMapBase;
            this.portNumber = this.currentPort.Number;
            // One word below the base, so the first MoveNext yields the base.
            this.regIndex = this.currentPort.PortMemMapBase - 4;
        }

        public override void RefreshRegisters()
        {

            // Get ports that have timed-out
            List<int> portReadTimeOutList = new List<int>();

            int numPorts = device.Ports.Count;

            // Rewinds the special window before reading, even when the method returns early below.
            this.specialPortsIndex = -1;
            this.specialAddresses = 0;
            // Same mode test as MoveNext; outside it specialAddresses stays 0 and MAX_SPECIAL_ADDR
            // keeps its current value.
            if (this.isSpecialDevice || (device.Key.PciDeviceId != 0x8605 && (this.currentPort.Number == 3 || this.portMask == 3)))
            {
                // p2p
                if (this.isI2c)
                {
                    this.specialAddresses = 0x3000;
                    this.MAX_SPECIAL_ADDR = 0x5000;
                }
                else
                {
                    this.specialAddresses = 0x0;
                    this.MAX_SPECIAL_ADDR = 0x2000;
                }
            }
            // Zero ports make this division throw.
            int numPortOneLess = (100 / numPorts);
            int iRegProgress = 0;
            
            bool retVal = true;

            // return if no active port 
            if (!this.activePortNums.Contains(this.currentPort.Number))
            {
                // An inactive current port is not read, and buf keeps its previous contents.
                return;
            }

            try
            {
                // Hidden ports are not read, and retVal stays true.
                if (!currentPort.Hidden)
                {
                    if (portMask == -1)
                    {
                        // Only the all-ports path clears buf; the masked path reads into the
                        // existing buffer.
                        buf = null;

                        retVal = device.BlockReadPortMmapRegisters(currentPort, ref buf);
                    }
                    else
                    {
                        // With a mask, only the port it names is read.
                        if (currentPort.Number == portMask)
                        {
                            retVal = device.BlockReadPortMmapRegisters(currentPort, ref buf);
                        }
                    }

                    if (!retVal)
                    {
                        // A false read result is logged, and the method goes on.
                        PdeUtilities.PdeLogHandler.logger.logError("Read Error", "Read of one or more registers failed. Make sure the device is okay or check logs for info on failed registers.");
                    }
                }

                iRegProgress += (portMask == -1 ? numPortOneLess : 0);

            }
            catch (RemotingTimeoutException re)
            {
                // The list is local, so the log below names at most the current port.
                if (ContinueWalkOnTimeOut)
                {
                    portReadTimeOutList.Add(currentPort.Number);

                }
                else
                {
                    throw re;
                }
            }

            if (ContinueWalkOnTimeOut && portReadTimeOutList.Count > 0)
            {
                string portNums = "[ ";

                foreach (int num in portReadTimeOutList)
                {
                    portNums += num.ToString() + " ";
                }

                portNums += "]";
                string msg = String.Format("{0} {1} {2} {3}{4}{3}{5}",
                    "Memory Mapped access to following port(s)",
                    portNums,
                    "failed.",
                    Environment.NewLine,
                    "The data being displayed are the default values for the failed port(s), it wasn't read from the device.",
                    "Check device to determine the cause of the failure.");

                PdeLogHandler.logger.logError("Device Read Terminated", msg);
                
            }
        }




        public override PdeDevRegister Current
        {
            get 
            {
				
                if (!walkOver)
                {
                    // Special mode: the register comes from miraSpecialDevice by an index derived
                    // from specialAddresses.
                    if (this.isSpecialDevice || (device.Key.PciDeviceId != 0x8605 && (this.currentPort.Number == 3 || this.portMask == 3)))
                    {
                        // p2p
                        UInt32 index = 0;
                        if (this.isI2c)
                        {
                            // For I2c, the 0x3000 block maps to indices from 0x1000 and the 0x4000
                            // block to indices from 0. specialAddresses 0x3004 (address 0x3000)
                            // gives 4 - 4 + 0x1000 = 0x1000, and 0x4008 (address 0x4004) gives 8 -
                            // 4 = 4.
                            if ((this.specialAddresses / 0x1000) == 3)
                            {
                                index = this.specialAddresses % 0x1000 - 4 + 0x1000;
                            }
                            else if ((this.specialAddresses / 0x1000) == 4)
                            {
                                index = this.specialAddresses % 0x1000 - 4;
                            }
                        }
                        else
                        {
                            // Without I2c the index is the current address itself, e.g.
                            // specialAddresses 0x10 gives 0xC.
                            index = this.specialAddresses - 4;
                        }

                        return this.miraSpecialDevice.GetRegister_Legacy(index);
                    }

                    // Port-by-port mode: lookup by the byte address in regIndex.
                    return device.Device.GetRegister(regIndex);
                }
                else
                {
                    return null;
                }
            }
        }

        public override UInt32 CurrentValue
        {
            get
            {
                try
                {
                    if (!this.walkOver)
                    {
                        // In case of P2P
                        if (this.isSpecialDevice || (device.Key.PciDeviceId != 0x8605 && (this.portMask == 3 || this.currentPort.Number == 3)))
                        {
                            // specialPortsIndex picks the word; before the first step it is -1,
                            // which lands in the catch and yields 0.
                            return this.buf[this.specialPortsIndex];
                        }
                        else
                        {
                            // Word index within the programming region, e.g. regIndex 0x2008 with
                            // a 0x1000 region reads buf[2].
                            return this.buf[regIndex % device.PrgRegionSize / 4];
                        }
                    }
                    else
                    {
                        return UInt32.MaxValue;
                    }
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
        }

        public override int CurrentIndex
        {
            get
            {
                try
                {
                    if (this.walkOver)
                    {
                        return 0;
                    }

                    // In case of P2P
                    if (this.isSpecialDevice || (device.Key.PciDeviceId != 0x8605 && (this.portMask == 3 || this.currentPort.Number == 3)))
                    {
                        // Zero-based step count within the special window.
                        return this.specialPortsIndex;
                    }
                    else
                    {
                        // (regIndex % PrgRegionSize) / 4; exceptions are printed and give 0.
                        return (int)(this.regIndex % device.PrgRegionSize / 4);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    return 0;
                }
            }
        }

        public override void ResetWalk()
        {
            numRegistersRead = 0;

            if (portMask == -1)
            {
                if (activePorts != null)
                {
                    regIndex = activePorts[0].PortMemMapBase - 4;
                    currentPort = activePorts[0];
                    portNumber = currentPort.Number;
                    portMemMapHigh = currentPort.PortMemMapHigh;
                    portMemMapBase = currentPort.PortMemMapBase;
                    currentPortIndex = 0;

                    // Only the all-ports reset rewinds the special window start and end; the
                    // masked branch below leaves them as they are.
                    if (this.isI2c)
                    {
                        this.specialAddresses = 0x3000;
                        this.MAX_SPECIAL_ADDR = 0x5000;
                    }
                    else
                    {
                        this.specialAddresses = 0x0;
                        this.MAX_SPECIAL_ADDR = 0x2000;
                    }
                }
            }
            else
            {
                Int32 i = 0;
                bool bTemp = false;
                
                // Finds the active port numbered portMask; if none matches the position is
                // unchanged. Requires Initialize to have run.
                for(; i < activePorts.Count; i++)
                {
                    if (activePorts[i].Number == portMask)
                    {
                        bTemp = true;
                        break;
                    }
                }

                if (bTemp)
                {
                    regIndex = activePorts[i].PortMemMapBase - 4;
                    currentPort = activePorts[i];
                    portNumber = currentPort.Number;
                    portMemMapHigh = currentPort.PortMemMapHigh;
                    portMemMapBase = currentPort.PortMemMapBase;
                }
            }
            percentDone = 0;
            walkOver = false;
        }

        public override PdeDevPort CurrentPort
        {
            get 
            {
                return currentPort;
            }
        }

        public override UInt32 CurrentAddress
        {
            get
            {
                if (this.isSpecialDevice || (device.Key.PciDeviceId != 0x8605 && (this.currentPort.Number == 3 || this.portMask == 3)))
                {
                    // Address of the word last stepped onto, one word below specialAddresses.
                    return this.specialAddresses - 4;
                }
                else
                {
                    return this.regIndex;
                }
            }
        }

        public override int PercentDone
        {
            get 
            {
                // Integer percent of port registers stepped; the special mode does not add to it,
                // and a zero total throws.
                percentDone = (numRegistersRead*100)/numTotalRegisters;
                return percentDone;
            }
        }
    }
}
