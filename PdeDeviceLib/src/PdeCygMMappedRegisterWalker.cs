/*
 * Walks the memory-mapped registers of a device's active ports one 32-bit word at a time, holding
 * the current port's values in a buffer filled by a block read. Initialize builds the active port
 * list and places the walk one word before the first port's base, so the first MoveNext lands on
 * that base. MoveNext steps by 4 bytes. At a port's end it either ends the walk or switches to the
 * next active port and block-reads it. Current, CurrentValue and CurrentIndex read the shared
 * regIndex, buf and walkOver state, and RefreshRegisters checks the device header and re-reads
 * only the current port.
 */
using System;
using System.Collections.Generic;

using PdeUtilities;

using System.Runtime.Remoting;

namespace PdeDeviceLib
{
    public class PdeCygMMappedRegisterWalker : PdeDevRegiseterWalker
    {
        /// <summary>
        /// Active ports in the order of device.Ports; filled by Initialize and indexed by
        /// currentPortIndex.
        /// </summary>
        private List<PdeDevPort> activePorts;
        private List<Int32> activePortNums;
        private int currentPortIndex;
        private PdeDevPort currentPort;
        /// <summary>
        /// Exclusive upper bound of the current port's mapped range: MoveNext ends the port as soon
        /// as regIndex reaches it.
        /// </summary>
        private UInt32 portMemMapHigh;
        private UInt32 portMemMapBase;
        private int portNumber;
        /// <summary>
        /// Counts MoveNext calls, including each call that crosses a port boundary or ends the
        /// walk; ResetWalk sets it back to 0.
        /// </summary>
        private int numRegistersRead;
        /// <summary>
        /// Sum over active ports of (PortAddressHigh - PortAddressLow) / 4 + 1, used as the
        /// denominator of PercentDone.
        /// </summary>
        private int numTotalRegisters;

        /// <summary>
        /// Set once the walk has passed its last register; Current then returns null, CurrentValue
        /// UInt32.MaxValue and CurrentIndex 0.
        /// </summary>
        protected bool walkOver;

        /// <summary>
        /// Word values of the current port, indexed by the register's offset within the programming
        /// region divided by 4.
        /// </summary>
        UInt32[] buf;

        protected int percentDone;

        /// <summary>
        /// Port numbers whose block read timed out in MoveNext; as a field it keeps collecting
        /// across port switches.
        /// </summary>
        List<int> portTimeOutList = new List<int>();

        public PdeCygMMappedRegisterWalker()
        {
            
        }


        public override PdeDevPort CurrentPort
        {
            get
            {
                return currentPort;
            }
        }


        protected override void Initialize()
        {
            activePorts = new List<PdeDevPort>();
            activePortNums = device.GetActivePortNumbers();

            foreach (PdeDevPort port in device.Ports)
            {
                if (activePortNums.Contains(port.Number))
                {
                    activePorts.Add(port);
                    // A port with PortAddressLow 0x0 and PortAddressHigh 0xFFC adds 0xFFC / 4 + 1
                    // = 1024 registers.
                    numTotalRegisters += (int)(port.PortAddressHigh - port.PortAddressLow) / 4 + 1;
                }
            }
            // Starts on activePorts[currentPortIndex], the first port while the index is 0; with
            // no active ports the list indexer throws.
            currentPort = activePorts[currentPortIndex];
            portMemMapHigh = currentPort.PortMemMapHigh;
            portMemMapBase = currentPort.PortMemMapBase;
            portNumber = currentPort.Number;
            // Starting 4 bytes below the base lets the first MoveNext add 4 and land on the base
            // itself.
            regIndex = currentPort.PortMemMapBase - 4;
        }

        public override bool MoveNext()
        {
            bool retVal = false;

            regIndex += 4;

            // Strict comparison: with base 0x1000 and high 0x1010 the port yields 0x1000, 0x1004,
            // 0x1008 and 0x100C, and the step to 0x1010 ends it.
            if (regIndex < portMemMapHigh)
            {
                retVal = true;

                numRegistersRead++;
            }
            else
            {
                numRegistersRead++;
                // A single-port walk, where portMask equals this port's number, ends here instead
                // of moving on.
                if (portNumber == portMask)
                {
                    walkOver = true;
                    regIndex = portMemMapBase;
                }
                else if ( currentPortIndex == activePorts.Count - 1)
                {
                    // Past the last active port: end the walk and rewind the index and regIndex to
                    // the first port for a later pass.
                    walkOver = true;
                    currentPortIndex = 0;
                    regIndex = activePorts[0].PortMemMapBase;
                }
                else
                {
                    // This call itself yields the next port's first register, so regIndex is set
                    // to the base rather than base - 4.
                    currentPortIndex++;
                    currentPort = activePorts[currentPortIndex];
                    portNumber = currentPort.Number;
                    portMemMapBase = currentPort.PortMemMapBase;
                    portMemMapHigh = currentPort.PortMemMapHigh;

                    retVal = true;
                    walkOver = false;
                    regIndex = currentPort.PortMemMapBase;

                    // Cleared before the read; if the read throws before filling it, CurrentValue
                    // finds it null and returns 0 through its catch.
                    buf = null;

                    try
                    {
                        device.BlockReadPortMmapRegisters(currentPort, ref buf);
                    }
                    catch (RemotingTimeoutException re)
                    {
                        // With ContinueWalkOnTimeOut the timeout is recorded and the walk goes on;
                        // otherwise the exception leaves MoveNext.
                        if (ContinueWalkOnTimeOut)
                        {
                            portTimeOutList.Add(currentPort.Number);
                        }
                        else
                        {
                            throw re;
                        }
                    }

                  

                    // The message lists every port collected so far, e.g. "[ 2 5 ]", so later port
                    // switches repeat earlier timeouts.
                    if (ContinueWalkOnTimeOut && portTimeOutList.Count > 0)
                    {
                        string portNums = "[ ";

                        foreach (int num in portTimeOutList)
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

                    
                };
            }
            return retVal;
        }


        public override void RefreshRegisters()
        {
            // Get ports that have timed-out
            List<int> portReadTimeOutList = new List<int>();

            int numPorts = device.Ports.Count;
            // A device with no ports makes this division throw before anything is read.
            int numPortOneLess = (100 / numPorts);

            bool retVal = true;

            retVal = device.CheckValidHeader();

            // An invalid header is only logged; the block read below still runs.
            if (!retVal)
            {
                PdeUtilities.PdeLogHandler.logger.logError("Read Error", "This device has invalid header. Please make sure the device is okay.");
            }

            buf = null;

            try
            {
                // Only the current port is read into buf, not every active port.
                device.BlockReadPortMmapRegisters(currentPort, ref buf);
            }
            catch (RemotingTimeoutException re)
            {
                // Same timeout rule as MoveNext, but the list is local, so the log below names at
                // most this one port.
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

        public override void ResetWalk()
        {
            numRegistersRead = 0;

            // -1 selects all active ports; this branch does nothing to the position until
            // Initialize has filled activePorts.
            if (portMask == -1)
            {
                if (activePorts != null)
                {
                    currentPortIndex = 0;
                    currentPort = activePorts[currentPortIndex];
                    portNumber = currentPort.Number;
                    portMemMapHigh = currentPort.PortMemMapHigh;
                    portMemMapBase = currentPort.PortMemMapBase;
                    regIndex = portMemMapBase - 4;
                }
            }
            else
            {
                // Linear search for the port numbered portMask; when none matches the position
                // stays as it was. activePorts is used without a null check, so Initialize must
                // run first.
                Int32 idx = 0;
                bool found = false;

                while (idx < activePorts.Count)
                {
                    if (activePorts[idx].Number == portMask)
                    {
                        found = true;
                        break;
                    }
                    idx++;
                }

                if (found)
                {
                    currentPort = activePorts[idx];
                    portNumber = currentPort.Number;
                    portMemMapHigh = currentPort.PortMemMapHigh;
                    portMemMapBase = currentPort.PortMemMapBase;
                    regIndex = portMemMapBase - 4;
                }
            }
            percentDone = 0;
            walkOver = false;
        }

        public override int CurrentIndex
        {
            get 
            {
                try
                {
                    // Word index within the programming region: with PrgRegionSize 0x1000 and
                    // regIndex 0x2008, (0x2008 % 0x1000) / 4 = 2. Any exception is printed and 0
                    // returned.
                    return (walkOver ? 0 : (int)(regIndex % device.PrgRegionSize)/4);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    return 0;
                }
            }
        }

        public override PdeDevRegister Current
        {
            get 
            {
                if (!walkOver)
                {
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
                    // The same offset as CurrentIndex picks the word out of buf; a null buf or an
                    // out-of-range offset lands in the catch and yields 0.
                    return (walkOver ? UInt32.MaxValue : buf[regIndex % device.PrgRegionSize / 4]);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
        }

        public override int PercentDone
        {
            get 
            {
                // Integer percentage: 512 of 1024 gives 51200 / 1024 = 50; a total of 0 throws
                // DivideByZeroException.
                percentDone = (numRegistersRead*100)/numTotalRegisters;
                return percentDone;
            }
        }

       
    }
}
