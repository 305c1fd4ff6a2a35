/*
 * Walks the memory-mapped registers of a device's active ports word by word, producing register
 * objects through the legacy lookup without keeping a buffer of values. Initialize collects the
 * active ports and places the walk one word before the first port's base. MoveNext steps by 4
 * bytes and at a port's end either stops or moves to the next active port, with no read of its
 * own. RefreshRegisters is independent of the walk position: it loops over every port of the
 * device, not only active ones, and block-reads each visible port, or just the one named by
 * portMask, through the legacy read.
 */
using System;
using System.Collections.Generic;

using PdeUtilities;

using System.Runtime.Remoting;

namespace PdeDeviceLib
{
    public class PdeMMappedRegisterWalker_Legacy : PdeDevRegiseterWalker
    {
        /// <summary>
        /// Active ports in device.Ports order; built by Initialize and indexed by currentPortIndex.
        /// </summary>
        private List<PdeDevPort> activePorts;
        private List<Int32> activePortNums;
        private int currentPortIndex;
        private PdeDevPort currentPort;
        /// <summary>
        /// Exclusive end of the current port's range; MoveNext moves on when regIndex reaches it.
        /// </summary>
        private UInt32 portMemMapHigh;
        private UInt32 portMemMapBase;
        private int portNumber;
        /// <summary>
        /// Sum of (PortAddressHigh - PortAddressLow) / 4 + 1 over active ports, the divisor of
        /// PercentDone.
        /// </summary>
        private int numRegistersRead;
        private int numTotalRegisters;

        /// <summary>
        /// Set when the walk has passed its last register; Current then returns null.
        /// </summary>
        protected bool walkOver;

        protected int percentDone;

        public PdeMMappedRegisterWalker_Legacy()
        {
        }

        public override bool MoveNext()
        {
            bool retVal = false;

            regIndex += 4;

            // Strict bound: base 0x0 and high 0x8 yield 0x0 and 0x4, then the step to 0x8 ends the
            // port.
            if (regIndex < portMemMapHigh)
            {
                retVal = true;

                numRegistersRead++;
            }
            else
            {
                numRegistersRead++;
                // A walk restricted by portMask to this port stops here.
                if (portNumber == portMask)
                {
                    walkOver = true;
                    regIndex = portMemMapBase;
                }
                else if (currentPortIndex == activePorts.Count - 1)
                {
                    // Last active port finished: end the walk and rewind index and regIndex to the
                    // first port.
                    walkOver = true;
                    currentPortIndex = 0;
                    regIndex = activePorts[0].PortMemMapBase;
                }
                else
                {
                    // Moves to the next port and yields its base in this same call; no block read
                    // happens here.
                    currentPortIndex++;
                    currentPort = activePorts[currentPortIndex];
                    portNumber = currentPort.Number;
                    portMemMapBase = currentPort.PortMemMapBase;
                    portMemMapHigh = currentPort.PortMemMapHigh;

                    retVal = true;
                    walkOver = false;
                    regIndex = currentPort.PortMemMapBase;
                }
            }
            return retVal;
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
                    // PortAddressLow 0x0 and PortAddressHigh 0x3C add 0x3C / 4 + 1 = 16 registers.
                    numTotalRegisters += (int)(port.PortAddressHigh - port.PortAddressLow) / 4 + 1;
                }
            }
            // Throws when no port is active.
            currentPort = activePorts[currentPortIndex];
            portMemMapHigh = currentPort.PortMemMapHigh;
            portMemMapBase = currentPort.PortMemMapBase;
            portNumber = currentPort.Number;
            // One word below the base, so the first MoveNext lands on the base.
            regIndex = currentPort.PortMemMapBase - 4;
        }

        public override void RefreshRegisters()
        {
            // Get ports that have timed-out
            List<int> portReadTimeOutList = new List<int>();
            
            int numPorts = device.Ports.Count;
            // A device with no ports makes this division throw.
            int numPortOneLess = (100 / numPorts);
            int iRegProgress = 0;
            
            bool retVal = true;

            // Iterates device.Ports, which includes inactive ports; hidden ones are skipped below.
            foreach (PdeDevPort port in device.Ports)
            {
                try
                {
                    if (!port.Hidden)
                    {
                        if (portMask == -1)
                        {
                            retVal = device.BlockReadPortMmapRegisters_Legacy(port, true);
                        }
                        else
                        {
                            // With a mask, only the port whose number matches is read.
                            if (port.Number == portMask)
                            {
                                retVal = device.BlockReadPortMmapRegisters_Legacy(port, true);
                            }
                        }

                        if (!retVal)
                        {
                            PdeUtilities.PdeLogHandler.logger.logError("Read Error", "Read of one or more registers failed. Make sure the device is okay or check logs for info on failed registers.");
                        }
                    }

                    iRegProgress += (portMask == -1 ? numPortOneLess : 0);
                }
                catch (RemotingTimeoutException re)
                {
                    // Timeouts are recorded per port and the loop goes on to the next port;
                    // without ContinueWalkOnTimeOut the first timeout ends the method.
                    if (ContinueWalkOnTimeOut)
                    {
                        portReadTimeOutList.Add(port.Number);
                    }
                    else
                    {
                        throw re;
                    }
                }
            }

            // A single log after the loop names every timed-out port of this refresh, e.g. "[ 1 4
            // ]".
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
                    // Legacy register lookup by byte address.
                    return device.Device.GetRegister_Legacy(regIndex);
                }
                else
                {
                    return null;
                }
            }
        }

        public override void ResetWalk()
        {
            numRegistersRead = 0;

            // -1 means all active ports; the reset only takes effect after Initialize.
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
                }
            }
            else
            {
                Int32 i = 0;
                bool bTemp = false;
                
                // Looks for the active port numbered portMask; if none matches the position is
                // unchanged. activePorts must already exist.
                for (; i < activePorts.Count; i++)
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

        public override int PercentDone
        {
            get 
            {
                // Integer percent: 8 of 16 registers gives 50; a total of 0 throws.
                percentDone = (numRegistersRead*100)/numTotalRegisters;
                return percentDone;
            }
        }
    }
}
