using System;
using PdeDeviceLib;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// Reads and writes one setting of a device in its register model (the registers of a
    /// device proxy's PdeDevice): Apply writes the value given, Reflect reads it back. What
    /// is changed reaches the chip or a file when the model is written (EEPROM, Save).
    /// PecDevcieOperatorFactory makes one operator per setting and device.
    /// </summary>
    public abstract class PecDeviceOperator
    {
        /// <summary>
        /// Where the setting stands in the device: the register's offset in the registers
        /// of a port and the bits of the setting in it.
        /// </summary>
        protected struct OperatorRegParams
        {
            public uint regAddr;
            public uint mask;
            public int shift;

            /// <summary>
            /// Expects 0 &lt;= low &lt;= high &lt;= 31; low is the field's lowest bit.
            /// </summary>
            public OperatorRegParams(uint regAddr, int high, int low)
            {
                this.regAddr = regAddr;
                this.shift = low;
                // A shift of 32 on a uint takes only the low five bits of the count, so 1u << 32
                // gives 1 and the mask would be 0; the full 32-bit field gets its mask written
                // out. Example: high 11, low 8 gives ((1 << 4) - 1) << 8 = 0xF00.
                this.mask = (high - low == 31) ? 0xFFFFFFFF : ((1u << (high - low + 1)) - 1) << low;
            }
        }

        protected OperatorRegParams RegParams;

        /// <summary>
        /// Port whose register the next GetOperatorValue / SetOperatorValue reaches.
        /// </summary>
        protected int Port;

        private PecOperatorType operatorType;

        protected PecDeviceOperator(PecOperatorType type)
        {
            operatorType = type;
            // Operators start on port 0; a subclass sets Port before each Get/Set that reaches
            // another port.
            Port = 0;
            switch (type)
            {
                case PecOperatorType.SetDeviceSerialNumber:
                    // Device Serial Number capability: lower DWORD, the upper one follows
                    RegParams = new OperatorRegParams(0x13C, 31, 0);
                    break;
                case PecOperatorType.SetDeviceUpstreamId:
                case PecOperatorType.SetDeviceDownstreamId:
                case PecOperatorType.SetDeviceNtId:
                    // Device ID (31:16) and Vendor ID (15:0) of the port
                    RegParams = new OperatorRegParams(0x00, 31, 0);
                    break;
                case PecOperatorType.SetDeviceImplementedSlots:
                    // Slot Implemented of the PCI Express Capability register
                    RegParams = new OperatorRegParams(0x68, 24, 24);
                    break;
                case PecOperatorType.SetDeviceMode:
                    // Debug Control register of port 0: mode, upstream port and NT port
                    RegParams = new OperatorRegParams(0x1DC, 30, 29);
                    break;
                case PecOperatorType.SetDeviceUpstreamPort:
                    RegParams = new OperatorRegParams(0x1DC, 11, 8);
                    break;
                case PecOperatorType.SetDeviceNtPort:
                    RegParams = new OperatorRegParams(0x1DC, 27, 24);
                    break;
                case PecOperatorType.SetDeviceStation0Cfg:
                case PecOperatorType.SetDeviceStation1Cfg:
                    // Port configuration of the station, in its first port (0, 8):
                    // the register the lane status reads (224h, 8224h)
                    RegParams = new OperatorRegParams(0x224, 31, 0);
                    break;
                default:
                    // Every type the factory makes an operator for needs a case here, or
                    // construction throws.
                    throw new Exception("No register for operator type: " + type.ToString());
            }
        }

        /// <summary>
        /// The register of the setting in port Port of the device's model.
        /// </summary>
        private PdeDevRegister OperatorRegister(PdeDeviceProxy device)
        {
            PdeDevRegister reg = device.Device.GetRegisterAtPort(RegParams.regAddr, (uint)Port);
            if (reg == null)
            {
                // The address reported is the register's flat address: port times PORT_WIDTH plus
                // its offset.
                throw new PdeRegisterAccessException(device.Key.PciDeviceId,
                    (uint)Port * PdeCommons.PORT_WIDTH + RegParams.regAddr,
                    "Register of " + operatorType.ToString() + " not in the device model (port " + Port.ToString() + ").");
            }
            return reg;
        }

        /// <summary>
        /// The setting's bits of the register in port Port.
        /// </summary>
        protected uint GetOperatorValue(PdeDeviceProxy device)
        {
            // Example: register 0x00000A00 with mask 0xF00 and shift 8 gives 0xA.
            return (OperatorRegister(device).GetValue() & RegParams.mask) >> RegParams.shift;
        }

        /// <summary>
        /// Sets the setting's bits of the register in port Port, the other bits stay.
        /// </summary>
        protected void SetOperatorValue(PdeDeviceProxy device, uint value)
        {
            PdeDevRegister reg = OperatorRegister(device);
            // A value wider than the field keeps only its low bits: 0x1F into bits 11:8 stores
            // 0xF.
            reg.SetValue((reg.GetValue() & ~RegParams.mask) | ((value << RegParams.shift) & RegParams.mask));
        }

        public abstract void Apply(PdeDeviceProxy device, object value);

        public abstract object Reflect(PdeDeviceProxy device);
    }
}
