/*
 * Writes the device mode enum to its register as a number and reads it back; a stored number with
 * no matching enum name is returned as that bare value rather than rejected.
 */
using System;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecSetDeviceModeOperator : PecDeviceOperator 
    {

        public PecSetDeviceModeOperator(PecOperatorType type)
            : base(type)
        {
            if (type != PecOperatorType.SetDeviceMode)
            {
                throw new Exception("Operator mismatch, type: " + type.ToString());
            }
        }

        public override void Apply(PdeDeviceProxy device, object value)
        {
            PecTypes.PecDeviceMode mode = (PecTypes.PecDeviceMode)value;

            SetOperatorValue(device, (uint)mode);
        }

        public override object Reflect(PdeDeviceProxy device)
        {
            PecTypes.PecDeviceMode mode = (PecTypes.PecDeviceMode)(int)GetOperatorValue(device);
            return mode;
        }
    }
}
