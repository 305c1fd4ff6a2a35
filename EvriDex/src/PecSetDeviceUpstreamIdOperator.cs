/*
 * Writes and reads a 32-bit ID, packed from two 16-bit halves, in the register of whichever port
 * is currently the upstream port. Both methods read that port through the upstream port operator,
 * so it must have been created in the factory for the same device first. Each method sets Port
 * from it before touching the register.
 */
using System;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecSetDeviceUpstreamIdOperator : PecDeviceOperator
    {

        public PecSetDeviceUpstreamIdOperator(PecOperatorType type)
            : base(type)
        {
            if (type != PecOperatorType.SetDeviceUpstreamId)
            {
                throw new Exception("Operator mismatch, type: " + type.ToString());
            }
        }

        public override void Apply(PdeDeviceProxy device, object value)
        {
            PecDeviceOperator upstreamPortOperator =
                PecDevcieOperatorFactory.GetExistingOperation (  PecOperatorType.SetDeviceUpstreamPort, device.Key);
            // The upstream port is read before the argument is checked, so a missing upstream port
            // operator or an unlisted port fails first.
            PecTypes.PecPort upstreamPort = (PecTypes.PecPort)upstreamPortOperator.Reflect(device);

            // Only ports 0 to 4 and 8 to 11 are accepted; any other upstream port throws and
            // nothing is written.
            switch (upstreamPort)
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
                    throw new Exception("Port unkown to operation, Port :" + upstreamPort.ToString());
            }

            // Needs a two-element object array of boxed uint values.
            object[] values = (object[])value;
            if (values.Length != 2)
                throw new Exception("Incorrect paramerter to apply, class : " + this.GetType().ToString());

            // Each half is masked to 16 bits, with values[0] going high and values[1] low, so
            // {0x00AB, 0x00CD} gives 0x00AB00CD.
            uint v = (uint)values[1];
            uint targetValue = (uint)(v & 0xffff);
            v = (uint)values[0];
            targetValue |= (uint)((v & 0xffff) << 16);

            // Only the upstream port's register is written; other ports keep their IDs.
            SetOperatorValue(device, targetValue);
        }

        public override object Reflect(PdeDeviceProxy device)
        {
            PecDeviceOperator upstreamPortOperator =
                PecDevcieOperatorFactory.GetExistingOperation(PecOperatorType.SetDeviceUpstreamPort , device.Key);
            PecTypes.PecPort upstreamPort = (PecTypes.PecPort)upstreamPortOperator.Reflect(device);

            // Uses the same port mapping as Apply, so the read comes from the register that Apply
            // writes.
            switch (upstreamPort)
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
                    throw new Exception("Port unkown to operation, Port :" + upstreamPort.ToString());
            }

            uint idVal = GetOperatorValue(device);

            uint[] valueVector = new UInt32[2];
            // Reverses the packing, so 0x00AB00CD comes back as {0x00AB, 0x00CD}; any bits above
            // 16 in the original halves are lost.
            valueVector[1] = idVal & 0xffff;
            valueVector[0] = (idVal & 0xffff0000) >> 16;

            return valueVector;
        }
    }
}
