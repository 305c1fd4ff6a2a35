/*
 * Records which port is the NT port by writing its number into the operator's register at Port 0,
 * and turns the stored number back into the PecPort enum when read.
 */
using System;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecSetDeviceNtPortOperator : PecDeviceOperator
    {

        public PecSetDeviceNtPortOperator(PecOperatorType type)
            : base(type)
        {
            if (type != PecOperatorType.SetDeviceNtPort)
            {
                throw new Exception("Operator mismatch, type: " + type.ToString());
            }
        }

        public override void Apply(PdeDeviceProxy device, object value)
        {
            // The argument must be a boxed PecPort value.
            PecTypes.PecPort port = (PecTypes.PecPort)value;


            uint targetValue = uint.MaxValue ;
            // Only ports 0 to 4 and 8 to 11 are accepted; any other enum value throws before any
            // register is written.
            switch (port)
            {
                case PecTypes.PecPort.Port0:
                    targetValue = 0 ;
                    break;
                case PecTypes.PecPort.Port1:
                    targetValue = 1 ;
                    break;
                case PecTypes.PecPort.Port2:
                    targetValue = 2 ;
                    break;
                case PecTypes.PecPort.Port3:
                    targetValue = 3 ;
                    break;
                case PecTypes.PecPort.Port4:
                    targetValue = 4 ;
                    break;
                case PecTypes.PecPort.Port8:
                    targetValue = 8 ;
                    break;
                case PecTypes.PecPort.Port9:
                    targetValue = 9 ;
                    break;
                case PecTypes.PecPort.Port10:
                    targetValue = 10 ;
                    break;
                case PecTypes.PecPort.Port11:
                    targetValue = 11 ;
                    break;
                default:
                    throw new Exception("Port unkown to operator, Port :" + port.ToString());
            }
            // The setting lives in a single register, so Port is pinned to 0 for both the write
            // and the read.
            Port = 0;
            SetOperatorValue(device, targetValue);
        }

        public override object Reflect(PdeDeviceProxy device)
        {
            Port = 0; 
            UInt32 nonTransparentPort = GetOperatorValue(device);

            // A stored 9 becomes "Port9" and then PecPort.Port9; a number with no enum name makes
            // Enum.Parse throw ArgumentException.
            string portName = String.Format("Port{0}", nonTransparentPort);
            
            PecTypes.PecPort result = (PecTypes.PecPort)Enum.Parse(typeof(PecTypes.PecPort), portName);

            return result;
        }
    }
}
