/*
 * Walks device registers by index for memory-mapped reads, either across all registers or limited
 * to the one port named by portMask. ResetWalk sets index one below the first register and
 * lastIndex to the last; MoveNext pre-increments, so the first MoveNext lands on the first
 * register. RefreshRegisters block-reads each visible port under the same mask. When timeouts may
 * continue, it gathers the timed-out ports into one logged message.
 */
using System;
using System.Collections.Generic;
using PdeUtilities;
using System.Runtime.Remoting;

namespace PdeDeviceLib {
    public class PdeMMapRegisterWalkerUnFiltered : PdeDevRegiseterWalker {
        int index;
        int baseIndex;
        int lastIndex;
        bool walkOver;
        protected int percentDone;
        /// <summary>
        /// Until ResetWalk runs, lastIndex is 0, so the first MoveNext already ends the walk.
        /// </summary>
        public PdeMMapRegisterWalkerUnFiltered(PdeDeviceProxy devProxy):base(devProxy) {
            index = 0;
            lastIndex = 0;
        }
        public PdeMMapRegisterWalkerUnFiltered(){}
        /// <summary>
        /// Pre-increments, so Current sees the new index. Passing lastIndex flags the walk over and
        /// rewinds index to 0, after which Current returns null.
        /// </summary>
        public override bool MoveNext() {
            bool retVal = false;
            index++;
            if (index <= lastIndex) {
                retVal = true;
            }else {
                this.walkOver = true;
                this.index = 0;
            }
            return (retVal);
        }
        public override void RefreshRegisters() {
            List<int> timeOutPorts = new List<int>();           
            int AdjNum = device.Ports.Count;
           
            // 100 divided by the port count, for example 12 for 8 ports. A device with zero ports
            // throws DivideByZeroException here before any read.
            int tempPercent = 100 / AdjNum;
            int cPercent = 0;
            bool queryResult=true;
            foreach (PdeDevPort p in device.Ports) {
                try {
                    if (!p.Hidden) {
                        // A portMask of -1 reads every visible port; otherwise only the port whose
                        // Number equals portMask is read. Hidden ports are skipped either way.
                        if (portMask == -1)
                        {
                            queryResult = device.BlockReadPortMmapRegisters_Legacy(p, true);
                        }

                        else if (p.Number == portMask) 
                        {
                            queryResult = device.BlockReadPortMmapRegisters_Legacy(p, true);
                        }

                        if (!queryResult) {
                            PdeLogHandler.logger.logError("Read Error", "Read of one or more registers failed. Make sure the device is okay or check logs for info on failed registers.");
                        }
                    }
                    cPercent += (portMask == -1) ? tempPercent : 0;
                }catch (RemotingTimeoutException e) {
                    if (this.ContinueWalkOnTimeOut) {
                        timeOutPorts.Add(p.Number);
                    }else {
                        throw (e);
                    }
                }
            }
            // Timed-out port numbers are joined, for example as "[ 2 5 ]", and placed into the {0}
            // slot of one logged message.
            if(ContinueWalkOnTimeOut && timeOutPorts.Count>0){
                string msg = "Memory Mapped access to following port(s) {0} failed. "+Environment.NewLine+
                    "The data being displayed are the default values for the failed port(s), it wasn't read from the device."
                    +Environment.NewLine+"Check device to determine the cause of the failure.";
                string portnumberList = "[ ";
                foreach (int portno in timeOutPorts) {
                    portnumberList += portno.ToString() + " ";
                }
                portnumberList += "]";
                msg = String.Format(msg, portnumberList);
                PdeLogHandler.logger.logError("Device Read Terminated", msg);
            }

        }//method
        public override void ResetWalk() {
            // Full walk: index -1 makes the first MoveNext yield 0, and lastIndex is NumRegisters
            // - 1, so 200 registers walk indices 0..199.
            if (this.portMask == -1) {
                this.index = -1;
                this.lastIndex = ((int)(base.device.NumRegisters)) - 1;
            }else {
                SortedDictionary<int, PdeDevPort>.ValueCollection.Enumerator ports = device.Ports.GetEnumerator();
                // Empty-bodied loop: its condition advances the enumerator until the port numbered
                // portMask is current.
                do {} while (ports.MoveNext() && (ports.Current.Number != portMask));

                // The port's first register is found at its memory-map base, and index is set one
                // below it so that MoveNext starts on it.
                PdeDevRegister reg = device.Device.GetRegister(ports.Current.PortMemMapBase);//Have to get from the Port Mmap Base= not the offset. 
                index = (int)reg.Index - 1;
                // The last register is found at base plus PortAddressHigh, and its index is kept
                // as-is because MoveNext accepts index equal to lastIndex. For example, registers
                // 40..79 give index 39 and lastIndex 79.
                reg = device.Device.GetRegister(ports.Current.PortMemMapBase + ports.Current.PortAddressHigh);
                lastIndex = (int)reg.Index;
            }
            this.percentDone = 0;
            // baseIndex records the starting point that PercentDone measures from.
            this.baseIndex = this.index;
            this.walkOver = false;
        }

        public override PdeDevRegister Current {
            get {
                // Reads the device's register table at the current index, or returns null once the
                // walk is over.
                if(!this.walkOver)
                    return ((PdeDevRegister)base.device.Device.GetRegisterAtIndex(this.index));
                return null;
            }
        }

        public override int PercentDone {
            get {
                // Each property read may add one percent, up to 100. It does so when the distance
                // from the first register is a multiple of one hundredth of the span, with a step
                // of at least 1. A span of 1000 steps by 10; a span under 200 gives a step of 1,
                // so every read adds.
                if (((index - (baseIndex + 1)) % Math.Max((lastIndex - (baseIndex + 1)) / 100, 1) == 0) && percentDone<100) {
                    percentDone++;
                }
                return (percentDone);
            }
        }
    }//class
}//namespace
