/*
 * Writes a 32-bit ID, packed from two 16-bit halves, to the NT port and to ports 16 and 17, and
 * reads it back from the NT port. Both methods look up the NT port through the NT port operator,
 * and Apply also reads the mode, so those operators must exist in the factory for the same device
 * first. Nothing is written while the device is in Transparent mode.
 */
using System;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecSetDeviceNtIdOperator : PecDeviceOperator
    {

        public PecSetDeviceNtIdOperator(PecOperatorType type)
            : base(type)
        {
            if (type != PecOperatorType.SetDeviceNtId)
            {
                throw new Exception("Operator mismatch, type: " + type.ToString());
            }
        }

        public override void Apply(PdeDeviceProxy device, object value)
        {
            PecDeviceOperator modeOperator =
                PecDevcieOperatorFactory.GetExistingOperation(PecOperatorType.SetDeviceMode, device.Key);
            PecTypes.PecDeviceMode mode = (PecTypes.PecDeviceMode)modeOperator.Reflect(device);

            // This returns before the argument is checked, so in Transparent mode even a malformed
            // value is accepted without error.
            if (mode == PecTypes.PecDeviceMode.Transparent)
                return;

            PecDeviceOperator natOperator =
                PecDevcieOperatorFactory.GetExistingOperation(PecOperatorType.SetDeviceNtPort, device.Key);

            // Needs a two-element object array of boxed uint values. The first element fills the
            // upper 16 bits and the second the lower 16, so {0x0001, 0x0002} becomes 0x00010002.
            object[] values = (object[])value;
            if (values.Length != 2)
                throw new Exception("Incorrect paramerter to apply, class : " + this.GetType().ToString());

            uint v = (uint)values[1];
            uint targetValue = (uint)(v & 0xffff);
            v = (uint)values[0];
            targetValue |= (uint)((v & 0xffff) << 16);

            PecTypes.PecPort ntPort = (PecTypes.PecPort)natOperator.Reflect(device);

            // Enum.Parse maps the port number to its name, so 16 becomes Port16, and throws
            // ArgumentException for a number that has no name.
            foreach (PdeDevPort port in device.Ports)
            {
                PecTypes.PecPort portNum =
                    (PecTypes.PecPort)Enum.Parse(typeof(PecTypes.PecPort), "Port" + port.Number.ToString());

                bool apply = false;
                bool applyNtPort = false;

                // Marks the port being visited as the NT port; this flag is what lets ports 0 to 4
                // and 8 to 11 through the switch below.
                if (portNum == ntPort)
                {
                    applyNtPort = true;
                    Port = (int)ntPort;
                }

                // Port is set for every known port, but only the NT port and ports 16 and 17 get
                // written. A device port outside 0 to 4, 8 to 11, 16 and 17 throws, even if
                // earlier ports were already written.
                switch (portNum)
                {
                    case PecTypes.PecPort.Port0:
                        Port = 0;
                        apply = applyNtPort ;
                        break;
                    case PecTypes.PecPort.Port1:
                        Port = 1;
                        apply = applyNtPort;
                        break;
                    case PecTypes.PecPort.Port2:
                        Port = 2;
                        apply = applyNtPort;
                        break;
                    case PecTypes.PecPort.Port3:
                        Port = 3;
                        apply = applyNtPort;
                        break;
                    case PecTypes.PecPort.Port4:
                        Port = 4;
                        apply = applyNtPort;
                        break;
                    case PecTypes.PecPort.Port8:
                        Port = 8;
                        apply = applyNtPort;
                        break;
                    case PecTypes.PecPort.Port9:
                        Port = 9;
                        apply = applyNtPort;
                        break;
                    case PecTypes.PecPort.Port10:
                        Port = 10;
                        apply = applyNtPort;
                        break;
                    case PecTypes.PecPort.Port11:
                        Port = 11;
                        apply = applyNtPort;
                        break;
                    // Ports 17 and 16 receive the ID regardless of which port is the NT port.
                    case PecTypes.PecPort.Port17:
                        apply = true ;
                        Port = 17;
                        break;
                    case PecTypes.PecPort.Port16:
                        apply = true;
                        Port = 16;
                        break;
                    default:
                        throw new Exception("Unknown port.");
                }
                if (apply)
                {
                    SetOperatorValue(device, targetValue);
                }
            }
        }

        /// <summary>
        /// Reading ignores the mode, so it reads the NT port's register even in Transparent mode.
        /// </summary>
        public override object Reflect(PdeDeviceProxy device)
        {
            PecDeviceOperator natOperator =
                PecDevcieOperatorFactory.GetExistingOperation(PecOperatorType.SetDeviceNtPort, device.Key);

            PecTypes.PecPort natPort = (PecTypes.PecPort)natOperator.Reflect(device);

            // Port15 is accepted without changing Port, so the read then uses whatever Port this
            // shared instance last held.
            switch (natPort)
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
                case PecTypes.PecPort.Port15:
                    break;
                default:
                    throw new Exception("Port unkown to operator, Port :" + natPort.ToString());
            }

            // Splits the register into halves, so 0x00010002 gives {0x0001, 0x0002}.
            uint idVal = GetOperatorValue(device);
            uint[] valueVector = new UInt32[2];
            valueVector[1] = idVal & 0xffff;
            valueVector[0] = (idVal & 0xffff0000) >> 16;

            return valueVector;
        }
    }
}
