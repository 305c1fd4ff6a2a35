/*
 * Walks a device's memory-mapped registers one register at a time, either across all ports or
 * within the single port selected by portMask. ResetWalk must run first: it sets regIndex one
 * register below the starting port's base, so the first MoveNext lands on that base. MoveNext then
 * adds REGISTER_SIZE to regIndex and hops to the next port from the sorted port enumerator when
 * the current port's range ends. Current fetches the register at regIndex until walkOver is set.
 * RefreshRegisters is separate from the walk: it block-reads the selected ports from the device
 * and collects the ports that timed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;

namespace PdeDeviceLib
{
    public class PdeDenebMMapRegisterWalkerUnFiltered : PdeDevRegiseterWalker
    {
        private int currentPortIndex = 0;
        private PdeDevPort currentPort = null;
        /// <summary>
        /// Stands in for the port whose number equals device.NTPort; every branch that would move
        /// onto the NT port checks it for null and otherwise keeps the enumerated port.
        /// </summary>
        private PdeDevPort ntPort = null;
        private int numRegistersRead = 0;
        private int numTotalRegisters = 0;
        private bool walkOver = false;
        /// <summary>
        /// Enumerates device.Ports in key order; currentPortIndex counts how far MoveNext has
        /// advanced it, so the last port is recognised without peeking ahead.
        /// </summary>
        private SortedDictionary<int, PdeDevPort>.ValueCollection.Enumerator portEnu = new SortedDictionary<int, PdeDevPort>.ValueCollection.Enumerator();

        protected int percentDone = 0;

        public PdeDenebMMapRegisterWalkerUnFiltered(PdeDeviceProxy devProxy)
        {
            DMAProxy = devProxy;
        }
        public PdeDenebMMapRegisterWalkerUnFiltered() { }
        /// <summary>
        /// Returns true while the new regIndex is inside a port. At a port's end it returns false
        /// and sets walkOver when the finished port is the one named by portMask or is the last
        /// port; otherwise it hops to the next port's base and returns true. numRegistersRead is
        /// counted on every call, including the one that ends a port.
        /// </summary>
        public override bool MoveNext()
        {
            bool moveStatus = false;

            // temp to move to next register
            regIndex += REGISTER_SIZE;

            // PortMemMapHigh is exclusive: with base 0x1000, high 0x1010 and a REGISTER_SIZE of 4,
            // the walk yields 0x1000 through 0x100C, and the call that reaches 0x1010 falls to the
            // else branch.
            if (regIndex < currentPort.PortMemMapHigh)
            {
                moveStatus = true;
                numRegistersRead++;
            }
            else
            {
                // done with last port during a walk 
                numRegistersRead++;
                // The selected port is exhausted, so the walk ends and regIndex is parked at that
                // port's base (or the NT substitute's base) rather than running into the next
                // port.
                if (currentPort.Number == portMask)
                {
                    walkOver = true;
                    // reset to port's 1st register
                    if (ntPort != null && (currentPort.Number == device.NTPort))
                    {
                        regIndex = ntPort.PortMemMapBase;
                        currentPort = ntPort;
                    }
                    else
                    {
                        regIndex = currentPort.PortMemMapBase;
                    }
                }
                else if (currentPortIndex == (device.Ports.Count - 1))
                {
                    // wrap around case - all ports has been traversed 
                    walkOver = true;
                    // Restarting the enumerator puts the walker back on the first port, but
                    // walkOver stays set and false is returned, so the caller still sees the end
                    // of the walk.
                    currentPortIndex = 0;
                    portEnu = device.Ports.GetEnumerator();
                    portEnu.MoveNext();
                    regIndex = portEnu.Current.PortMemMapBase;
                }
                else
                {
                    // Crossing into the next port counts as a successful step; Current then
                    // returns that port's first register, at PortMemMapBase.
                    moveStatus = true;
                    walkOver = false;

                    currentPortIndex++;
                    portEnu.MoveNext();
                    currentPort = portEnu.Current;

                    if (currentPort.Number == device.NTPort && ntPort != null)
                    {
                        currentPort = ntPort;
                        regIndex = ntPort.PortMemMapBase;
                    }
                    else
                    {
                        regIndex = currentPort.PortMemMapBase;
                    }
                }
            }

            return moveStatus;
        }

        /// <summary>
        /// Adds each port's register count to numTotalRegisters, the PercentDone denominator. The
        /// exception is a port matching device.NTPort while ntPort is already set; that port is
        /// stored in ntPort instead of being counted.
        /// </summary>
        protected override void Initialize()
        {
            foreach (PdeDevPort port in device.Ports)
            {
                if (port.Number == device.NTPort && ntPort!=null)
                {
                    ntPort = port;
                }
                else
                {
                    // The address range is inclusive at both ends: low 0x0 and high 0xFFC with a
                    // REGISTER_SIZE of 4 gives 0xFFC / 4 + 1 = 1024 registers.
                    numTotalRegisters += (int)(port.PortAddressHigh - port.PortAddressLow) / REGISTER_SIZE + 1;
                }
            }
        }

        /// <summary>
        /// Reads every visible port in all-ports mode, or only the port numbered portMask, so the
        /// values later reached through Current come from the device. Hidden ports are skipped, the
        /// PLL port is not read in either mode, and the DMA port is read through dmaProxy using the
        /// device's own DMAPort object.
        /// </summary>
        public override void RefreshRegisters()
        {
            List<int> abortedMmapPorts = new List<int>();
            int numPorts = device.Ports.Count;
            int percentage = 100 / numPorts;
            int runningPercentage = 0;

            bool isreadSuccessful = true;
            foreach (PdeDevPort port in device.Ports)
            {
                try
                {
                    if (!port.Hidden)
                    {
                        if (portMask == (int)DEVICE_PORT.DENEB_ALL_PORTS)
                        {
                            // bypass DMA port as readings on it make the DMA engine busy
                            if (port.Number == (int)DEVICE_PORT.DENEB_DMA_PORT)
                            {
                                isreadSuccessful = dmaProxy.BlockReadPortMmapRegisters_Legacy(device.Device.DMAPort, true);
                            }
                            else if (port.Number != (int)DEVICE_PORT.DENEB_PLL_PORT)
                            {
                                isreadSuccessful = device.BlockReadPortMmapRegisters_Legacy(port, true);
                            }
                        }
                        else if (port.Number == portMask)
                        {
                            // bypass DMA port as readings on it make the DMA engine busy
                            if (portMask == (int)DEVICE_PORT.DENEB_DMA_PORT)
                            {
                                isreadSuccessful = dmaProxy.BlockReadPortMmapRegisters_Legacy(device.Device.DMAPort, true);
                            }
                            else if (portMask != (int)DEVICE_PORT.DENEB_PLL_PORT)
                            {
                                isreadSuccessful = device.BlockReadPortMmapRegisters_Legacy(port, true);
                            }
                        }

                        if (!isreadSuccessful)
                        {
                            PdeUtilities.PdeLogHandler.logger.logError("Read Error", "Read of one or more registers failed. Make sure the device is okay or check logs for info on failed registers.");
                        }
                    }

                    if (portMask == (int)DEVICE_PORT.DENEB_ALL_PORTS)
                    {
                        runningPercentage = runningPercentage + percentage;
                    }
                }
                catch (RemotingTimeoutException timeoutException)
                {
                    // A remoting timeout on one port either aborts the whole refresh by
                    // rethrowing, or, when ContinueWalkOnTimeOut is set, records the port number
                    // so the remaining ports still get read.
                    if (ContinueWalkOnTimeOut)
                    {
                        abortedMmapPorts.Add(port.Number);
                        continue;
                    }
                    else
                    {
                        throw timeoutException;
                    }
                }
            }

            if (ContinueWalkOnTimeOut && abortedMmapPorts.Count > 0)
            {
                // For aborted ports 2 and 5 this builds "[ 2 5 ]", which fills {0} in the message
                // below.
                string abortedPorts = "[ ";
                foreach (int port in abortedMmapPorts)
                {
                    abortedPorts += "" + port + " ";
                }
                abortedPorts += "]";
                string msg = @"Memory Mapped access to following port(s) {0} failed. " + System.Environment.NewLine +
                                "The data being displayed are the default values for the failed port(s), it wasn't read from the device." + System.Environment.NewLine +
                                "Check device to determine the cause of the failure.";
                PdeUtilities.PdeLogHandler.logger.logError("Device Read Terminated", String.Format(msg, abortedPorts));
            }
        }

        /// <summary>
        /// Puts the walk back at its start and clears the progress count. All-ports mode starts at
        /// the first port in key order; otherwise the port numbered portMask is searched for.
        /// regIndex is set one REGISTER_SIZE below the base because MoveNext adds before it checks.
        /// </summary>
        public override void ResetWalk()
        {
            numRegistersRead = 0;
            portEnu = device.Ports.GetEnumerator();
            portEnu.MoveNext();

            if (portMask == (int)DEVICE_PORT.DENEB_ALL_PORTS)
            {
                if (portEnu.Current.Number == device.NTPort && ntPort!=null)
                {
                    regIndex = ntPort.PortMemMapBase - REGISTER_SIZE;
                    currentPort = ntPort;
                }
                else
                {
                    regIndex = portEnu.Current.PortMemMapBase - REGISTER_SIZE;
                    currentPort = portEnu.Current;
                }
                currentPortIndex = 0;
            }
            else
            {
                // move to specified port
                bool portFound = false;
                foreach (PdeDevPort port in device.Ports)
                {
                    if (port.Number == portMask)
                    {
                        currentPort = port;
                        portFound = true;
                        break;
                    }
                }

                // If no port matches portMask, currentPort and regIndex keep whatever values they
                // had.
                if (portFound)
                {
                    if (ntPort != null && currentPort.Number == device.NTPort)
                    {
                        regIndex = ntPort.PortMemMapBase - REGISTER_SIZE;
                        currentPort = ntPort;
                    }
                    else
                    {
                        regIndex = currentPort.PortMemMapBase - REGISTER_SIZE;
                    }
                }
            }

            percentDone = 0;
            walkOver = false;
        }

        public override PdeDevRegister Current
        {
            get
            {
                // A null result is how callers tell the end of the walk apart from a register.
                if (walkOver)
                {
                    return null;
                }

                return (device.Device.GetRegister(regIndex));
            }
        }

        public override int PercentDone
        {
            get
            {
                // Integer percentage of registers stepped over: 50 of 200 gives 5000 / 200 = 25.
                percentDone = (numRegistersRead * 100) / numTotalRegisters;
                return percentDone;
            }
        }

  
    }
}
