/*
 * Walks a device's EEPROM register list in enumerator fashion, optionally limited to one port.
 * ResetWalk places the index before the first entry and caches the count. MoveNext advances to the
 * next register matching PortMask, and Current returns it, or null once the walk is over.
 * Assigning PdeDevRegisterList also stores the list on the device and restarts the walk, and
 * RefreshRegisters resyncs the device from EEPROM before doing so. The inherited device field
 * starts null, so a device must be attached before the list is assigned or Current is read.
 */
namespace PdeDeviceLib
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization.Formatters.Binary;


    public class PdeEepromRegisterListWalker : PdeDevRegiseterWalker
    {
        private List<PdeDevRegister>   registerList;
        /// <summary>
        /// -1 before the first MoveNext; set back to 0 when the walk ends.
        /// </summary>
        private int                   index;
        private bool                  walkOver;
        /// <summary>
        /// Count captured by ResetWalk; entries added afterwards are not visited until the next
        /// reset.
        /// </summary>
        private int                   lastIndex;
        protected int                   percentDone;

        //Public interfaces
        public PdeEepromRegisterListWalker()
        {
            registerList    = new List<PdeDevRegister>();
            device          = null;
            ResetWalk();
        }

        public override List<PdeDevRegister> PdeDevRegisterList
        {
            set
            {
                device.Device.EeppromPdeDevRegisterList = value;
                registerList = value;
                ResetWalk();
            }
            get
            {
                return registerList;
            }
        }

        public override void RefreshRegisters()
        {
            device.SyncDeviceFromEeprom();
            this.PdeDevRegisterList = device.Device.EeppromPdeDevRegisterList;
        }

        public override bool MoveNext()
        {
            bool rc = false; //Assume no more by default

            index++;
            if (index < lastIndex)
            {
                // PortMask -1 visits every entry. Otherwise a register matches when its Port
                // equals PortMask, or when it sits on the device's NTPort and PortMask is the NT
                // virtual port, so asking for the virtual port yields the NT port's registers.
                if (PortMask != -1)
                {
                    while (index < lastIndex)
                    {
                        PdeDevRegister reg = registerList[index];
                        if ((reg.Port == PortMask) || 
                            ((reg.Port == device.NTPort) && (PortMask == device.Device.NTVirtualPort)))
                        {
                            return true;
                        }
                        index++;
                    }

                    // Running out of entries without a match ends the walk the same way as
                    // stepping past the last entry.
                    if (index >= lastIndex)
                    {
                        rc = false; //Signal indexer done
                        walkOver = true;
                        index = 0;
                    }                
                }
                else
                {
                    //PortMask is set to Don't Care
                    rc = true;
                }
            }
            else
            {
                    walkOver = true;        //Assert FLAG
                    index = 0;
            }   
            return rc;
        }

        public override void ResetWalk()
        {
            index       = -1;
            lastIndex   = (registerList != null) ? registerList.Count : 0;
            percentDone = 0;
            walkOver    = false;
        }

        public override PdeDevRegister Current
        {
            get
            {
                PdeDevRegister rc = null;
   
                if(walkOver)
                {
                    rc = null;          //No more
                }
                else
                {
                    rc = this.PdeDevRegisterList[index];
                    // For families below AltairDeviceFamily, an NT-port register is swapped for
                    // the device's register at NTVirtualPort * 0x1000 + PortAddress; for example,
                    // virtual port 2 and PortAddress 0x40 give 0x2040. That device register is
                    // modified in place with the saved register's EEPROM address and value.
                    if ((device.Key.DeviceFamily < PdeDeviceFamily.AltairDeviceFamily) &&
                        (rc.Port == device.NTPort))
                    {
                        PdeDevRegister adjReg;
                        adjReg = device.Device.GetRegister((uint)((uint)device.Device.NTVirtualPort * 0x1000) + rc.PortAddress);
                        //Transfer address info from savedReg to the adjusted reg
                        adjReg.EepromAddress = rc.EepromAddress;
                        adjReg.SetValue(rc.GetValue());

                        rc = adjReg;
                    }
                }

                return rc;
            }
        }

        public override int PercentDone
        {
            get
            {
                // Integer percentage of entries passed: index 4 in a list of 10 gives (5 * 100) /
                // 10 = 50. An empty list makes this divide by zero.
                percentDone = ((index + 1) * 100 / registerList.Count);
                return percentDone;
            }
        }
    }
}
