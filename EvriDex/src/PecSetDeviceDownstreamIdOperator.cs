/*
 * Writes and reads a 32-bit ID, packed from two 16-bit halves, in the per-port register of the
 * device's downstream ports. Apply relies on the upstream port, NT port and mode operators, and
 * Reflect on the implemented-slots operator, all fetched from the factory, so those must already
 * exist for the same device. Both methods steer the base-class read and write by setting Port
 * before each call.
 */
using System;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecSetDeviceDownstreamIdOperator : PecDeviceOperator
    {

        public PecSetDeviceDownstreamIdOperator(PecOperatorType type)
            : base(type)
        {
            if (type != PecOperatorType.SetDeviceDownstreamId)
            {
                throw new Exception("Operator mismatch, type: " + type.ToString());
            }
        }

        public override void Apply(PdeDeviceProxy device, object value)
        {
            PecDeviceOperator upstreamPortOperator =
                PecDevcieOperatorFactory.GetExistingOperation(PecOperatorType.SetDeviceUpstreamPort, device.Key);

            PecDeviceOperator natOperator =
                PecDevcieOperatorFactory.GetExistingOperation(PecOperatorType.SetDeviceNtPort, device.Key);

            PecDeviceOperator modeOperator =
                PecDevcieOperatorFactory.GetExistingOperation(PecOperatorType.SetDeviceMode, device.Key);                

            // These three reads happen before the value is checked, so a missing dependency fails
            // even when the argument is malformed.
            PecTypes.PecPort upstreamPort = (PecTypes.PecPort)upstreamPortOperator.Reflect(device);
            PecTypes.PecPort ntPort = (PecTypes.PecPort)natOperator.Reflect(device);
            PecTypes.PecDeviceMode mode = (PecTypes.PecDeviceMode)modeOperator.Reflect(device);

            // The argument must be a two-element object array of boxed uint values; a boxed int or
            // any other type makes the unboxing cast throw InvalidCastException.
            object[] values = (object[])value;
            if (values.Length != 2)
                throw new Exception("Incorrect paramerter to apply, class : " + this.GetType().ToString());

            // values[0] becomes the upper 16 bits and values[1] the lower 16, each masked first.
            // For {0x1234, 0xABCD} the result is 0x1234ABCD, and an input of 0x12345 contributes
            // only 0x2345.
            uint v = (uint)values[1];
            uint targetValue = (uint)(v & 0xffff);
            v = (uint)values[0];
            targetValue |= (uint)((v & 0xffff) << 16);


            foreach (PdeDevPort port in device.Ports)
            {
                // Turns the device's port number into the enum by name, so 9 becomes Port9; a
                // number with no matching name makes Enum.Parse throw ArgumentException.
                PecTypes.PecPort portNum = 
                    (PecTypes.PecPort)Enum.Parse (typeof(PecTypes.PecPort),  "Port" + port.Number.ToString());

                // The upstream port is never written, in any mode.
                if ( portNum == upstreamPort )
                    continue;

                // In DualHost and IntelligentAdapater modes the NT port and ports 16 and 17 are
                // also left alone. Any remaining port outside 0 to 4 and 8 to 11 throws, possibly
                // after earlier ports were already written.
                if (mode == PecTypes.PecDeviceMode.DualHost || mode == PecTypes.PecDeviceMode.IntelligentAdapater)
                {
                    if (portNum == ntPort)
                        continue;

                    if (portNum == PecTypes.PecPort.Port16 || portNum == PecTypes.PecPort.Port17)
                        continue;

                    bool apply = false;
                    switch (portNum)
                    {
                        case PecTypes.PecPort.Port0:
                            Port = 0;
                            apply = true;
                            break;
                        case PecTypes.PecPort.Port1:
                            Port = 1;
                            apply = true;
                            break;
                        case PecTypes.PecPort.Port2:
                            Port = 2;
                            apply = true;
                            break;
                        case PecTypes.PecPort.Port3:
                            Port = 3;
                            apply = true;
                            break;
                        case PecTypes.PecPort.Port4:
                            Port = 4;
                            apply = true;
                            break;
                        case PecTypes.PecPort.Port8:
                            Port = 8;
                            apply = true;
                            break;
                        case PecTypes.PecPort.Port9:
                            Port = 9;
                            apply = true;
                            break;
                        case PecTypes.PecPort.Port10:
                            Port = 10;
                            apply = true;
                            break;
                        case PecTypes.PecPort.Port11:
                            Port = 11;
                            apply = true;
                            break;
                        default:
                            throw new Exception ("Unkown port number.");
                    }
                    if ( apply )
                    {
                        // Port is set from the device's own port number just before the write, so
                        // the write goes to the port being iterated.
                        Port = port.Number;
                        SetOperatorValue(device, targetValue);
                    }
                }
                else
                {
                    // In every other mode each port except the upstream one receives the same
                    // value.
                    Port = port.Number;
                    SetOperatorValue(device, targetValue);
                }
            }
        }

        public override object Reflect(PdeDeviceProxy device)
        {
            PecDeviceOperator implementedOperator =
                PecDevcieOperatorFactory.GetExistingOperation(PecOperatorType.SetDeviceImplementedSlots, device.Key);

            // Only the first name in the implemented-slots list picks the port to read, and that
            // list comes back in device port order.
            String[] implementedPorts = (String[])implementedOperator.Reflect(device);

            // When no slot is implemented, the method returns {0, 0} without touching any
            // register.
            uint[] valueVector = new UInt32[2];

            if (implementedPorts.Length > 0)
            {
                PecTypes.PecPort downstreamPort = 
                    (PecTypes.PecPort)Enum.Parse(typeof(PecTypes.PecPort), implementedPorts[0]);

                switch (downstreamPort)
                {
                    case PecTypes.PecPort.Port0:
                        Port = 0;
                        break;
                    case PecTypes.PecPort.Port1:
                        Port = 1;
                        break;
                    case PecTypes.PecPort.Port2:
                        Port = 2;
                        break;
                    case PecTypes.PecPort.Port3:
                        Port = 3;
                        break;
                    case PecTypes.PecPort.Port4:
                        Port = 4;
                        break;
                    case PecTypes.PecPort.Port8:
                        Port = 8;
                        break;
                    case PecTypes.PecPort.Port9:
                        Port = 9;
                        break;
                    case PecTypes.PecPort.Port10:
                        Port = 10;
                        break;
                    case PecTypes.PecPort.Port11:
                        Port = 11;
                        break;
                    default:
                        throw new Exception("Port unkown to operator, Port :" + downstreamPort.ToString());
                }

                uint idVal = GetOperatorValue(device);
                valueVector[1] = idVal & 0xffff;
                // Splits the register the same way Apply packs it, so 0x1234ABCD gives {0x1234,
                // 0xABCD}.
                valueVector[0] = (idVal & 0xffff0000) >> 16;
            }
            
            return valueVector;
        }
    }
}
