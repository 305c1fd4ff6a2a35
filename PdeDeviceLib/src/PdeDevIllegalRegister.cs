/*
 * Register type for an address that matches no defined register. It keeps the requested address as
 * its absolute address but reports an invalid port address, a zero value and one bit field
 * spanning all 32 bits.
 */
using System;
using System.Collections;

namespace PdeDeviceLib {
    [Serializable]
    public class PdeDevIllegalRegister : PdeDevRegister {
        /// <summary>
        /// Overridden so the port address is the invalid marker whatever the base class stored.
        /// </summary>
        public override uint PortAddress {
            get {
                return PdeDevRegister.AddressInvalid;
            }
        }
        /// <summary>
        /// The base is built with id -1 and an invalid address. The fields are then overwritten, so
        /// only the absolute address carries the caller's value.
        /// </summary>
        public PdeDevIllegalRegister(uint illegalAddress) : base("Illegal Register", -1, PdeDevRegister.AddressInvalid) {
            this.registerValue = 0;
            this.devBitFeildList = new System.Collections.ArrayList();
            this.portAddressOffset = PdeDevRegister.AddressInvalid;
            this.internalIndex = PdeDevRegister.AddressInvalid;
            this.absoluteAddressOffset = illegalAddress;
            DeviceObjectType = PdeDevObjectType.IllegalRegister;
            // A single field over bits 31..0 with default 0xffffffff lets a verbose listing show
            // one bit-field row for this register like any other.
            this.devBitFeildList.Add(new PdeDevBitFeild("Illegal", -1, 31, 0, 0xffffffff, this));
        }
        public PdeDevIllegalRegister(PdeDevIllegalRegister reg)
            : base(reg) {
            this.registerValue = 0;
            this.devBitFeildList = new ArrayList();
            this.portAddressOffset = PdeDevRegister.AddressInvalid;
            this.internalIndex = PdeDevRegister.AddressInvalid;
            this.absoluteAddressOffset = reg.AbsoluteAddress;
            DeviceObjectType = PdeDevObjectType.IllegalRegister;
            this.devBitFeildList.Add(new PdeDevBitFeild("Illegal", -1, 31, 0, 0xffffffff, this));
        }
        /// <summary>
        /// Rebuilds from the absolute address alone, because the constructor fixes every other
        /// field.
        /// </summary>
        public override object Clone() {
            return new PdeDevIllegalRegister(this.absoluteAddressOffset);
        }
    }
}
